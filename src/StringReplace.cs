/*
 * Localizes one text component on the same object by looking key up in the current language and
 * applying that language's font and size scaling. It checks for TextMeshPro, then TextMeshProUGUI,
 * then legacy UI Text, and drives only the first one found. Start records the original font sizes
 * once, registers with LanguageManager and applies the current language; SwitchText can be called
 * again later to re-apply. Two keys are special: "CurrentQuality" shows the localized name of
 * GameManager's quality level, and "GetQuality" takes the text currently shown as its key.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class StringReplace : MonoBehaviour
{
    Text target;
    /// <summary>
    /// Original sizes captured in Start; every language scales from these rather than from the
    /// current size, so switching repeatedly does not compound the scaling.
    /// </summary>
    int defaultFontSize;
    int defaultMaxSize;

    TextMeshPro tmpTarget;
    TextMeshProUGUI tmpUGUITarget;
    float defaultTmpFontSize, defaultTmpMaxSize;

    public bool useShadow;

    public string key;

    /// <summary>
    /// Cached here; SwitchText fetches the instance itself if it runs before Start has set this.
    /// </summary>
    LanguageManager languageManager;

    public void SwitchText(int index)
    {
        if (languageManager == null)
        {
            languageManager = LanguageManager.Instance;
        }

        // LanguageManager.currentLanguage must be a valid index into Languages.
        Language language = languageManager.Languages[languageManager.currentLanguage];

        if (tmpTarget != null)
        {
            // The key stays "CurrentQuality", so each switch re-reads the current quality. A
            // quality outside 0–3 leaves the text as it is, although the font and size are still
            // applied below.
            if (key == "CurrentQuality")
            {
                int Quality = GameManager.Instance.Quality;
                switch (Quality) //"Low", "Medium", "High", "Ultra
                {
                    case 0:
                        tmpTarget.text = language.GetLocalizedValue("Low");
                        break;
                    case 1:
                        tmpTarget.text = language.GetLocalizedValue("Medium");
                        break;
                    case 2:
                        tmpTarget.text = language.GetLocalizedValue("High");
                        break;
                    case 3:
                        tmpTarget.text = language.GetLocalizedValue("Ultra");
                        break;
                    default:
                        break;
                }
            }
            else
            {
                // "GetQuality" is replaced for good by the displayed text on the first call, e.g.
                // a label showing "High" makes "High" the key for every later switch.
                if (key == "GetQuality")
                {
                    key = tmpTarget.text;
                }

                tmpTarget.text = language.GetLocalizedValue(key);
            }            
            tmpTarget.font = language.mainTmpFont;
            // Without a shadow material in the language, the current fontMaterial is left
            // unchanged.
            if (useShadow && language.mainTmpFontShadowMaterial != null)
            {
                tmpTarget.fontMaterial = language.mainTmpFontShadowMaterial;
            }
            // For example, an original size of 36 with an adjustment of 0.8 gives 28.8 on every
            // switch.
            tmpTarget.fontSize = defaultTmpFontSize * language.adjustMainFontSize;
            tmpTarget.fontSizeMax = defaultTmpMaxSize * language.adjustMainFontSize;
        }
        else if (tmpUGUITarget != null)
        {
            if (key == "CurrentQuality")
            {
                int Quality = GameManager.Instance.Quality;
                switch (Quality) //"Low", "Medium", "High", "Ultra
                {
                    case 0:
                        tmpUGUITarget.text = language.GetLocalizedValue("Low");
                        break;
                    case 1:
                        tmpUGUITarget.text = language.GetLocalizedValue("Medium");
                        break;
                    case 2:
                        tmpUGUITarget.text = language.GetLocalizedValue("High");
                        break;
                    case 3:
                        tmpUGUITarget.text = language.GetLocalizedValue("Ultra");
                        break;
                    default:
                        break;
                }
            }
            else
            {
                if (key == "GetQuality")
                {
                    key = tmpUGUITarget.text;
                }

                tmpUGUITarget.text = language.GetLocalizedValue(key);
            }
            tmpUGUITarget.font = language.mainTmpFont;
            if (useShadow && language.mainTmpFontShadowMaterial != null)
            {
                tmpUGUITarget.fontMaterial = language.mainTmpFontShadowMaterial;
            }
            tmpUGUITarget.fontSize = defaultTmpFontSize * language.adjustMainFontSize;
            tmpUGUITarget.fontSizeMax = defaultTmpMaxSize * language.adjustMainFontSize;
        }
        else if (target != null)
        {
            if (key == "CurrentQuality")
            {
                int Quality = GameManager.Instance.Quality;
                switch (Quality) //"Low", "Medium", "High", "Ultra
                {
                    case 0:
                        target.text = language.GetLocalizedValue("Low");
                        break;
                    case 1:
                        target.text = language.GetLocalizedValue("Medium");
                        break;
                    case 2:
                        target.text = language.GetLocalizedValue("High");
                        break;
                    case 3:
                        target.text = language.GetLocalizedValue("Ultra");
                        break;
                    default:
                        break;
                }
            }
            else
            {
                if (key == "GetQuality")
                {
                    key = target.text;
                }
                target.text = language.GetLocalizedValue(key);
            }
            target.font = language.mainFont;
            target.fontSize = Mathf.RoundToInt(defaultFontSize * language.adjustMainFontSize);
            target.resizeTextMaxSize = Mathf.RoundToInt(defaultMaxSize * language.adjustMainFontSize);
        }               
    }

    /// <summary>
    /// If none of the three text types is present, no target is cached and SwitchText changes
    /// nothing visible.
    /// </summary>
    void Start()
    {
        if (GetComponent<TextMeshPro>() != null)
        {
            tmpTarget = GetComponent<TextMeshPro>();
            defaultTmpFontSize = tmpTarget.fontSize;
            defaultTmpMaxSize = tmpTarget.fontSizeMax;
        }
        else if (GetComponent<TextMeshProUGUI>() != null)
        {
            tmpUGUITarget = GetComponent<TextMeshProUGUI>();
            defaultTmpFontSize = tmpUGUITarget.fontSize;
            defaultTmpMaxSize = tmpUGUITarget.fontSizeMax;
        }
        else if (GetComponent<Text>() != null)
        {
            target = GetComponent<Text>();
            defaultFontSize = target.fontSize;
            defaultMaxSize = target.resizeTextMaxSize;
        }

        // Without a LanguageManager at this point, the text is neither registered nor localized at
        // start.
        if (LanguageManager.Instance != null)
        {
            languageManager = LanguageManager.Instance;
            languageManager.AddString(this);
            SwitchText(LanguageManager.Instance.currentLanguage);
        }
    }
}
