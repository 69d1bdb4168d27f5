using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The exit door on tiles x 0..4 of row 0 (characters 1, 2 and 3 on (0,0), (2,0) and (4,0)) and its
/// door tiles (0,1), (2,1), (4,1). Its pieces lie on row 3: the source stone at x 4, a piece at x 3
/// that one tap turns into place and one at x 5 that takes two. The source's first channel meets
/// both neighbours; its second needs the east piece in place and its third the west one.
/// </summary>
public class DoorTests : GameTest
{
    readonly TestLevel level;
    readonly Door door;
    readonly DoorPiece west, source, east;

    public DoorTests()
    {
        level = TestLevel.Build(TestLevel.Rows(1, (0, 1), (2, 1), (4, 1)), new[] { (0, 0), (2, 0), (4, 0) }, l => new Checkpoint[] { l.DoorCheckpoint((0, 1), (2, 1), (4, 1)) });
        door = CheckpointManager.Instance.checkpoints[1].GetComponent<Door>();
        float half = 0.5f;
        west = TestLevel.NewDoorPiece(door, level.tiles[(0, 1)], new Vector3(3f, 0f, 3f), false,
            new[] { new Vector3(0f, 0f, -half), new Vector3(0.3f, 0f, -half) });
        source = TestLevel.NewDoorPiece(door, level.tiles[(2, 1)], new Vector3(4f, 0f, 3f), true,
            new[] { new Vector3(half, 0f, 0f), new Vector3(-half, 0f, 0f) }, new[] { new Vector3(half, 0f, -0.3f) }, new[] { new Vector3(-half, 0f, 0.3f) });
        east = TestLevel.NewDoorPiece(door, level.tiles[(4, 1)], new Vector3(5f, 0f, 3f), false,
            new[] { new Vector3(half, 0f, 0f), new Vector3(half, 0f, 0.3f) });
        Run(1f);
    }

    static DoorPiece.Channel Channel(DoorPiece piece, int i) { return piece.tPiece.channels[i]; }

    /// <summary>The three characters walk onto the door tiles, then the east piece is turned into place.</summary>
    void OpenTheDoorAndTurnTheEastPiece()
    {
        level.Move(1, (0, 1));
        level.Move(3, (4, 1));
        level.Move(2, (2, 1));
        Assert.Equal(Door.DoorStates.Active, door.doorState);
        Assert.Equal(2, GameManager.Instance.CurrentCheckpoint);
        Run(8f);
        Assert.False(CameraMaster.Instance.CamInTransition);
        Assert.Equal(PlayerManager.InputModes.door, PlayerManager.Instance.inputMode);

        level.Click(east);
        Run(0.6f);
        level.Click(east);
        Run(0.6f);
        Assert.True(Channel(east, 0).fullPower);
    }

    [Fact]
    public void TheCharactersOpenTheDoorAndTapsTurnItsPiecesUntilPoweredWhichUnlocksIt()
    {
        OpenTheDoorAndTurnTheEastPiece();
        Assert.True(Channel(source, 1).fullPower);
        Assert.False(source.FullPower);
        Assert.Equal(Door.DoorStates.Active, door.doorState);

        level.Click(west);
        Run(0.8f);
        Assert.True(Channel(west, 0).fullPower);
        Assert.True(source.FullPower);
        Assert.Equal(Door.DoorStates.Solved, door.doorState);
        Assert.True(door.GetComponent<Animator>().GetBool("Unlock"));
        Run(2.5f);
        Assert.True(CameraUI.Instance.demoPopUp.GetBool("NextLevel"));
        Assert.True(InputHelper.Instance.FadeAnimator.GetBool("FadeOutSlow"));

        Restart();
        BootScene.Managers();
        LevelManager.Level saved = LevelManager.Instance.WorldList[0].LevelList[0];
        Assert.Equal(new[] { 3, 3 }, new[] { saved.bestMoveCount[0], saved.bestMoveCount[1] });
        Assert.InRange(saved.bestTime[0], 1f, 10f);
        Assert.InRange(saved.bestTime[1], 1f, 20f);
    }

    [Fact]
    public void APieceThatIsTurningCarriesNoPower()
    {
        OpenTheDoorAndTurnTheEastPiece();

        level.Click(east);

        Assert.False(Channel(east, 0).powered);
        Assert.False(Channel(source, 1).powered);
    }

    [Fact]
    public void ASourceWhoseFilledChannelHasNoConnectorsLightsItInItsStonesColour()
    {
        DoorPiece stone = TestLevel.NewDoorPiece(door, level.tiles[(2, 1)], new Vector3(1f, 0f, 3f), true);
        stone.stoneColor = 3;

        OpenTheDoorAndTurnTheEastPiece();

        Assert.Equal(1f, Channel(stone, 0).currentPower);
        Assert.Equal(3, Channel(stone, 0).targetStoneColor);
    }

    [Fact]
    public void AChannelStaysConnectedWhileOneOfItsTwoConnectorsOnAnotherStillTouchesIt()
    {
        // A second stone at (2,4) reaches down to (2,3) with two connectors of its filled channel, at
        // x 2 and 2.18; the piece at (2,3) has one connector at x 2.06 touching both, which half a
        // turn takes to x 1.94, away from the second only
        TestLevel.NewDoorPiece(door, level.tiles[(2, 1)], new Vector3(2f, 0f, 4f), true,
            new[] { new Vector3(0f, 0f, -1f), new Vector3(0.18f, 0f, -1f) });
        DoorPiece piece = TestLevel.NewDoorPiece(door, level.tiles[(2, 1)], new Vector3(2f, 0f, 3f), false,
            new[] { new Vector3(0.06f, 0f, 0f) });
        OpenTheDoorAndTurnTheEastPiece();
        Assert.True(Channel(piece, 0).fullPower);

        level.Click(piece);
        Run(0.6f);
        level.Click(piece);
        Run(0.6f);

        Assert.True(Channel(piece, 0).fullPower);
    }
}
