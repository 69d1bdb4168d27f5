/*
 * Levels are driven to their end by firing the level-end panel's LoadNextLevel event, and the
 * asserts check which scene follows, what progress is saved, which music plays and how exhibitor
 * mode resets itself. Level loads a level scene and runs one second of frames before the test
 * acts. Song inspects the FMOD instances the run has created. Tests that check saved progress call
 * Restart and then BootScene.Managers, so a fresh engine reads the file written to the same data
 * folder.
 */
using System.Linq;
using Rewired;
using UnityEngine;
using Xunit;

/// <summary>
/// Level flow and exhibitor mode: the level-end popup's clip events (CameraLevelPanel) lead through
/// GameManager to the next scene. Every level scene holds the test level's part: three tiles in a row.
/// </summary>
public class FlowTests : GameTest
{
    /// <summary>The boot managers, then the level the main menu enters; DemoEnd's scene holds its script.</summary>
    static void Level(int world, int level, GameManager.GameModes mode = GameManager.GameModes.Normal)
    {
        // The built-level callback changes nothing, while the per-scene callback gives a DemoEnd
        // scene its DemoEnd component when the flow reaches that scene.
        TestLevel.LoadLevelScene(world, level, built => { }, mode, scene =>
        {
            if (scene == "DemoEnd")
                new GameObject("DemoEnd").AddComponent<DemoEnd>();
        });
        Run(1f);
    }

    static bool Song(string path, bool stopped)
    {
        // Any started instance with the path counts, so passing stopped = true finds a song that
        // has ended and passing false finds one still playing.
        return FMODUnity.RuntimeManager.CreatedInstances.Any(e => e.path == path && e.isStarted && e.isStopped == stopped);
    }

    [Fact]
    public void ALevelCompleteLoadsTheNextLevelWithProgressSaved()
    {
        Level(1, 1);
        TestLevel.PanelEvent("LoadNextLevel");
        Run(1f);

        // From world 1, level 1 the next scene is Level1_2, with loadedLevel set to 2 and the
        // checkpoint counter back at 0.
        Assert.Equal("Level1_2", ActiveScene);
        Assert.Equal(2, GameManager.Instance.loadedLevel);
        Assert.Equal(0, GameManager.Instance.CurrentCheckpoint);
        // The new scene's ResetManager started it: its characters seated, its song playing.
        Assert.Equal(PlayerManager.Instance.player[2], PlayerManager.Instance.ActivePlayer);
        Assert.True(PlayerManager.Instance.ActivePlayer.currentWaypoint);
        // The old level's song is stopped and the new one is playing, since both checks must hold
        // at once.
        Assert.True(Song("event:/Music/World1_1", true) && Song("event:/Music/World1_2", false));

        Restart();
        BootScene.Managers();
        // After the restart the progress comes from disk: level index 0 of world index 0 is
        // complete, and the last opened level is 2.
        Assert.True(LevelManager.Instance.WorldList[0].LevelList[0].complete);
        Assert.Equal(2, LevelManager.Instance.LastLevelOpened);
    }

    [Fact]
    public void TheLastLevelOfWorldOneLoadsTheOutro()
    {
        Level(1, 4);
        TestLevel.PanelEvent("LoadNextLevel");
        Run(0.5f);

        Assert.Equal("Outro", ActiveScene);
        // Level 4 of world 1 sits at index 3, and finishing it still records completion and
        // LastLevelOpened 4 before the outro scene.
        Assert.True(LevelManager.Instance.WorldList[0].LevelList[3].complete);
        Assert.Equal(4, LevelManager.Instance.LastLevelOpened);
        Assert.True(Song("event:/Music/World1_4", true));
    }

    [Fact]
    public void TheLastLevelOfWorldThreeUnlocksAchievement13AfterASecondAndLoadsSceneOne()
    {
        Level(3, 4);
        TestLevel.PanelEvent("LoadNextLevel");
        Run(0.5f);
        // The achievement is read 0.5 s and again 1.5 s after the event, so the unlock must land
        // between those two readings.
        bool early = OnSteam("achievement_13");
        Run(1f);
        bool unlocked = OnSteam("achievement_13");

        Assert.Equal("LevelManager", ActiveScene);
        Assert.False(early);
        Assert.True(unlocked);
    }

    [Fact]
    public void TheExpoCapLoadsDemoEndWhichResetsSettingsAndProgressAndReturnsToSceneOne()
    {
        Level(1, 2, GameManager.GameModes.Exhibitor);
        // The last visitor's settings
        GameManager.Instance.CursorSpeed = 0.5f;
        AudioManager.Instance.MusicVolume = 0.2f;
        TestLevel.PanelEvent("LoadNextLevel");
        Run(1f);

        // In exhibitor mode, finishing level 2 goes to DemoEnd instead of Level1_3, and
        // loadedLevel reads 1 there.
        Assert.Equal("DemoEnd", ActiveScene);
        Assert.Equal(1, GameManager.Instance.loadedLevel);
        Assert.True(LevelManager.Instance.WorldList[0].LevelList[1].complete);

        // After 17 more seconds DemoEnd has faded out and returned to the LevelManager scene. The
        // cursor and music settings are written back as 1, dialogue and the colour choice as 0,
        // and the completion is cleared.
        Run(17f);
        Assert.True(InputHelper.Instance.FadeAnimator.GetBool("FadeOut"));
        Assert.Equal("LevelManager", ActiveScene);
        Assert.Equal(1f, PlayerPrefs.GetFloat("CursorSpeed", 0f));
        Assert.Equal(1f, PlayerPrefs.GetFloat("Music", 0f));
        Assert.Equal(0, PlayerPrefs.GetInt("Dialogue"));
        Assert.Equal(0, PlayerPrefs.GetInt("Player1_Colors", -1));
        Assert.False(LevelManager.Instance.WorldList[0].LevelList[1].complete);

        Restart();
        BootScene.Managers();
        Assert.Equal(1, LevelManager.Instance.LastLevelOpened);
        Assert.DoesNotContain(LevelManager.Instance.WorldList[0].LevelList, l => l.complete);
    }

    [Fact]
    public void AnIdleExpoLevelShowsTheTimeoutPopupAndInputWakesItUp()
    {
        Level(1, 1, GameManager.GameModes.Exhibitor);
        // After 21.5 s the popup has not yet appeared, and by 22.5 s it has, so the idle limit
        // lies between those two times.
        Run(21.5f);
        Assert.Equal(CameraUI.UIStates.inGame, CameraUI.Instance.UIState);

        Run(1f);
        Assert.Equal(CameraUI.UIStates.expoTimeOut, CameraUI.Instance.UIState);
        Assert.True(CameraUI.Instance.demoPopUp.GetBool("PopUp"));
        Assert.True(GameManager.Instance.Pause);

        ReInput.players.GetPlayer(0).SetButton("UISubmit", true, ControllerType.Joystick);
        // A single frame with UISubmit held is enough to close the popup and unpause.
        Application.Step(1f / 60f);
        Assert.Equal(CameraUI.UIStates.inGame, CameraUI.Instance.UIState);
        Assert.False(CameraUI.Instance.demoPopUp.GetBool("PopUp"));
        Assert.False(GameManager.Instance.Pause);
    }
}
