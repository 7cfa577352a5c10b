/*
 * Keeps one best-result record per level name and saves the whole collection as JSON in the
 * persistent data folder. logHighScore finds or creates the level's record through GetHighScore,
 * raises any beaten bests and rewrites the file. DeleteData clears both the file and the list.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;

[System.Serializable]
public class HighScoreData {
    public List<HighScore> highScores;

    public HighScoreData() {
        highScores = new List<HighScore>();
    }

    public HighScore GetHighScore(string levelName) {
        foreach (HighScore hs in highScores) {
            if (hs.levelName == levelName) return hs; 
        }

        // An unseen level starts with score 0, combo 0 and a best time of 3600, so any first run
        // faster than 3600 counts as a new best time.
        HighScore newHS = new HighScore(levelName, 0, 3600, 0, false, 0);
        highScores.Add(newHS);
        return newHS;
    }

    /// <summary>
    /// Returns flags in the order score, time, combo; a lower time is better, while a higher score
    /// or combo is better.
    /// </summary>
    public bool[] logHighScore(string levelName, int score, double time, int combo) {
        bool[] newHighScores = new bool[3];
        HighScore hs = GetHighScore(levelName);
        
        if (score > hs.highScore) {
            hs.highScore = score;
            newHighScores[0] = true; 
        }

        if (time < hs.bestTime) {
            hs.bestTime = time;
            newHighScores[1] = true;
        }

        if (combo > hs.bestCombo) {
            hs.bestCombo = combo;
            newHighScores[2] = true;
        }
        
        // The hard-mode flag takes the current setting on every log, whether or not a best was
        // beaten.
        hs.hardMode = Loader.Instance.hardMode;
        
        string json = JsonUtility.ToJson(this);
        string path = Path.Combine(Application.persistentDataPath, "HighScores.json");
        File.WriteAllText(path,json);
        
        return newHighScores;
    }

    public void DeleteData() {
        var path = Path.Combine(Application.persistentDataPath, "HighScores.json");
        File.Delete(path);
        highScores.Clear();
    }

    /// <summary>
    /// Each record adds its stars plus one if flagged hard mode, e.g. records with 3 stars (hard)
    /// and 2 stars give 3 + 1 + 2 = 6.
    /// </summary>
    public int GetTotalPoints() {
        int sum = 0;
        
        foreach (HighScore hs in highScores) {
            sum += hs.stars;
            if (hs.hardMode) sum += 1;
        }

        return sum;
    }
}

[System.Serializable]
public class HighScore {
    public string levelName;
    
    public int highScore;
    public double bestTime;
    public int bestCombo;
    public bool hardMode;
    public int stars;

    public HighScore(string _levelName, int score, double time, int combo, bool _hardMode, int _stars = 0) {
        levelName = _levelName;
        highScore = score;
        bestTime = time;
        bestCombo = combo;
        hardMode = _hardMode;
        stars = _stars;
    }
}
