/*
 * Checks solving rune checkpoints and undoing moves. The constructor builds a new level for every
 * test and lets it settle for a second. The first checkpoint's restore points start at one and
 * grow as moves are made. Back or the undo button removes the latest one, and Undos counts the
 * undo sounds played, which tells how many undos took effect.
 */
using System.Collections.Generic;
using Rewired;
using UnityEngine;
using Xunit;

/// <summary>
/// Checkpoint runes and undo on tiles x 0..4, z 0..2: characters 1, 2 (active) and 3 on (0,0), (2,0)
/// and (4,0); the next checkpoint's rune buttons on (0,1), (2,1), (4,1) and the one after it on row 2.
/// </summary>
public class CheckpointTests : GameTest
{
    readonly TestLevel level;

    public CheckpointTests()
    {
        level = TestLevel.Build(TestLevel.Rows(3), new[] { (0, 0), (2, 0), (4, 0) }, l => new Checkpoint[]
        {
            l.RuneCheckpoint("Runes 1", (0, 1), (2, 1), (4, 1)), l.RuneCheckpoint("Runes 2", (0, 2), (2, 2), (4, 2))
        });
        Run(1f);
    }

    static Checkpoint[] Checkpoints { get { return CheckpointManager.Instance.checkpoints; } }

    static int Undos { get { return TestLevel.Played("event:/SFX/UI/Undo"); } }

    [Fact]
    public void ThreeCharactersOnTheRuneButtonsSolveTheCheckpointOpenTheNextAndSaveTheStats()
    {
        level.Move(1, (0, 1));
        level.Move(3, (4, 1));
        // This move to (3,0) is undone by Back at once, yet it still counts toward the saved
        // stats: four moves and one undo.
        level.Move(2, (3, 0));
        TestLevel.Press("Back", ControllerType.Keyboard);
        level.Move(2, (2, 1));
        // Six seconds covers the runes sliding to their targets and the camera moving to position
        // 2.
        Run(6f);

        var solved = (CheckpointRunes)Checkpoints[1];
        Assert.Equal(2, GameManager.Instance.CurrentCheckpoint);
        Assert.All(solved.runes, rune => Assert.Equal(rune.runeTarget.position, rune.transform.position));
        Assert.Equal(Checkpoint.CheckpointStates.complete, solved.checkpointState);
        Assert.Equal(Checkpoint.CheckpointStates.active, Checkpoints[2].checkpointState);
        Assert.All(Checkpoints[2].waypoints, tile => Assert.Equal(GroundButton.ButtonStates.highlighted, tile.globals.myButton.currentState));
        Assert.False(CameraMaster.Instance.CamInTransition);
        Assert.Equal(CameraPositionsManager.Instance.cameraPositions[2].transform.position, CameraMaster.Instance.camCenter.position);
        Assert.True(PlayerManager.Instance.checkpoint_canMovePlayers);

        Restart();
        BootScene.Managers();
        LevelManager.Level saved = LevelManager.Instance.WorldList[0].LevelList[0];
        Assert.Equal(2, saved.CheckpointReached);
        // Moves to (0,1), (4,1), (3,0) and (2,1) make 4, the undone one included.
        Assert.Equal(4, saved.bestMoveCount[0]);
        Assert.InRange(saved.bestTime[0], 1f, 10f);
        Assert.Equal(1, saved.undoCount[0]);
    }

    [Fact]
    public void TwoCharactersOnTheirRuneButtonsAreNotEnough()
    {
        level.Move(1, (0, 1));
        level.Move(3, (4, 1));
        Run(1f);

        Assert.Equal(1, GameManager.Instance.CurrentCheckpoint);
        Assert.Equal(Checkpoint.CheckpointStates.active, Checkpoints[1].checkpointState);
        // A button with a character on it is active; one left empty stays highlighted.
        Assert.Equal(GroundButton.ButtonStates.active, Checkpoints[1].waypoints[0].globals.myButton.currentState);
        Assert.False(((CheckpointRunes)Checkpoints[1]).runes[0].moving);
        // One starting point plus one per move gives 1 + 2 = 3.
        Assert.Equal(3, Checkpoints[0].restorePoints.Count);
        Assert.True(CameraUI.Instance.undoButton.interactable);
    }

