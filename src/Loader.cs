/*
 * A singleton that lasts across scene loads and holds game-wide state: high scores loaded from a
 * JSON file, the hard-mode and tutorial flags, and scene loading. The first Loader to wake sets
 * this up and survives scene changes, and later copies destroy their own object. Other components
 * reach it through Instance, so it must have woken before they use it.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Loader : MonoBehaviour
{
    public bool infinite = true;
    private static Loader _instance;
    public Dictionary<string, Pose> poses; 
    public HighScoreData highScoreData;
    public bool hardMode = false;
    public int tutorial = 0;

    public static Loader Instance 
    { 
        get
        {
			return _instance;
		}
    }

	private void Awake()
	{
		// A duplicate Loader destroys its object and returns before DontDestroyOnLoad is called.
		if (_instance != null && _instance != this)
		{
			Destroy(this.gameObject);
			return;
		}
		else
		{
			// Initialize runs only when no instance existed yet.
			if(_instance == null)
			{
				Initialize();
			}
			_instance = this;
		}
		DontDestroyOnLoad(this.gameObject);
    }

    private void Initialize()
    {
        Application.targetFrameRate = 60;
        string path = Path.Combine(Application.persistentDataPath, "HighScores.json");

        // The saved JSON is used if the file exists, and otherwise an empty HighScoreData is used.
        if (File.Exists(path))
        {
            string json = File.ReadAllText(path);
            highScoreData = JsonUtility.FromJson<HighScoreData>(json);
        }
        else
        {
            highScoreData = new HighScoreData();
        }

        // A missing preference defaults to 1, and a saved choice is left unchanged.
        if (!PlayerPrefs.HasKey("trails"))
        {
            PlayerPrefs.SetInt("trails", 1);
        }

        if (!PlayerPrefs.HasKey("background"))
        {
            PlayerPrefs.SetInt("background", 1);
        }
    }

    public void exitGame()
    {
        Application.Quit();
    }

    public void loadScene(string name)
    {
        // "current" reloads the active scene and keeps Replay. Any other name clears Replay, and
        // LevelSelection also resets tutorial to 0.
        if (name == "current")
        {
            name = SceneManager.GetActiveScene().name;
        }
        else if (name == "LevelSelection")
        {
            Replay.Clear();
            tutorial = 0;
        }
        else
        {
            //new scene wird gestartet
            Replay.Clear();
        }

        SceneManager.LoadScene(name);
    }

    public void SetHardmode()
    {
        hardMode = !hardMode;
    }
}
