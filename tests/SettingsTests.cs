/*
 * Checks settings through the pause menu's settings screen, the automatic quality and resolution
 * drop and input method detection, on a three-tile level. A setting is changed by setting its
 * control's value and then calling the handler the control would call, and controls are read
 * through reflection into CameraUI's private fields. Restart tests save, restart and rebuild the
 * level to see the values applied again to GameManager, Screen, QualitySettings, the FMOD buses
 * and the controls. The drop tests set a display list and step at a fixed low frame rate; the
 * input tests move the mouse, press or touch for one frame and compare GameManager's input method
 * with InputSwap's objects.
 */
using System.Reflection;
using FMODUnity;
using Rewired;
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
    /// <summary>
    /// Set by StartLevel rather than the constructor, so after a Restart it points at the rebuilt
    /// level's CameraUI.
    /// </summary>
    CameraUI ui;

    /// <summary>Builds the level (the boot managers with it) and runs it for a second.</summary>
    void StartLevel(float frameTime = 1f / 60f)
    {
        TestLevel.Build(new[] { (0, 0), (1, 0), (2, 0) }, (0, 0), (1, 0), (2, 0));
        ui = CameraUI.Instance;
        // Steps frames of the given length until about one second has passed; the length sets the
        // frame rate the level runs at, so 1/5 s gives about five frames.
        for (float t = 0f; t < 1f; t += frameTime)
            Application.Step(frameTime);
    }

    /// <summary>A serialized field of a script, as its scene holds it.</summary>
    static T Field<T>(object script, string name)
    {
        // Reads a non-public instance field by name; a wrong name makes GetField return null and
        // the GetValue call throw.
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
        // Each control's value is set first, then its handler is called as the control's event
        // would, so the handler reads the new value.
        Field<Toggle>(ui, "DialogueToggle").isOn = false;
        ui.AllowDialogue();
        Field<Toggle>(ui, "FullScreenToggle").isOn = false;
        ui.ToggleFullScreen();
        Field<Toggle>(ui, "InvertToggle").isOn = true;
        ui.ToggleInvert();
        // Resolution index 0 is expected to give a 1280-pixel-wide screen on this display.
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
        // Float equality here is exact, so each bus volume must equal its slider value unchanged.
        Assert.Equal(music, RuntimeManager.Buses["bus:/Master/Music"].volume);
        Assert.Equal(soundFX, RuntimeManager.Buses["bus:/Master/SFX"].volume);
        Assert.Equal(voices, RuntimeManager.Buses["bus:/Master/Voices-SFX"].volume);
    }

    [Fact]
    public void SettingsChangedOnTheSettingsScreenAreSavedAndShownAgainAfterARestart()
    {
        StartLevel();
        ChangeSettings();
        Assert.False(Screen.fullScreen);
        Assert.Equal(1280, Screen.width);
        Assert.Equal(1, QualitySettings.GetQualityLevel());
        AssertVolumes(0.3f, 0.6f, 0.4f);

        // The level is built again after the restart, so every value below comes from what was
        // saved, in GameManager and in the rebuilt controls.
        Restart();
        StartLevel();

        GameManager game = GameManager.Instance;
        Assert.False(game.Dialogue);
        Assert.False(game.FullScreen);
        Assert.True(game.Invert);
        Assert.Equal(0, game.Resolution);
        Assert.Equal(1, game.Quality);
        Assert.Equal(1, QualitySettings.GetQualityLevel());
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

        // Out-of-range requests clamp into 0..3: 7 becomes 3 and -2 becomes 0, and the clamped
        // value is what PlayerPrefs stores under "Quality".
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
        // Exhibitor mode is expected to override the saved dialogue-off, windowed and inverted
        // settings and write FullScreen 1 and Invert 0 back to PlayerPrefs.
        BootScene.Managers(GameManager.GameModes.Exhibitor);

        Assert.False(GameManager.Instance.Dialogue);
        Assert.True(GameManager.Instance.FullScreen);
        Assert.False(GameManager.Instance.Invert);
        Assert.True(Screen.fullScreen);
        Assert.Equal(1, PlayerPrefs.GetInt("FullScreen"));
        Assert.Equal(0, PlayerPrefs.GetInt("Invert"));
    }

    /// <summary>Seven resolutions, the first 4:3 (never a drop's choice), the desktop at the last.</summary>
    static void SetDisplay()
    {
        int[,] sizes = { { 1024, 768 }, { 1280, 720 }, { 1366, 768 }, { 1600, 900 }, { 1920, 1080 }, { 2560, 1440 }, { 3840, 2160 } };
        var resolutions = new Resolution[sizes.GetLength(0)];
        for (int i = 0; i < resolutions.Length; i++)
            resolutions[i] = new Resolution { width = sizes[i, 0], height = sizes[i, 1], refreshRate = 60 };
        Screen.resolutions = resolutions;
        // The current resolution is the last entry, so the level starts at resolution index 6.
        Screen.currentResolution = resolutions[6];
    }

    static Animator QualityNotice { get { return Field<Animator>(InputHelper.Instance, "qualityNoticeAnimator"); } }

    static string QualityNoticeText
    {
        get { return Field<StringReplace>(InputHelper.Instance, "qualityNoticeText").GetComponent<TextMeshProUGUI>().text; }
    }

    [Fact]
    public void AtFiveFramesASecondQualityAndResolutionDropAndTheNoticeShowsLow()
    {
        SetDisplay();
        StartLevel(1f / 5f);
        Assert.Equal(3, GameManager.Instance.Quality);
        Assert.Equal(6, GameManager.Instance.Resolution);
        Assert.False(QualityNotice.GetBool("Show"));

        // Twenty frames at 5 fps is 4 s; quality is expected to fall from 3 to 0 and resolution
        // from index 6 to 4, 1920 wide, with the notice showing "Low".
        for (int i = 0; i < 20; i++)
            Application.Step(1f / 5f);

        Assert.Equal(0, GameManager.Instance.Quality);
        Assert.Equal(0, QualitySettings.GetQualityLevel());
        Assert.Equal(4, GameManager.Instance.Resolution);
        Assert.Equal(1920, Screen.width);
        Assert.True(QualityNotice.GetBool("Show"));
        Assert.Equal("Low", QualityNoticeText);
    }

    [Fact]
    public void AtFifteenFramesASecondQualityDropsToMedium()
    {
        SetDisplay();
        StartLevel(1f / 15f);
        // Sixty frames at 15 fps is also 4 s, but at this rate quality is expected to drop to 1
        // and resolution to index 5, 2560 wide.
        for (int i = 0; i < 60; i++)
            Application.Step(1f / 15f);

        Assert.Equal(1, GameManager.Instance.Quality);
        Assert.Equal(5, GameManager.Instance.Resolution);
        Assert.Equal(2560, Screen.width);
        Assert.Equal("Medium", QualityNoticeText);
    }

    [Fact]
    public void NoQualityDropOnceAQualityWasChosenByHand()
    {
        SetDisplay();
        StartLevel(1f / 5f);
        OpenSettings();
        // Choosing quality 2 by hand before returning to play is expected to keep quality and
        // resolution through 40 frames at 5 fps, 8 s, with the notice hidden.
        ui.SetQuality(2);
        ui.ChangeUIState((int)CameraUI.UIStates.inGame);

        for (int i = 0; i < 40; i++)
            Application.Step(1f / 5f);

        Assert.Equal(2, GameManager.Instance.Quality);
        Assert.Equal(6, GameManager.Instance.Resolution);
        Assert.False(QualityNotice.GetBool("Show"));
    }

    /// <summary>Asserts that InputSwap shows the object of the method alone.</summary>
    static void AssertShown(GameObject[] swapped, GameManager.InputMethods method)
    {
        // The swapped array must follow InputMethods order: the entry whose index equals the
        // method's value is active and each other entry inactive.
        for (int i = 0; i < swapped.Length; i++)
            Assert.Equal(i == (int)method, swapped[i].activeSelf);
    }

    /// <summary>Moves the mouse 20 pixels on each of three frames.</summary>
    static void MoveMouse()
    {
        for (int i = 0; i < 3; i++)
        {
            // 20 pixels on each of three frames, 60 in all.
            Input.mousePosition += new Vector3(20f, 0f, 0f);
            Application.Step(1f / 60f);
        }
    }

    static void Press(string action, ControllerType device)
    {
        Rewired.Player input = ReInput.players.GetPlayer(0);
        // The button is down for exactly one stepped frame; the release is not stepped here, so
        // the next Application.Step sees it.
        input.SetButton(action, true, device);
        Application.Step(1f / 60f);
        input.SetButton(action, false, device);
    }

    [Fact]
    public void GamepadThenMouseKeyboardAndTouchAreDetectedAndInputSwapFollows()
    {
        StartLevel();
        GameObject[] swapped = TestLevel.InputSwap();
        Application.Step(1f / 60f);
        Assert.Equal(GameManager.InputMethods.Gamepad, GameManager.Instance.InputMethod);
        Assert.False(InputHelper.Instance.UsingCursor);
        AssertShown(swapped, GameManager.InputMethods.Gamepad);

        MoveMouse();
        Assert.Equal(GameManager.InputMethods.Mouse, GameManager.Instance.InputMethod);
        // InputMethodDelta and UsingCursorDelta keep the previous state: after the mouse move they
        // still show the gamepad, and after the keyboard press UsingCursorDelta shows the mouse's
        // cursor use.
        Assert.Equal(GameManager.InputMethods.Gamepad, GameManager.Instance.InputMethodDelta);
        Assert.True(InputHelper.Instance.UsingCursor);
        Assert.False(InputHelper.Instance.UsingCursorDelta);
        AssertShown(swapped, GameManager.InputMethods.Mouse);

        Press("UICancel", ControllerType.Keyboard);
        Assert.Equal(GameManager.InputMethods.Keyboard, GameManager.Instance.InputMethod);
        Assert.False(InputHelper.Instance.UsingCursor);
        Assert.True(InputHelper.Instance.UsingCursorDelta);
        AssertShown(swapped, GameManager.InputMethods.Keyboard);

        // A touch that begins on one frame and is cleared after it is expected to switch to Touch,
        // which uses the cursor as the mouse does.
        Input.touches = new[] { new Touch { phase = TouchPhase.Began } };
        Application.Step(1f / 60f);
        Input.touches = new Touch[0];
        Assert.Equal(GameManager.InputMethods.Touch, GameManager.Instance.InputMethod);
        Assert.True(InputHelper.Instance.UsingCursor);
        AssertShown(swapped, GameManager.InputMethods.Touch);

        Press("UICancel", ControllerType.Joystick);
        Assert.Equal(GameManager.InputMethods.Gamepad, GameManager.Instance.InputMethod);
        AssertShown(swapped, GameManager.InputMethods.Gamepad);
    }

    [Fact]
    public void InputSwapWaitsWhileThePauseMenuIsOpen()
    {
        StartLevel();
        GameObject[] swapped = TestLevel.InputSwap();
        ui.PausePressed();
        Application.Step(1f / 60f);

        // While paused, the mouse move changes InputMethod at once, but the swapped objects keep
        // showing the gamepad until the second PausePressed resumes play.
        MoveMouse();
        Assert.Equal(GameManager.InputMethods.Mouse, GameManager.Instance.InputMethod);
        AssertShown(swapped, GameManager.InputMethods.Gamepad);

        ui.PausePressed();
        Application.Step(1f / 60f);
        AssertShown(swapped, GameManager.InputMethods.Mouse);
    }
}
