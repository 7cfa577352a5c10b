/*
 * Tests the LevelSelection scene: level buttons show stars earned from logged high scores, the
 * level display shows a level's best run against its star marks, setting toggles write PlayerPrefs
 * that outlast a restart and a level load, and other buttons reset scores or quit. Scores are
 * logged into Loader.Instance before the scene reloads or a frame runs, so the menu reads them
 * when it builds its UI.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>LevelSelection: level buttons, level display, settings, hard mode, reset, exit.</summary>
public class MenuTests : GameTest
{
    static bool IsOn(string path) { return Find(path).GetComponent<Toggle>().isOn; }

    [Fact]
    public void LevelButtonsShowTheirStarsAndInfiniteOpensAtThreePoints()
    {
        Load("LevelSelection");
        Run("frames 1");
        Assert.Equal("Level1", Text("Levels/Level1/Name"));
        Assert.False(Active("Levels/Level1/TimeStar/Star"));
        // With no stars earned, Infinite stays locked and shows 0/3.
        Assert.Equal("0/3", Text("Infinite/LockedImage/Text"));

        Loader.Instance.hardMode = true;
        // Level1 at 300 points, 60 seconds and combo 2 earns all three stars, plus the skull in
        // hard mode. Tutorial earns only its time star. Those four stars are enough to unlock
        // Infinite.
        Loader.Instance.highScoreData.logHighScore("Level1", 300, 60, 2);
        Loader.Instance.highScoreData.logHighScore("Tutorial", 299, 90, 1);
        Engine.LoadScene("LevelSelection");
        Run("frames 1");
        Assert.All(new[] { "TimeStar/Star", "ScoreStar/Star", "ComboStar/Star", "Skull" }, p => Assert.True(Active("Levels/Level1/" + p)));
        Assert.Equal((true, false, false), (Active("Tutorial/TimeStar/Star"), Active("Tutorial/ScoreStar/Star"), Active("Tutorial/ComboStar/Star")));
        Assert.False(Active("Infinite/LockedImage"));
    }

    [Fact]
    public void LevelDisplayShowsTheBestRunAndPlaysItsLevel()
    {
        Load("LevelSelection");
        // 75.4 seconds shows as 01:15. Against Level1's marks of 300, 01:00 and 2, only the score
        // star is lit.
        Loader.Instance.highScoreData.logHighScore("Level1", 350, 75.4, 1);
        // Pressing Infinite does not open the level display.
        Run("frames 1", "down Canvas/Levels/Infinite");
        Assert.False(Active("LevelDisplay"));

        Run("down Canvas/Levels/Level1");
        Assert.Equal(("Level1", "350", "01:15", "1"), (Text("LevelName"), Text("ScoreCircle/Score"), Text("TimeCircle/Time"), Text("ComboCircle/Combo")));
        Assert.Equal(("300", "01:00", "2"), (Text("ScoreCircle/StarOutline/Text"), Text("TimeCircle/StarOutline/Text"), Text("ComboCircle/StarOutline/Text")));
        Assert.Equal((true, false, false), (Active("ScoreCircle/Star"), Active("TimeCircle/Star"), Active("ComboCircle/Star")));

        Run("click Canvas/LevelDisplay/PlayButton", "frames 1");
        Assert.Equal("Level1", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void SettingsStartFromThePrefsAndClicksSaveAcrossStartsAndLevels()
    {
        Load("LevelSelection");
        Run("frames 1");
        Assert.True(IsOn("Bloom") && IsOn("Trails") && IsOn("Background"));
        // Clicking Trails and Bloom writes 0 to those prefs. Background, which was not clicked,
        // stays at 1.
        Run("click Canvas/Settings/Trails", "click Canvas/Settings/Bloom", "frames 1");
        Assert.Equal((0, 0, 1), (PlayerPrefs.GetInt("trails"), PlayerPrefs.GetInt("bloom"), PlayerPrefs.GetInt("background")));

        // A new world is started, so the toggle states read next come only from the saved prefs.
        Engine.EndWorld();
        Load("LevelSelection");
        Run("frames 1");
        Assert.Equal((false, false, true), (IsOn("Bloom"), IsOn("Trails"), IsOn("Background")));

        // With background also off, Level1 hides both the trail and the layer.
        Run("click Canvas/Settings/Background");
        Engine.LoadScene("Level1");
        Run("frames 1");
        Assert.False(Active("Trail1") || Active("Layer1"));
    }

    [Fact]
    public void HardModeToggleShowsAndSetsHardMode()
    {
        // The toggle shows the hardMode value set before the first frame, and each click flips it.
        Load("LevelSelection", hardMode: true);
        Run("frames 1");
        Assert.True(IsOn("HardMode"));
        Run("click Canvas/Settings/HardMode");
        Assert.False(Loader.Instance.hardMode);
        Run("click Canvas/Settings/HardMode");
        Assert.True(Loader.Instance.hardMode);
    }

    [Fact]
    public void ResetHighScoresAsksFirstAndYesDeletesThem()
    {
        Load("LevelSelection");
        string file = Path.Combine(dataPath, "HighScores.json");
        Loader.Instance.highScoreData.logHighScore("Level1", 350, 75, 1);
        // The first click only opens the confirm dialog. No closes it and keeps the file that
        // logging wrote. Yes deletes the file and empties the in-memory list.
        Run("frames 1", "click Canvas/Settings/ResetHighScores");
        Assert.True(Active("Settings/Dialog"));
        Run("click Canvas/Settings/Dialog/No");
        Assert.False(Active("Settings/Dialog"));
        Assert.True(File.Exists(file));

        Run("click Canvas/Settings/ResetHighScores", "click Canvas/Settings/Dialog/Yes");
        Assert.False(Active("Settings/Dialog") || File.Exists(file));
        Assert.Empty(Loader.Instance.highScoreData.highScores);
    }

    [Fact]
    public void ExitEndsTheProgram()
    {
        Load("LevelSelection");
        Run("frames 1", "click Canvas/Exit");
        // Exit shows up as the Engine.quit flag.
        Assert.True(Engine.quit);
    }

    [Fact]
    public void MenuCameraDriftsBackAndWrapsItsLayersUnlessTheBackgroundIsOff()
    {
        Load("LevelSelection");
        Transform cam = Find("Main Camera").transform;
        // After 180 frames the camera has drifted back to z -1, within 0.02.
        Run("frames 180");
        Assert.Equal(-1f, cam.position.z, 0.02f);

        // The camera is jumped to z -40. Ten frames later each layer must have followed to within
        // 11 of it.
        cam.position = new Vector3(0, 1, -40);
        Run("frames 10");
        Assert.All(new[] { "Layer1", "Layer2" }, l => Assert.InRange(cam.position.z - Find(l).transform.position.z, -11f, 11f));

        AssertBackgroundOffHidesLayers("LevelSelection");
    }

    [Fact]
    public void UtilitySetsItsFontOnEveryTextWhenUpdateIsSet()
    {
        Load("LevelSelection");
        Run("frames 1");
        Utility utility = Find("Canvas").GetComponent<Utility>();
        // The update flag works once: one frame applies the font to every text and sets the flag
        // back to false.
        utility.update = true;
        Run("frames 1");
        Assert.False(utility.update);
        // Texts are gathered at Start, before the level buttons show their lock.
        Assert.All(Object.FindObjectsOfType<Text>().Where(t => t.transform.parent.name != "LockedImage"), t => Assert.Same(utility.font, t.font));
    }
}
