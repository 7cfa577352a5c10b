/*
 * Tests a Loader's saved-data rules: the flags logHighScore returns for each record, the JSON
 * table it writes under dataPath, and a new loader reading that table back without changing prefs
 * already set. It also checks that a second loader is gone after a frame while Loader.Instance
 * stays the first, and that total points add up stars and hard mode.
 */
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>The start's data rules, through a Loader on a GameObject as a scene holds it.</summary>
public class DataTests : GameTest
{
    static Loader NewLoader() { return new GameObject("Loader").AddComponent<Loader>(); }

    [Fact]
    public void LogHighScoreFlagsNewRecordsAndWritesTheTable()
    {
        Loader loader = NewLoader();
        loader.hardMode = true;
        Assert.Equal(new[] { true, true, true }, loader.highScoreData.logHighScore("Level1", 100, 50, 2));
        Assert.Equal(new[] { false, false, false }, loader.highScoreData.logHighScore("Level1", 90, 60, 1));
        loader.hardMode = false;
        // With hard mode off, only the middle flag is set: the time falls from 50 to 40, while the
        // score and combo only equal the stored ones.
        Assert.Equal(new[] { false, true, false }, loader.highScoreData.logHighScore("Level1", 100, 40, 2));
        Assert.Equal(new[] { false, false, false }, loader.highScoreData.logHighScore("Tutorial", 0, 3600, 0));

        HighScore hs = loader.highScoreData.GetHighScore("Level1");
        Assert.Equal((100, 40.0, 2, false), (hs.highScore, hs.bestTime, hs.bestCombo, hs.hardMode));
        Assert.Contains("\"bestTime\":40.0", File.ReadAllText(Path.Combine(dataPath, "HighScores.json")));
    }

    [Fact]
    public void AFreshLoaderReadsTheFileBackAndSetsOnlyUnsetPrefs()
    {
        PlayerPrefs.SetInt("trails", 0);
        NewLoader().highScoreData.logHighScore("Level1", 700, 30, 4);
        Engine.EndWorld();

        Loader first = NewLoader();
        Assert.Equal(700, first.highScoreData.GetHighScore("Level1").highScore);
        Assert.Equal(0, PlayerPrefs.GetInt("trails"));
        Assert.Equal(1, PlayerPrefs.GetInt("background"));

        Loader second = NewLoader();
        // The next check relies on a destroyed object comparing equal to null.
        Engine.Frame();
        Assert.True(second == null);
        Assert.Same(first, Loader.Instance);
    }

    [Fact]
    public void TotalPointsAddStarsAndOneForEachHardModeLevel()
    {
        HighScoreData data = NewLoader().highScoreData;
        data.GetHighScore("Level1").stars = 2;
        data.GetHighScore("Tutorial").stars = 3;
        data.GetHighScore("Tutorial").hardMode = true;
        data.GetHighScore("Infinite").hardMode = true;
        // The stars give 2 + 3, and the two hard-mode levels add one each, for 7.
        Assert.Equal(7, data.GetTotalPoints());
    }
}
