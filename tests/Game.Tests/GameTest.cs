using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts a fresh world with its own persistentDataPath and drives the game the way the
/// example does: scenes, frames, keys, pointer events and contacts.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string dataPath = Directory.CreateTempSubdirectory().FullName;

    protected GameTest()
    {
        Engine.EndWorld();
        Replay.Clear();
        Application.persistentDataPath = dataPath;
    }

    /// <summary>No script may have thrown along the way.</summary>
    public void Dispose()
    {
        System.Exception[] errors = Engine.errors.ToArray();
        Engine.EndWorld();
        Directory.Delete(dataPath, true);
        Assert.Empty(errors);
    }

    /// <summary>Starts as the example does, then loads the scene.</summary>
    protected static void Load(string scene, bool hardMode = false)
    {
        Host.Start();
        Loader.Instance.hardMode = hardMode;
        if (scene != "LevelSelection") Engine.LoadScene(scene);
    }

    protected static void Run(params string[] lines)
    {
        foreach (string line in lines) Host.Run(line);
    }

    protected static GameObject Find(string path) { return Engine.Find(path); }
    protected static bool Active(string path) { return Find(path).activeInHierarchy; }
    protected static string Text(string path) { return Find(path).GetComponent<Text>().text; }
    /// <summary>With the pref background at 0, the scene's camera hides its layers.</summary>
    protected static void AssertBackgroundOffHidesLayers(string scene)
    {
        PlayerPrefs.SetInt("background", 0);
        Engine.LoadScene(scene);
        Run("frames 1");
        Assert.False(Active("Layer1") || Active("Layer2"));
    }

    protected static JointSpring Spring(string part) { return Find(part).GetComponent<HingeJoint>().spring; }
}
