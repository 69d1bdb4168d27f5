// Stand-in for Unity (UnityEngine): Application, with the host-side frame step and reset.
using System;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>The device languages the game's language list can match.</summary>
    public enum SystemLanguage
    {
        English, French, German, Italian, Japanese, Korean, Portuguese, Russian, Spanish, ChineseSimplified,
        ChineseTraditional, Unknown,
    }

    public class Application
    {
        static string dataPath = "";

        /// <summary>Settable by the host: the folder for save files and PlayerPrefs.</summary>
        public static string persistentDataPath
        {
            get { return dataPath; }
            set
            {
                dataPath = value;
                PlayerPrefs.Load();
            }
        }

        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }

        /// <summary>Settable by the host.</summary>
        public static bool isFocused { get; set; } = true;

        /// <summary>Settable by the host: the device language.</summary>
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;

        /// <summary>Raised by Quit; the host ends its loop.</summary>
        public static event Action quitting;

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            quitting?.Invoke();
        }

        public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }

        /// <summary>Host-side: runs one frame, advanced by deltaTime seconds of unscaled time.</summary>
        public static void Step(float deltaTime) { PlayerLoop.Step(deltaTime); }

        /// <summary>Host-side: destroys every object at once and clears time, scenes, input and the stand-ins' state.</summary>
        public static void Reset()
        {
            PlayerLoop.Reset();
            Time.Reset();
            SceneManager.Reset();
            Input.Reset();
            Physics.Reset();
            Screen.Reset();
            Rewired.ReInput.Reset();
            FMODUnity.RuntimeManager.Reset();
            Steamworks.SteamUserStats.Reset();
            quitting = null;
            isFocused = true;
            systemLanguage = SystemLanguage.English;
        }
    }
}
