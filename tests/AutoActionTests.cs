/*
 * Checks that an AutoActions script fires its actions in sequence, each after its own wait:
 * switching the active character, walking to a tile, advancing the camera and turning a door
 * piece. The assertions sit just before and just after each wait ends, so each step is seen taking
 * effect at its time.
 */
using UnityEngine;
using Xunit;

/// <summary>Scripted playback: a level's AutoActions plays its steps in order, one per wait.</summary>
public class AutoActionTests : GameTest
{
    [Fact]
    public void AScriptSwitchesWalksAdvancesTheCameraAndTurnsADoorPieceOneStepPerWait()
    {
        // Characters on row 0, the door's tiles on row 1; character 1 is scripted onto (0,1) and turns its piece
        TestLevel level = TestLevel.Build(new[] { (0, 0), (1, 0), (2, 0), (0, 1), (1, 1), (2, 1) }, new[] { (0, 0), (1, 0), (2, 0) },
            l => new Checkpoint[] { l.DoorCheckpoint((0, 1), (1, 1), (2, 1)) });
        Door door = CheckpointManager.Instance.checkpoints[1].GetComponent<Door>();
        DoorPiece piece = TestLevel.NewDoorPiece(door, level.tiles[(0, 1)], new Vector3(1f, 0f, 3f), false);
        AutoActions script = TestLevel.Part<AutoActions>(a =>
        {
            BootScene.SetField(a, "changeWalkSpeed", 2f);
            BootScene.SetField(a, "overrideGameManagerSettings", true);
            BootScene.SetField(a, "useWalkTargets", false);
            a.Actions = new[]
            {
                new AutoAction { waitBeforeAction = 0.5f, autoAction = AutoAction.AvailableActions.SwitchCharacter, targetCharacter = 1 },
                new AutoAction { waitBeforeAction = 0.5f, autoAction = AutoAction.AvailableActions.SetWaypoint, targetWaypoint = level.tiles[(0, 1)] },
                new AutoAction { waitBeforeAction = 1f, autoAction = AutoAction.AvailableActions.NextCameraPosition },
                new AutoAction { waitBeforeAction = 0.5f, autoAction = AutoAction.AvailableActions.ClickDoorPiece, doorPiece = piece },
            };
        });
        // Before any time passes, GameManager already has walk targets off and the first action is
        // armed.
        Assert.False(GameManager.Instance.useWalkTargets);
        Assert.True(script.Actions[0].active);

        // At 0.45 s the 0.5 s wait has not run out and character 2 is still active. At 0.55 s
        // character 1 is active at the script's speed of 7 and has not moved yet.
        Run(0.45f);
        Assert.Equal(2, PlayerManager.Instance.activePlayer);
        Run(0.1f);
        Assert.Equal(1, PlayerManager.Instance.activePlayer);
        Assert.Equal(7f, PlayerManager.Instance.playerSpeed);
        Assert.Same(level.tiles[(0, 0)], level.players[1].currentWaypoint);

        // By 1.95 s character 1 has walked to (0,1) while the camera stays at position 1. The next
        // half second moves the camera to 2, and the piece is not yet turned.
        Run(1.4f);
        Assert.Same(level.tiles[(0, 1)], level.players[1].currentWaypoint);
        Assert.Equal(1, CameraMaster.Instance.currentPosition);

        Run(0.5f);
        Assert.Equal(2, CameraMaster.Instance.currentPosition);
        Assert.True(CameraMaster.Instance.CamInTransition);
        Assert.Equal(0f, piece.transform.GetChild(0).localEulerAngles.y);
        // The turn takes time: 0.55 s later the piece's child has rotated to 270 degrees about y,
        // and the last action is no longer active.
        Run(0.55f);
        Assert.Equal(270f, piece.transform.GetChild(0).localEulerAngles.y, 3);
        Assert.False(script.Actions[3].active);
    }
}
