/*
 * Opens the in-game pause menu on the level loaded as scene Level1_1 and checks resume,
 * quit-to-menu, restart and quit-game. Pause is read from CameraUI's state, GameManager,
 * Time.timeScale and three FMOD buses. Each exit starts a fade, and the scene changes when the
 * test sends the panel animation event the fade clip would send and then steps one frame.
 */
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The in-game pause menu on the test level, loaded as scene "Level1_1" among the game's scenes.
/// </summary>
public class PauseTests : GameTest
{
    /// <summary>
    /// Counts level builds through LoadLevelScene's callback; the restart test expects 2, one from
    /// the constructor and one from the reload.
    /// </summary>
    int levelsBuilt;
    readonly CameraUI ui;

    public PauseTests()
    {
        TestLevel.LoadLevelScene(1, 1, built => levelsBuilt++);
        ui = CameraUI.Instance;
        Run(1f);
    }

    /// <summary>
    /// Reads the paused flag of the FMOD bus at the given path.
    /// </summary>
    static bool Paused(string bus) { return FMODUnity.RuntimeManager.Buses[bus].paused; }

    [Fact]
    public void StartPausesUICancelResumesAndQuitToMenuLoadsTheMenu()
    {
        Press("Start");
        Assert.Equal(CameraUI.UIStates.pauseMenu, ui.UIState);
        Assert.True(GameManager.Instance.Pause);
        // Pausing is expected to set timeScale to 0 and pause the music, SFX and voices buses
        // together.
        Assert.Equal(0f, Time.timeScale);
        Assert.True(Paused("bus:/Master/Music") && Paused("bus:/Master/SFX") && Paused("bus:/Master/Voices-SFX"));
        Assert.True(ui.Part<Animator>("pauseAnim").GetBool("Show"));
        Run(0.2f);
        Assert.Equal(ui.Part<Selectable>("pauseMenu_Highlight").gameObject, EventSystem.current.currentSelectedGameObject);

        Press("UICancel");
        Assert.Equal(CameraUI.UIStates.inGame, ui.UIState);
        Assert.False(GameManager.Instance.Pause);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(Paused("bus:/Master/Music") || Paused("bus:/Master/SFX") || Paused("bus:/Master/Voices-SFX"));
        Assert.False(ui.Part<Animator>("pauseAnim").GetBool("Show"));

        // The pause button, the quit-to-menu page and its confirm button; the fade clip's event loads the menu
        ui.PausePressed();
        ui.ChangeUIState((int)CameraUI.UIStates.pauseQuitToMenu);
        Assert.True(ui.Part<Animator>("pauseAnim").GetBool("QuitMenu"));
        ui.FadeAndLoadMainMenu();
        Assert.False(GameManager.Instance.Pause);
        Assert.True(InputHelper.Instance.FadeAnimator.GetBool("FadeOutQuick"));
        Assert.True(ui.demoPopUp.GetBool("MainMenu"));
        TestLevel.PanelEvent("LoadMainMenu");
        Application.Step(1f / 60f);
        Assert.Equal("LevelManager", ActiveScene);
        // The level's CameraUI goes with its scene, so the instance reads as null in the menu
        // scene.
        Assert.True(CameraUI.Instance == null);
    }

    [Fact]
    public void RestartFromThePauseMenuLoadsTheLevelsSceneAgain()
    {
        ui.PausePressed();
        ui.ChangeUIState((int)CameraUI.UIStates.pauseRestartCheckpoint);
        ui.FadeAndRestartCheckpoint();
        Assert.Equal(1f, Time.timeScale);
        Assert.True(ui.demoPopUp.GetBool("RestartCheckpoint"));
        TestLevel.PanelEvent("RestartCheckpoint");
        Application.Step(1f / 60f);

        Assert.Equal("Level1_1", ActiveScene);
        Assert.Equal(2, levelsBuilt);
        // Unity's bool conversion of an object is false once it is destroyed, so the old CameraUI
        // is gone after the reload.
        Assert.False(ui);
    }

    [Fact]
    public void QuitGameFromThePauseMenuSavesThenQuitsAfterTheFade()
    {
        bool quit = false;
        Application.quitting += () => quit = true;
        ui.PausePressed();
        ui.ChangeUIState((int)CameraUI.UIStates.pauseQuitGame);
        // Neither save file exists before quitting, so their presence afterwards comes from
        // FadeAndQuitGame itself.
        Assert.False(File.Exists(Path.Combine(dataPath, "SavedProgress.dat")) || File.Exists(Path.Combine(dataPath, "Achievements.dat")));
        ui.FadeAndQuitGame();

        Assert.True(File.Exists(Path.Combine(dataPath, "SavedProgress.dat")));
        Assert.True(File.Exists(Path.Combine(dataPath, "Achievements.dat")));
        Assert.True(InputHelper.Instance.FadeAnimator.GetBool("FadeOutQuick"));
        // The quit event is expected between 1.4 s and 1.6 s after the fade starts.
        Run(1.4f);
        Assert.False(quit);
        Run(0.2f);
        Assert.True(quit);
    }
}
