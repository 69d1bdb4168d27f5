using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using TMPro;
using Sirenix.OdinInspector;

[Serializable]
public class LanguageItem
{
    [HorizontalGroup(0), HideLabel]
    public string key;

    [Multiline(4), HideLabel]
    [HorizontalGroup(0.8f)]
    public string value;
}

[Serializable]
public class Language
{
    public bool included;
    public string languageName;
    public string nativeName;
    public Font mainFont;
    public TMP_FontAsset mainTmpFont;

    public Material mainTmpFontShadowMaterial;

    [Range(0.25f, 2.0f)]
    [Indent(1)]
    public float adjustMainFontSize = 1.0f;

    public List<LanguageItem> languageItems;
    private Dictionary<string, string> localizedText;

    /// <summary>
    /// Rebuilds the lookup from the serialized list. A duplicate key makes Dictionary.Add throw,
    /// and a null key throws as well.
    /// </summary>
    public void PopulateDictionary()
    {
        localizedText = new Dictionary<string, string>();
        foreach (LanguageItem li in languageItems)
        {
            localizedText.Add(li.key, li.value);
        }
    }

    /// <summary>
    /// Unknown keys return "Missing". "LevelName" looks up the active scene's name as the key.
    /// "LevelNumber" always returns the computed total level number, overriding any table entry.
    /// Requires PopulateDictionary first.
    /// </summary>
    public string GetLocalizedValue(string key)
    {
        string value = "Missing";

        if (key == "LevelName")
        {
            key = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
        }

        if (localizedText.ContainsKey(key))
        {
            value = localizedText[key];
        }

        if (key == "LevelNumber")
        {
            value = GameManager.Instance.loadedTotalLevel.ToString();
        }

        return value;
    }
}

/*
 *  A best practice would be to keep this script neatly separated from the sloppier UI scripts, maybe call it PlayerInfoManager or whatever. 
 */
public class LanguageManager : MonoBehaviour
{
    //Static instance to call LanguageManager.Instance.function from anywhere
    public static LanguageManager Instance;

    [Tooltip("Use when double checking language strings")]
    public bool UseSavedLanguageSelection = true;

    [Tooltip("When enabled, it will either restore your preferred language, or default to the device language")]
    public bool AutoDetectLanguage = true;

    //List of all languages available in the game
    [PropertyOrder(7)]
    public List<Language> Languages;

    //Current language index
    [PropertyOrder(8)]
    public int currentLanguage;
    
    //All texts that can be translated
    [SerializeField, PropertyOrder(9)]
    private List<StringReplace> stringReplacers;

    

    private void Awake()
    {
        // The first instance becomes the persistent singleton and every later copy destroys
        // itself, so scenes can each hold a LanguageManager without duplicating it.
        if (Instance == null)
        {
            // Detaching from any parent first is needed because DontDestroyOnLoad only applies to
            // root objects.
            transform.SetParent(null);
            DontDestroyOnLoad(gameObject);
            Instance = this;

            // Order of precedence: saved choice, then the Steam language, then the device
            // language. With Steam initialized but no SteamLanguage instance, the serialized
            // currentLanguage stays as set in the inspector.
            if (UseSavedLanguageSelection)
            {
                //Grab last used language from player prefs if they have it (in the editor it sometimes doesn't save the first time)
                if (PlayerPrefs.HasKey("Language"))
                {
                    //Set the current language among the available ones, to be used on building the dictionaries
                    currentLanguage = PlayerPrefs.GetInt("Language");
                }
                //Otherwise, we see what the language is set to on the Steam platform
                else if (SteamManager.Initialized)
                {
                    if (SteamLanguage.Instance != null)
                    {
                        // The returned code is used directly as an index into Languages, so the
                        // list order must match the codes it returns.
                        currentLanguage = SteamLanguage.Instance.GetSteamLanguageCode();
                    }
                }
                else if (AutoDetectLanguage)
                {
                    // Falls back to index 0 when no included language matches the device.
                    currentLanguage = DetectDeviceLanguage(0);
                }
            }

            //Build the dictionaries on awake to make sure that using AddString can't happen before they're ready
            //The same dictionary is used across languages to get the translated text, but to prevent duplicate dictionaries being built during
            //runtime, translated lines are pre processed when starting the game. 
            foreach (Language lang in Languages)
            {
                // Every language is populated, included or not, so switching later never builds a
                // dictionary at runtime.
                lang.PopulateDictionary();
            }
        }
        else
        {
            // The duplicate is destroyed along with its whole GameObject.
            Destroy(gameObject);
        }
    }

    private int DetectDeviceLanguage(int defaultLanguage)
    {
        var lang = Application.systemLanguage;
        for (int i = 0; i < Languages.Count; i++)
        {
            // Matches the SystemLanguage enum name against languageName, so languageName must be
            // spelled exactly like the enum member. Languages that are not included are skipped.
            if (lang.ToString() == Languages[i].languageName && Languages[i].included)
            {
                return i;
            }
        }

        return defaultLanguage;
    }

    /*
     *  Add a string replacer during runtime, for example the game generates a Score display, this Script is instanced and Add is called
     *  so the text is translated whenever the language is switched.
     */
    public void AddString(StringReplace target)
    {
        // Prevents a replacer from being switched twice when it registers more than once.
        if (!stringReplacers.Contains(target))
        {
            stringReplacers.Add(target);
        }
    }

    /*
     * Switch between languages during runtime
     */
    public void SwitchLanguage(int target)
    {
        //If the language to be switched to is valid, the texts are translated. Otherwise the text won't change.
        if (Instance.Languages[target].included)
        {
            //Set the current language, used in the string replacer
            Instance.currentLanguage = target;
            // Only included languages are persisted, so a rejected target never overwrites the
            // saved choice.
            PlayerPrefs.SetInt("Language", target);
            //Replace all the texts in the stringReplacer list with the new language
            foreach (var replacer in Instance.stringReplacers)
            {
                // Destroyed replacers compare equal to null through Unity's overloaded operator
                // and are skipped until PruneList removes them.
                if (replacer != null)
                    replacer.SwitchText(target);
            }
        }
    }

    /*
     * String replacers that are destroyed will throw MissingReferenceExceptions, this prunes the list of them. Should be called on scene changes.
     */
    public void PruneList()
    {
        Instance.stringReplacers.RemoveAll((replacer) => replacer == null);
    }

    public string GetLocalizedValue(string key)
    {
        // Assumes currentLanguage is a valid index; a stale saved value outside the list range
        // throws here.
        return Languages[currentLanguage].GetLocalizedValue(key);
    }
}
