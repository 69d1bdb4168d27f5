using System.Reflection;
using FMODUnity;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Settings through the pause menu's settings screen, the automatic quality drop and the input
/// method detection, on a level of three tiles.
/// </summary>
public class SettingsTests : GameTest
{
    CameraUI ui;

    /// <summary>Builds the level (the boot managers with it) and runs it for a second.</summary>
    void StartLevel(float frameTime = 1f / 60f)
    {
        TestLevel.Build(new[] { (0, 0), (1, 0), (2, 0) }, (0, 0), (1, 0), (2, 0));
        ui = CameraUI.Instance;
        for (float t = 0f; t < 1f; t += frameTime)
            Application.Step(frameTime);
    }

    /// <summary>A serialized field of a script, as its scene holds it.</summary>
    static T Field<T>(object script, string name)
    {
        return (T)script.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(script);
    }

    void OpenSettings()
    {
        ui.ChangeUIState((int)CameraUI.UIStates.pauseSettings);
    }

    /// <summary>Changes several settings through the settings screen's controls and handlers.</summary>
    void ChangeSettings()
    {
        OpenSettings();
        Field<Toggle>(ui, "DialogueToggle").isOn = false;
        ui.AllowDialogue();
        Field<Toggle>(ui, "FullScreenToggle").isOn = false;
        ui.ToggleFullScreen();
        Field<Toggle>(ui, "InvertToggle").isOn = true;
        ui.ToggleInvert();
        ui.SetResolution(0);
        ui.SetQuality(1);
        Field<Slider>(ui, "CursorSlider").value = 0.5f;
        ui.UpdateCursorSpeed();
        Field<Slider>(ui, "CameraShake").value = 0.25f;
        ui.UpdateCameraShake();
        Field<Slider>(ui, "MusicSlider").value = 0.3f;
        ui.UpdateMusicVolume();
        Field<Slider>(ui, "SoundFXSlider").value = 0.6f;
        ui.UpdateSoundFXVolume();
        Field<Slider>(ui, "VoicesSlider").value = 0.4f;
        ui.UpdateVoiceVolume();
    }

    static void AssertVolumes(float music, float soundFX, float voices)
    {
        Assert.Equal(music, RuntimeManager.Buses["bus:/Master/Music"].volume);
        Assert.Equal(soundFX, RuntimeManager.Buses["bus:/Master/SFX"].volume);
        Assert.Equal(voices, RuntimeManager.Buses["bus:/Master/Voices-SFX"].volume);
    }

    [Fact]
    public void J2_SettingsChangedOnTheSettingsScreenAreSavedAndShownAgainAfterARestart()
    {
        StartLevel();
        ChangeSettings();
        Assert.False(Screen.fullScreen);
        Assert.Equal(1280, Screen.width);
        Assert.Equal(1, QualitySettings.GetQualityLevel());
        AssertVolumes(0.3f, 0.6f, 0.4f);

        Restart();
        StartLevel();

        GameManager game = GameManager.Instance;
        Assert.False(game.Dialogue);
        Assert.False(game.FullScreen);
        Assert.True(game.Invert);
        Assert.Equal(0, game.Resolution);
        Assert.Equal(1, game.Quality);
        Assert.Equal(0.5f, game.CursorSpeed);
        Assert.Equal(0.25f, game.CameraShake);
        Assert.False(Screen.fullScreen);
        Assert.Equal(1280, Screen.width);
        AssertVolumes(0.3f, 0.6f, 0.4f);

        Assert.False(Field<Toggle>(ui, "DialogueToggle").isOn);
        Assert.False(Field<Toggle>(ui, "FullScreenToggle").isOn);
        Assert.True(Field<Toggle>(ui, "InvertToggle").isOn);
        Assert.Equal(0, Field<TMP_Dropdown>(ui, "resolutionDropdown").value);
        Assert.Equal(1, Field<TMP_Dropdown>(ui, "qualityDropdown").value);
        Assert.Equal(0.5f, Field<Slider>(ui, "CursorSlider").value);
        Assert.Equal(0.25f, Field<Slider>(ui, "CameraShake").value);
        Assert.Equal(0.3f, Field<Slider>(ui, "MusicSlider").value);
        Assert.Equal(0.6f, Field<Slider>(ui, "SoundFXSlider").value);
        Assert.Equal(0.4f, Field<Slider>(ui, "VoicesSlider").value);
    }

    [Fact]
    public void AQualityOutOfRangeIsClampedToTheNearestLevel()
    {
        StartLevel();
        OpenSettings();

        ui.SetQuality(7);
        Assert.Equal(3, GameManager.Instance.Quality);
        Assert.Equal(3, PlayerPrefs.GetInt("Quality"));

        ui.SetQuality(-2);
        Assert.Equal(0, GameManager.Instance.Quality);
        Assert.Equal(0, QualitySettings.GetQualityLevel());
        Assert.Equal(0, PlayerPrefs.GetInt("Quality"));
    }

    [Fact]
    public void ExhibitorModeForcesDialogueFullScreenAndInvertOverSavedOnes()
    {
        StartLevel();
        ChangeSettings();

        Restart();
        BootScene.Managers(GameManager.GameModes.Exhibitor);

        Assert.False(GameManager.Instance.Dialogue);
        Assert.True(GameManager.Instance.FullScreen);
        Assert.False(GameManager.Instance.Invert);
        Assert.True(Screen.fullScreen);
        Assert.Equal(1, PlayerPrefs.GetInt("FullScreen"));
        Assert.Equal(0, PlayerPrefs.GetInt("Invert"));
    }
}
