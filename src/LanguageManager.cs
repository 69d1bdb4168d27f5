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
