/*
 * Checks music and sound through FMODUnity's RuntimeManager: the level song and its parameters,
 * bus pausing from the pause menu, footstep surface parameters, song continuity across restarts
 * and the UI click cooldown. Started filters the created event instances by path, keeping only
 * those that were started, so the tests can count plays.
 */
using System.Collections.Generic;
using System.Linq;
using FMOD.Studio;
using FMODUnity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Music and sound, read back from the FMOD stand-in; a level scene holds a level of two checkpoints.
/// </summary>
public class AudioTests : GameTest
{
    TestLevel level;

    static List<EventInstance> Started(string path)
    {
        return RuntimeManager.CreatedInstances.Where(e => e.path == path && e.isStarted).ToList();
    }

    [Fact]
    public void ALevelPlaysItsSongAPausePausesTheBusesAndAFootstepPlaysItsSurface()
    {
        TestLevel.LoadLevelScene(1, 1, built => level = built);
        Run(0.5f);
        EventInstance song = Assert.Single(Started("event:/Music/World1_1"));
        // Both checkpoints are among the last ones; none is a hard one
        Assert.Equal(1f, song.parameters["Layer"]);
        Assert.Equal(0f, song.parameters["Solve"]);

        CameraUI.Instance.ChangeUIState((int)CameraUI.UIStates.pauseMenu);
        // Pausing pauses Music, SFX and Voices-SFX but leaves UI-SFX running, so menu sounds still
        // play.
        Assert.Equal(new[] { true, true, true, false }, new[] { "Music", "SFX", "Voices-SFX", "UI-SFX" }.Select(b => RuntimeManager.Buses["bus:/Master/" + b].paused));
        CameraUI.Instance.ChangeUIState((int)CameraUI.UIStates.inGame);
        Assert.False(RuntimeManager.Buses["bus:/Master/Music"].paused);

        level.tiles[(0, 0)].globals.SurfaceType = WaypointGlobals.SurfaceTypes.Stone;
        Player walker = level.players[1];
        Footsteps feet = walker.anim.gameObject.AddComponent<Footsteps>();
        feet.myPlayer = walker;
        feet.m_EventPath = "event:/SFX/InGame/Footsteps";
        // This is sent by name, the way an animation event would send it. Tile (0,0) was set to
        // Stone just before, and the expected parameters are Stone 1 and Wood 0.
        walker.anim.gameObject.SendMessage("PlayFootstepSound");
        EventInstance step = Assert.Single(Started("event:/SFX/InGame/Footsteps"));
        Assert.Equal(1f, step.parameters["Stone"]);
        Assert.Equal(0f, step.parameters["Wood"]);
    }

    [Fact]
    public void ARestartOfTheLevelKeepsItsSongAndTheNextLevelChangesIt()
    {
        TestLevel.LoadLevelScene(1, 1, built => level = built);
        Run(0.5f);
        // A checkpoint restart keeps the very same song instance playing. Only moving to the next
        // level stops and releases it and starts the World1_2 song.
        TestLevel.PanelEvent("RestartCheckpoint");
        Run(0.5f);
        EventInstance song = Assert.Single(Started("event:/Music/World1_1"));
        Assert.False(song.isStopped);

        TestLevel.PanelEvent("LoadNextLevel");
        Run(0.5f);
        Assert.Equal("Level1_2", ActiveScene);
        Assert.True(song.isStopped && song.isReleased);
        Assert.Single(Started("event:/Music/World1_2"));
    }

    [Fact]
    public void UISoundsWithinTheirCooldownAreDropped()
    {
        BootScene.Managers();
        Button button = new GameObject("Button").AddComponent<Button>();
        button.gameObject.AddComponent<PlayHighlightSound>();
        Run(0.2f);

        // Clicks come at 0 s, 0.1 s and 0.2 s: the second is dropped and the third plays. So a
        // dropped click does not restart the cooldown, and the cooldown is more than 0.1 s and at
        // most 0.2 s.
        button.onClick.Invoke();
        Run(0.1f);
        button.onClick.Invoke();
        Assert.Single(Started("event:/SFX/UI/UIClick"));

        Run(0.1f);
        button.onClick.Invoke();
        Assert.Equal(2, Started("event:/SFX/UI/UIClick").Count);
    }
}
