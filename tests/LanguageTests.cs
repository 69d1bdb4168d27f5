/*
 * Text and font swaps are checked through StringReplace components and LanguageButton clicks. Text
 * builds a text component of the given kind with a StringReplace on the same object, keyed and
 * optionally shadowed. Button builds an inactive language button whose label matches its font and
 * changes style on selection, then wakes it. Switching translates texts that already exist and
 * stores the choice in PlayerPrefs "Language". A restart followed by BootScene.Managers shows how
 * the saved choice, the Steam language and the device language decide the language at start.
 */
using Steamworks;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

/// <summary>
/// Languages (BootScene: 0 English, 1 French at half size, 2 Italian not included) and the texts
/// that StringReplace translates.
/// </summary>
public class LanguageTests : GameTest
{
    /// <summary>
    /// The key is looked up in the current language, and useShadow makes a TextMeshPro text take
    /// that language's shadow material.
    /// </summary>
    static T Text<T>(string key, bool useShadow = false) where T : Component
    {
        var go = new GameObject(key);
        T text = go.AddComponent<T>();
        StringReplace replace = go.AddComponent<StringReplace>();
        replace.key = key;
        replace.useShadow = useShadow;
        return text;
    }

    /// <summary>The settings' language button: its native name in its own font, bold and underlined
    /// while selected.</summary>
    static LanguageButton Button(int id, string nativeName)
    {
        // The button is created inactive so its label, MatchFont and ChangeFontStyle exist before
        // BootScene.Wake.
        LanguageButton button = BootScene.Inactive<LanguageButton>(nativeName);
        button.LanguageID = id;
        TextMeshProUGUI label = button.gameObject.AddComponent<TextMeshProUGUI>();
        label.text = nativeName;
        button.gameObject.AddComponent<MatchFont>();
        BootScene.SetField(button.gameObject.AddComponent<ChangeFontStyle>(), "text", label);
        BootScene.Wake(button);
        return button;
    }

    static Language Lang(int index) { return LanguageManager.Instance.Languages[index]; }

    [Fact]
    public void ALanguageButtonTranslatesEveryTextAndTheChoiceIsReadBackAfterARestart()
    {
        BootScene.Managers();
        new GameObject("EventSystem").AddComponent<EventSystem>();
        TextMeshProUGUI play = Text<TextMeshProUGUI>("Play", true);
        TextMeshPro quality = Text<TextMeshPro>("High");
        UnityEngine.UI.Text legacy = Text<UnityEngine.UI.Text>("Play");
        LanguageButton french = Button(1, "Français");
        // The first frame fills every text from the English table.
        Application.Step(1f / 60f);
        Assert.Equal("Play", play.text);
        TextMeshProUGUI label = french.GetComponent<TextMeshProUGUI>();
        // The label already uses French's own font before any switch, so each language's name
        // shows in its own script.
        Assert.Same(Lang(1).mainTmpFont, label.font);

        EventSystem.current.SetSelectedGameObject(french.gameObject);
        // Selecting the button through the EventSystem makes the label bold and underlined.
        Assert.Equal(FontStyles.Bold | FontStyles.Underline, label.fontStyle);
        french.SwitchLanguage();

        // All three kinds of text are retranslated at the moment of the switch, with no frame
        // stepped, and the key High becomes Haut.
        Assert.Equal(new[] { "Jouer", "Haut", "Jouer" }, new[] { play.text, quality.text, legacy.text });
        Assert.Same(Lang(1).mainTmpFont, quality.font);
        Assert.Same(Lang(1).mainTmpFontShadowMaterial, play.fontMaterial);
        // Only the text built with useShadow gets a shadow material, and the other has none.
        Assert.Null(quality.fontMaterial);
        Assert.Equal(18f, play.fontSize);
        Assert.Equal(36f, quality.fontSizeMax);
        Assert.Same(Lang(1).mainFont, legacy.font);
        // These are the French sizes for TextMeshProUGUI, the TextMeshPro maximum and the legacy
        // Text.
        Assert.Equal(7, legacy.fontSize);
        Assert.Equal(1, PlayerPrefs.GetInt("Language"));

        Restart();
        BootScene.Managers();
        legacy = Text<UnityEngine.UI.Text>("Play");
        Application.Step(1f / 60f);
        // A text created after the restart is translated from the saved choice on its first frame.
        Assert.Equal(1, LanguageManager.Instance.currentLanguage);
        Assert.Equal("Jouer", legacy.text);
    }

