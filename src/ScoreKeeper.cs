using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

// Called by EventManager to count and display tricks and score.
public class ScoreKeeper : MonoBehaviour {
    // The name of the last detected trick.
    public string lastTrick;
    [SerializeField] Transform playerRootBone;
    // Where to display the calculated tricks.
    [SerializeField] GameObject trickText;
    // Where to display the gathered score.
    [SerializeField] GameObject scoreText;
    // The endscore screen.
    [SerializeField] GameObject finished;
    // Reference to the bar that indicates current combo.
    [SerializeField] GameObject scoreBar;
    // Reference to the text for displaying the current combo count.
    [SerializeField] GameObject comboText;
    // Reference to the given level's data.
    [SerializeField] LevelData levelData;
    Vector3 oldOrientation;
    float totalRotation;
    int comboCount;
    int totalScore;
    int currentScore;
    int bestCombo;
    bool isFinished;
    // Default text colors for failed and succeeded tricks.
    [SerializeField] Color trickColor;
    [SerializeField] Color failedColor;
    [SerializeField] Image fadeOutImage;
    [SerializeField] Transform skull;

    // Called when the scene is loaded. Saves references to the UI object's initial colors.
    void Start() {
        trickText.SetActive(false);
        oldOrientation = playerRootBone.up;
        // Captured from the Text at start, so the serialized trickColor value is replaced by the
        // text's own color.
        trickColor = trickText.GetComponent<Text>().color;
        Loader.Instance.infinite = levelData.infinite;
    }

    // Subscribes the functions to events.
    void OnEnable() {
        EventManager.OnGroundContact += feetTouch;
        EventManager.OnCrash += onCrash;
        EventManager.OnLevelFinished += onFinish;
    }

    // Unsubscribes the functions from the events.
    void OnDisable() {
        EventManager.OnGroundContact -= feetTouch;
        EventManager.OnCrash -= onCrash;
        EventManager.OnLevelFinished -= onFinish;
    }

    // Every frame, gets rotation from last update until now, stores it
    // in totalRotation and registers this rotation as the current one.
    // This totalRotation value is used when the player's feet touch the
    // ground to determine what trick they performed (if at all).
    void Update() {
        // SignedAngle around the forward axis keeps the sign of each frame's turn, so spinning one
        // way and back cancels out instead of adding up.
        totalRotation += Vector3.SignedAngle(oldOrientation, playerRootBone.up, Vector3.forward);
        oldOrientation = playerRootBone.up;
    }

    // Handles crash state. If in hard mode, game ends and fades out; otherwise:
    //  - Resets rotation count
    //  - Displays the total score, which already holds every landed trick
    //  - Displays ComboBroken as a trick, resets combo counter
    public void onCrash() {
        if (Loader.Instance.hardMode) {
            Loader.Instance.infinite = false;
            // Calling OnDisable directly unsubscribes from the events without disabling the
            // component, so later landings, crashes and the finish event are ignored while
            // coroutines keep running.
            OnDisable();
            StartCoroutine(FadeOut(2.5f));

        } else  {
            totalRotation = 0f;
            if (comboCount > 0) { StartCoroutine(displayTrick("Combo Broken", 1.2f, failedColor)); }
            StartCoroutine(displayScore(0));
            comboCount = 0;
            currentScore = 0;
            
            comboText.GetComponent<Text>().text = "x0";
            for (int i = 1; i <= 5; i++) {
                scoreBar.transform.Find(i.ToString()).gameObject.SetActive(false);
            }
        }
    }

