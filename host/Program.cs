using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Starts the game without Unity: builds the boot scene in code, then steps frames at 60 per
/// second of game time until Application.Quit or the given number of seconds, printing the game's
/// Debug.Log lines, each scene load and each screen fade.
/// Usage: Host [seconds] [data folder]
/// </summary>
public static class Program
{
    static readonly string[] fades = { "FadeOut", "FadeOutQuick", "FadeOutSlow" };

    public static int Main(string[] args)
    {
        float seconds = args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : float.PositiveInfinity;
        string data = args.Length > 1 ? args[1]
            : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".game-data");
        Directory.CreateDirectory(data);
        Application.persistentDataPath = data;

        bool quit = false;
        Application.quitting += () => quit = true;
        BootScene.AddScenes(scene => Print("scene \"" + scene + "\" loaded"));
        SceneManager.LoadScene(0);

        while (!quit && Time.unscaledTime < seconds)
        {
            Application.Step(1f / 60f);
            if (InputHelper.Instance != null)
                ShowFade(InputHelper.Instance.FadeAnimator);
        }
        return 0;
    }

    /// <summary>Prints a fade trigger, then rebinds the animator as the finished fade clip would leave it.</summary>
    static void ShowFade(Animator fade)
    {
        foreach (string trigger in fades)
        {
            if (fade.GetBool(trigger))
            {
                Print("screen fade " + trigger);
                fade.Rebind();
            }
        }
    }

    static void Print(string line)
    {
        Console.WriteLine("[host " + Time.unscaledTime.ToString("0.00", CultureInfo.InvariantCulture) + " s] " + line);
    }
}