    [Fact]
    public void AtStartTheSavedLanguageWinsOverSteamAndSteamOverTheDevice()
    {
        Application.systemLanguage = SystemLanguage.French;
        // Without a Steam client, the device language French gives 1.
        BootScene.Managers(steamClient: false);
        Assert.Equal(1, LanguageManager.Instance.currentLanguage);

        Restart();
        SteamUtils.uiLanguage = "french";
        // With the Steam UI language set to french, the result is also 1.
        BootScene.Managers();
        Assert.Equal(1, LanguageManager.Instance.currentLanguage);

        Restart();
        PlayerPrefs.SetInt("Language", 0);
        SteamUtils.uiLanguage = "french";
        BootScene.Managers();
        // A saved 0 overrides Steam's french.
        Assert.Equal(0, LanguageManager.Instance.currentLanguage);
    }

    [Fact]
    public void SpecialKeysShowTheQualityTheLevelItsNumberAndMissingForAnUnknownKey()
    {
        TestLevel.LoadLevelScene(1, 1, level => { });
        GameManager.Instance.Quality = 2;
        TextMeshProUGUI current = Text<TextMeshProUGUI>("CurrentQuality");
        TextMeshProUGUI authored = Text<TextMeshProUGUI>("GetQuality");
        authored.text = "Low";
        TextMeshProUGUI name = Text<TextMeshProUGUI>("LevelName");
        TextMeshProUGUI number = Text<TextMeshProUGUI>("LevelNumber");
        TextMeshProUGUI unknown = Text<TextMeshProUGUI>("NoSuchKey");
        Application.Step(1f / 60f);
        // CurrentQuality names quality 2 and GetQuality translates the text already in place.
        // LevelName and LevelNumber come from the loaded level 1 of world 1, and an unknown key
        // gives Missing.
        Assert.Equal(new[] { "High", "Low", "First Steps", "1", "Missing" }, new[] { current.text, authored.text, name.text, number.text, unknown.text });

        Button(1, "Français").SwitchLanguage();
        // After the switch every text is retranslated except the level number, which is the same
        // in both languages.
        Assert.Equal(new[] { "Haut", "Bas", "Premiers pas", "1", "Missing" }, new[] { current.text, authored.text, name.text, number.text, unknown.text });
    }

    [Fact]
    public void ALevelStartedInFrenchShowsTheChatInFrenchFontAtHalfSize()
    {
        PlayerPrefs.SetInt("Language", 1);
        TestLevel.LoadLevelScene(1, 1, level => { });
        Application.Step(1f / 60f);
        CameraUI ui = CameraUI.Instance;
        Assert.Same(Lang(1).mainTmpFont, ui.chatText.font);
        // With French saved before the level loads, the chat uses the French font, and both the
        // name and chat texts are at size 18.
        Assert.Equal(new[] { 18f, 18f }, new[] { ui.nameText.fontSize, ui.chatText.fontSize });
    }

    [Fact]
    public void ALanguageThatIsNotIncludedIsRefused()
    {
        Application.systemLanguage = SystemLanguage.Italian;
        BootScene.Managers(steamClient: false);
        // Italian is not included, so an Italian device still starts in English.
        Assert.Equal(0, LanguageManager.Instance.currentLanguage);
        TextMeshProUGUI play = Text<TextMeshProUGUI>("Play");
        Application.Step(1f / 60f);

        Button(2, "Italiano").SwitchLanguage();

        Assert.Equal("Play", play.text);
        Assert.Equal(0, LanguageManager.Instance.currentLanguage);
        // The switch is refused: the text keeps its English, the language stays 0 and nothing is
        // saved.
        Assert.False(PlayerPrefs.HasKey("Language"));
    }
}
