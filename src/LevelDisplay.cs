/*
 * Fills a level's detail panel with the best score, time and combo beside their star targets, the
 * stars earned, the hard-mode skull, and a play button bound to this level's scene. Every lookup
 * goes by child name, so the panel's hierarchy must contain each named child.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelDisplay : MonoBehaviour
{
    public void Initialize(LevelData levelData){
        transform.Find("LevelName").GetComponent<Text>().text = levelData.sceneName;
        HighScore highScore = Loader.Instance.highScoreData.GetHighScore(levelData.sceneName);

        Transform scoreCircle = transform.Find("Circles").Find("ScoreCircle");
        Transform timeCircle = transform.Find("Circles").Find("TimeCircle");
        Transform comboCircle = transform.Find("Circles").Find("ComboCircle");

        scoreCircle.Find("Score").GetComponent<Text>().text = highScore.highScore.ToString();
        timeCircle.Find("Time").GetComponent<Text>().text = Time2String2(highScore.bestTime);
        comboCircle.Find("Combo").GetComponent<Text>().text = highScore.bestCombo.ToString();

        scoreCircle.Find("StarOutline").Find("Text").GetComponent<Text>().text = levelData.minimumScore.ToString();
        timeCircle.Find("StarOutline").Find("Text").GetComponent<Text>().text = Time2String2(levelData.maximumTime);
        comboCircle.Find("StarOutline").Find("Text").GetComponent<Text>().text = levelData.minimumCombo.ToString();
        
        // Stars follow the same rule as the level button: time at or under its limit, score and
        // combo at or above theirs. SetActive(false) also clears stars left on by a level shown
        // earlier.
        timeCircle.Find("Star").gameObject.SetActive(highScore.bestTime <= levelData.maximumTime);
        scoreCircle.Find("Star").gameObject.SetActive(highScore.highScore >= levelData.minimumScore);
        comboCircle.Find("Star").gameObject.SetActive(highScore.bestCombo >= levelData.minimumCombo);

        transform.Find("Skull").gameObject.SetActive(highScore.hardMode);

        // The listener of a level viewed before is removed first, so one click loads only this level.
        transform.Find("PlayButton").GetComponent<Button>().onClick.RemoveAllListeners();
        // The lambda captures this call's levelData, so the button loads the scene of the level
        // shown last.
        transform.Find("PlayButton").GetComponent<Button>().onClick.AddListener(() => {Loader.Instance.loadScene(levelData.sceneName);});
    }

    /// <summary>
    /// Keeps only the minutes and seconds parts of the TimeSpan. For example, 75.6 gives "01:15".
    /// Hours are dropped, so 3700 gives "01:40".
    /// </summary>
    private string Time2String2(double seconds){
        System.TimeSpan t = System.TimeSpan.FromSeconds(seconds);
        return t.Minutes.ToString("D2") + ":" + t.Seconds.ToString("D2");
    }
}