    [Fact]
    public void TwoMovesAreUndoneOneByOneByBackAndByTheUndoButton()
    {
        Player walker = level.players[2];
        Waypoint start = walker.currentWaypoint, button = level.tiles[(2, 1)];
        level.Move(2, (2, 1));
        level.Move(2, (3, 1));
        // Passing over (2,1) and stopping on (3,1) leaves the button empty and highlighted again.
        Assert.Equal(GroundButton.ButtonStates.highlighted, button.globals.myButton.currentState);

        TestLevel.Press("Back", ControllerType.Keyboard);
        Assert.Equal(button, walker.currentWaypoint);
        Assert.Equal(2, button.globals.PlayerUsing);
        Assert.Equal(0, level.tiles[(3, 1)].globals.PlayerUsing);
        Assert.Equal(GroundButton.ButtonStates.active, button.globals.myButton.currentState);
        // Two moves gave 3 points, and one undo leaves 2. The undo button stays usable while more
        // than the starting point remains.
        Assert.Equal(2, Checkpoints[0].restorePoints.Count);
        Assert.True(CameraUI.Instance.undoButton.interactable);

        CameraUI.Instance.undoButton.onClick.Invoke();
        Run(1f);
        Assert.Equal(start, walker.currentWaypoint);
        Assert.Equal(start.transform.position, walker.playerMovement.position);
        Assert.Equal(2, start.globals.PlayerUsing);
        Assert.Equal(0, button.globals.PlayerUsing);
        Assert.Equal(Player.PlayerStates.Idle, walker.playerState);
        Assert.Equal(GroundButton.ButtonStates.highlighted, button.globals.myButton.currentState);
        // Only the starting point is left, so the undo button is disabled. Two undo sounds played,
        // one per undo.
        Assert.Single(Checkpoints[0].restorePoints);
        Assert.False(CameraUI.Instance.undoButton.interactable);
        Assert.Equal(2, Undos);
    }

    [Fact]
    public void MovesOfTwoCharactersOntoEachOthersTilesInOneRestorePointAreUndoneRight()
    {
        // A button for any character on (2,0), lit as its checkpoint does
        GroundButton button = TestLevel.Button<GroundButton>(level.tiles[(2, 0)], b => { b.player = 0; b.myCheckpoint = Checkpoints[1]; });
        button.SwitchButtonState(GroundButton.ButtonStates.highlighted);
        // Character 2 walks off to (0,2); while it walks, character 3 takes its tile (2,0)
        level.Click(level.tiles[(0, 2)]);
        Run(0.35f);
        // Character 3 takes (2,0) 0.35 s after character 2 sets off, before character 2 arrives.
        level.Move(3, (2, 0));
        TestLevel.Walk(level.players[2]);
        // The count is 1 + 1 = 2, so both moves share one restore point and a single Back must
        // undo both.
        Assert.Equal(2, Checkpoints[0].restorePoints.Count);

        TestLevel.Press("Back", ControllerType.Keyboard);
        Run(1f);

        // Both characters return to their own tiles, and the tile character 2 went to is freed.
        // The shared button is occupied again, so it is active.
        Assert.Equal(level.tiles[(2, 0)], level.players[2].currentWaypoint);
        Assert.Equal(level.tiles[(4, 0)], level.players[3].currentWaypoint);
        Assert.Equal(2, level.tiles[(2, 0)].globals.PlayerUsing);
        Assert.Equal(3, level.tiles[(4, 0)].globals.PlayerUsing);
        Assert.Equal(0, level.tiles[(0, 2)].globals.PlayerUsing);
        Assert.Equal(GroundButton.ButtonStates.active, button.currentState);
    }

    [Fact]
    public void AnUndoWhileACharacterMovesOnlyTrimsItsPath()
    {
        Player walker = level.players[2];
        level.Click(level.tiles[(2, 2)]);
        Run(0.1f);
        // Back comes only 0.1 s into the walk. The character stops on (2,1), the next tile of its
        // path, and no restore point is removed, though the undo sound still plays.
        TestLevel.Press("Back", ControllerType.Keyboard);
        TestLevel.Walk(walker);

        Assert.Equal(level.tiles[(2, 1)], walker.currentWaypoint);
        Assert.Equal(1, Undos);
        Assert.Equal(2, Checkpoints[0].restorePoints.Count);
    }

    [Fact]
    public void TwelveQuickUndosUnlockTheUndoSpamAchievement()
    {
        // Twelve moves alternate between (1,0) and (2,0), starting with (1,0) because i = 0 is
        // even, which leaves twelve moves to undo.
        for (int i = 0; i < 12; i++)
            level.Move(2, i % 2 == 0 ? (1, 0) : (2, 0));

        // The achievement must stay locked before each press and be granted only after the
        // twelfth, once a frame has run.
        for (int i = 0; i < 12; i++)
        {
            Assert.False(AchievementManager.Instance.AchievementUnlocked(5));
            TestLevel.Press("Back", ControllerType.Keyboard);
        }
        Run(0.1f);
        Assert.True(AchievementManager.Instance.AchievementUnlocked(5));

        Restart();
        BootScene.Managers();
        Assert.True(AchievementManager.Instance.AchievementUnlocked(5));
    }
}
