using UnityEngine;

public class SteamLanguage : MonoBehaviour
{
    public static SteamLanguage Instance;

    private void Awake()
    {
        // Only make this class a singleton if Steam is initialized.
        if (Instance == null)
        {
            // Without Steam, the object is destroyed and Instance stays null, so callers must
            // check Instance before use.
            if (!SteamManager.Initialized)
            {
                Destroy(gameObject);
            }
            else
            {
                Instance = this;
                DontDestroyOnLoad(gameObject);
            }
        }
        else
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Returns the language code according to the language string found in Steam's API
    /// </summary>
    public int GetSteamLanguageCode()
    {
        // Game language codes: "spanish" and "latam" share 5, and "brazilian" (4) differs from
        // "portuguese" (11). Any unlisted language falls back to 0.
        switch(Steamworks.SteamUtils.GetSteamUILanguage())
        {
            case "english":
                return 0;
            case "french":
                return 1;
            case "italian":
                return 2;
            case "german":
                return 3;
            case "brazilian":
                return 4;
            case "spanish":
                return 5;
            case "latam":
                return 5;
            case "russian":
                return 6;
            case "schinese":
                return 7;
            case "tchinese":
                return 8;
            case "japanese":
                return 9;
            case "koreana":
                return 10;
            case "portuguese":
                return 11;
        }
        // No catch was found, return the English code.
        return 0;
    }
}