    // Called when the player's feet touch the ground.
    // Based on the rotation gathered since last call, determines
    // the name of the trick. Counts the combo and displays it.
    public void feetTouch() {
        string trickName;
        // The multiplier is the combo count plus one, capped at 5, so the first trick in a chain
        // scores x1 and the sixth and later score x5. Example: a third consecutive
        // Double-Frontflip gives 300 * 3 = 900.
        int comboMultiplier = Mathf.Clamp(comboCount + 1, 1, 5);
        // Rounds accumulated degrees to whole turns, so 300° counts as 1 and 170° as 0; negative
        // totals are backflips, positive are frontflips. Anything beyond five turns in either
        // direction, or under half a turn, falls to "none".
        switch ((int)Mathf.Round(totalRotation / 360)) {
            case -1: currentScore = 100 * comboMultiplier;  trickName = "Backflip \n" + currentScore; break;
            case -2: currentScore = 200 * comboMultiplier;  trickName = "Double-Backflip \n" + currentScore; break;
            case -3: currentScore = 400 * comboMultiplier;  trickName = "Triple-Backflip \n" + currentScore; break;
            case -4: currentScore = 600 * comboMultiplier;  trickName = "Quad-Backflip \n" + currentScore; break;
            case -5: currentScore = 1000 * comboMultiplier; trickName = "Quint-Backflip \n" + currentScore; break;
            case 1: currentScore = 200 * comboMultiplier;   trickName = "Frontflip \n" + currentScore; break;
            case 2: currentScore = 300 * comboMultiplier;   trickName = "Double-Frontflip \n" + currentScore; break;
            case 3: currentScore = 500 * comboMultiplier;   trickName = "Triple-Frontflip \n" + currentScore; break;
            case 4: currentScore = 700 * comboMultiplier;   trickName = "Quad-Frontflip \n" + currentScore; break;
            case 5: currentScore = 1000 * comboMultiplier;  trickName = "Quint-Frontflip \n" + currentScore; break;
            default: trickName = "none"; break;
        }
        // Cleared on every landing, scored or not, so rotation from a failed jump never carries
        // into the next one.
        totalRotation = 0f;

        if (trickName != "none") {
            // Keeps only the text before the first space, e.g. "Double-Frontflip" from
            // "Double-Frontflip \n900".
            lastTrick = trickName.Split(' ')[0];
            comboCount++;
            // The score bar only has children named "1" to "5", so combos above 5 keep adding to
            // the counter but light no further segment.
            if (comboCount <= 5  && comboCount > 0) {
                scoreBar.transform.Find(comboCount.ToString()).gameObject.SetActive(true);
            }
            totalScore += currentScore;
            StartCoroutine(displayScore(currentScore));
            comboText.GetComponent<Text>().text = "x" + comboCount;
            bestCombo = comboCount > bestCombo ? comboCount : bestCombo;
            StartCoroutine(displayTrick(trickName, .5f, trickColor));
        }
    }

    // Handles finish state.
    //  - Calculates and displays final score and time
    //  - stops gathering time
    public void onFinish() {
        // Guards against a second finish event, which would log the high score and start the end
        // animation again.
        if (!isFinished) {
            Loader.Instance.infinite = false;
            // Scores any rotation still pending at the finish line as a landing before the totals
            // are read.
            feetTouch();
            OnDisable();
            isFinished = true;
            finished.SetActive(true);

            scoreText.SetActive(false);
            trickText.SetActive(false);
            // Measured while time still runs at normal scale; it must be read before timeScale is
            // lowered below.
            double time = Time.timeSinceLevelLoad*2;
            string levelName = SceneManager.GetActiveScene().name;
            Loader.Instance.highScoreData.logHighScore(levelName, totalScore, time, bestCombo);
            // Slows the game behind the end screen; the animations below use unscaled time so they
            // still run at full speed.
            Time.timeScale = .1f;
            StartCoroutine(CircleAnimation(totalScore, time, bestCombo));
        }
    }

    // Displays the given trick message, scaling it up while fading it out.
    IEnumerator displayTrick(string message, float size, Color color) {
        trickText.SetActive(true);
        Text t = trickText.GetComponent<Text>();
        t.text = message;
        t.color = color;

        // Runs about half a second of scaled time, growing from 0.5 to 0.5 + size while alpha goes
        // from 1 to 0.
        for (float i = 0f; i <= 1f; i += Time.deltaTime * 2) {
            trickText.transform.localScale = Vector3.one * (i * size + .5f);
            Color c = t.color;
            c.a = 1 - i;
            t.color = c;
            yield return null;
        }
        trickText.SetActive(false);
        yield return null;
    }

    // Counts the displayed score up from the old total to the new one.
    IEnumerator displayScore(int scoreDifference) {
        Text t = scoreText.GetComponent<Text>();
        // Counts from totalScore minus the difference up to totalScore over about half a second,
        // then sets the exact total so rounding can't leave it short.
        for (float i = 1; i >= 0; i -= Time.deltaTime * 2) {
            t.text = scoreString(Mathf.RoundToInt(totalScore - scoreDifference * i));
            yield return null;
        }
        t.text = scoreString(totalScore);
    }

    string scoreString(int score) {
        // Pads to five digits, e.g. 900 shows as "Score: 00900".
        return "Score: " + score.ToString("D5");
    }

    string Time2String(double seconds) {
        TimeSpan T = TimeSpan.FromSeconds(seconds);
        return $"{T.Minutes:D2}:{T.Seconds:D2}.{T.Milliseconds:D3}";
    }
    
    string Time2String2(double seconds) {
        TimeSpan T = TimeSpan.FromSeconds(seconds);
        return $"{T.Minutes:D2}:{T.Seconds:D2}";
    }

    // Flies the given element towards the fromDirection while scaling it up.
    IEnumerator FlyIn(Transform element, Vector3 fromDirection) {
        element.gameObject.SetActive(true);
        element.localScale = Vector3.zero;
        Vector3 pos = element.localPosition;
        
        // Takes about 0.2 real seconds; the element starts 200 units away along fromDirection and
        // ends exactly at its saved position.
        for (float i = 0; i < 1; i += Time.unscaledDeltaTime * 5) {
            element.localScale = Vector3.one * i;
            element.localPosition = pos + fromDirection * (1 - i) * 200.0f;
            yield return null;
        }

        element.localScale = Vector3.one;
        element.localPosition = pos;
    }

