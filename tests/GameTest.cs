using System;
using System.IO;
using Rewired;
using Steamworks;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine stand-in is static, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from an empty engine with its own data folder, and steps frames at 60 per second.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        Application.Reset();
        Directory.CreateDirectory(dataPath);
        Application.persistentDataPath = dataPath;
    }

    /// <summary>Steps frames of 1/60 s for the given seconds of unscaled time.</summary>
    protected static void Run(float seconds)
    {
        int frames = Mathf.RoundToInt(seconds * 60f);
        for (int i = 0; i < frames; i++)
            Application.Step(1f / 60f);
    }

    /// <summary>Presses a Rewired action on the gamepad (see TestLevel.Press).</summary>
    protected static void Press(string action)
    {
        TestLevel.Press(action, ControllerType.Joystick);
    }

    protected static string ActiveScene { get { return SceneManager.GetActiveScene().name; } }

    /// <summary>Whether Steam holds the achievement.</summary>
    protected static bool OnSteam(string id)
    {
        SteamUserStats.GetAchievement(id, out bool achieved);
        return achieved;
    }

    /// <summary>The next run of the game: an empty engine on the same data folder.</summary>
    protected void Restart()
    {
        Application.Reset();
        Application.persistentDataPath = dataPath;
    }

    public void Dispose()
    {
        Application.Reset();
        Directory.Delete(dataPath, true);
    }
}