    // Counts the text up from zero to the given value.
    IEnumerator CountUp(Text text, ContentType type, double value) {
        // The step is clamped to exactly 1 so the last frame shows the full value, then the loop
        // breaks; the bound of 2 only lets that clamped pass run.
        for (float i = 0; i < 2; i += Time.unscaledDeltaTime) {
            if (i >= 1f) {
                i = 1.0f;
            }
            if (type == ContentType.Number) {
                text.text = Mathf.RoundToInt((float)value * i).ToString();
            }
            if (type == ContentType.Score) {
                text.text = Mathf.RoundToInt((float)value * i).ToString("D5");
            }
            if (type == ContentType.Time) {
                text.text = Time2String((float)value * i);
            }
            if(i == 1f) {
                break;
            }
            yield return null;
        }
    }

    // Circle flying and counting animation.
    IEnumerator CircleAnimation(int score, double time, int combo) {
        Transform circle1 = finished.transform.Find("Circles").Find("ScoreCircle");
        Transform circle2 = finished.transform.Find("Circles").Find("TimeCircle");
        Transform circle3 = finished.transform.Find("Circles").Find("ComboCircle");

        Text endScoreText = circle1.Find("Score").GetComponent<Text>();
        Text timeText = circle2.Find("Time").GetComponent<Text>();
        Text comboText = circle3.Find("Combo").GetComponent<Text>();

        Transform star1 = circle1.Find("Star");
        Transform star2 = circle2.Find("Star");
        Transform star3 = circle3.Find("Star");

        circle2.gameObject.SetActive(false);
        circle3.gameObject.SetActive(false);

        star1.gameObject.SetActive(false);
        star2.gameObject.SetActive(false);
        star3.gameObject.SetActive(false);

        circle1.Find("StarOutline").Find("Text").GetComponent<Text>().text = levelData.minimumScore.ToString();
        circle2.Find("StarOutline").Find("Text").GetComponent<Text>().text = Time2String2(levelData.maximumTime);
        circle3.Find("StarOutline").Find("Text").GetComponent<Text>().text = levelData.minimumCombo.ToString();

        StartCoroutine(FlyIn(circle1, Vector3.up));
        StartCoroutine(CountUp(endScoreText, ContentType.Score, score));

        // WaitForSeconds runs on scaled time, so multiplying by timeScale turns these waits into
        // the given real-time delays; at a timeScale of 0.1, 0.1 * 0.1 = 0.01 scaled seconds is
        // 0.1 real seconds.
        yield return new WaitForSeconds(.1f * Time.timeScale); // Synchronize it better with the time counting duration.

        StartCoroutine(FlyIn(circle2, Vector3.left));
        StartCoroutine(CountUp(timeText, ContentType.Time, time));

        yield return new WaitForSeconds(.1f * Time.timeScale);

        StartCoroutine(FlyIn(circle3, Vector3.right));
        StartCoroutine(CountUp(comboText, ContentType.Number, combo));

        yield return new WaitForSeconds(.6f * Time.timeScale);

        // A star is earned for each of score, time and combo that meets the level's threshold;
        // each star shown delays the next by 0.2 real seconds.
        if (score >= levelData.minimumScore) {
            StartCoroutine(FlyIn(star1, Vector3.up));
            yield return new WaitForSeconds(.2f * Time.timeScale);
        }
        if (time <= levelData.maximumTime) {
            StartCoroutine(FlyIn(star2, Vector3.left));
            yield return new WaitForSeconds(.2f * Time.timeScale);
        }
        if (combo >= levelData.minimumCombo) {
            StartCoroutine(FlyIn(star3, Vector3.right));
            yield return new WaitForSeconds(.2f * Time.timeScale);
        }

        if (Loader.Instance.hardMode) {
            StartCoroutine(FlyIn(skull, Vector3.up));
        }
    }
    IEnumerator FadeOut(float time) {
        fadeOutImage.gameObject.SetActive(true);
        // Over the given real-time duration, time slows from 0.3 down to 0.1 while the red overlay
        // fades in and grows from 0.8 to 1.8 scale.
        for (float i = 0f; i < time; i += Time.unscaledDeltaTime) {
            Time.timeScale = .2f * (1 - i / time) + .1f;
            fadeOutImage.color = new Color(1, 0, 0, (i/time));
            fadeOutImage.transform.localScale = Vector3.one * (.8f + (i/time));
            yield return null;
        }
        // Takes one real second regardless of the time argument while the overlay fades out.
        for (float i = 0f; i <= 1; i += Time.unscaledDeltaTime) {
            Time.timeScale = .5f * (i / time) + .2f;
            fadeOutImage.color = new Color(1, 0, 0, 1 - i);
            yield return null;
        }
    }
}
