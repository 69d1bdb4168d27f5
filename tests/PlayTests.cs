using System.Collections.Generic;
using System.Linq;
using Rewired;
using UnityEngine;
using Xunit;

/// <summary>
/// Play through InputHelper: tiles x 0..4 on rows z 0 and 1, character 1 on (0,1), 2 (active) on
/// (2,1), 3 on (4,1), a tile (5,1) beyond character 3 and an island tile (7,0) out of reach.
/// </summary>
public class PlayTests : GameTest
{
    readonly TestLevel level;
    readonly Rewired.Player input;

    public PlayTests()
    {
        level = TestLevel.Build(TestLevel.Rows(2, (5, 1), (7, 0)), (0, 1), (2, 1), (4, 1));
        input = ReInput.players.GetPlayer(0);
        Run(1f);
    }

    Waypoint Tile(int x, int z) { return level.tiles[(x, z)]; }

    static bool PathFailPlayed { get { return TestLevel.Played("event:/SFX/InGame/Path Fail") > 0; } }

    [Fact]
    public void AClickWalksTheActiveCharacterTileByTileAndAnUnreachableTileFails()
    {
        Player walker = level.players[2];
        Assert.Equal(2, PlayerManager.Instance.activePlayer);

        level.Click(Tile(0, 0));
        List<Waypoint> visited = TestLevel.Walk(walker);

        Assert.Equal(4, visited.Count);
        for (int i = 1; i < visited.Count; i++)
            Assert.Equal(1f, Vector3.Distance(visited[i - 1].transform.position, visited[i].transform.position), 3);
        Assert.Equal(Tile(0, 0), walker.currentWaypoint);
        Assert.True(Vector3.Distance(walker.playerMovement.position, Tile(0, 0).transform.position) < 0.05f);
        Assert.Equal(2, Tile(0, 0).globals.PlayerUsing);
        Assert.Equal(0, Tile(2, 1).globals.PlayerUsing);
        Assert.False(PathFailPlayed);

        level.Click(Tile(7, 0));
        Run(1f);
        Assert.Equal(Tile(0, 0), walker.currentWaypoint);
        Assert.Empty(walker.thePath);
        Assert.True(PathFailPlayed);
    }

    [Fact]
    public void AClickOnAnotherCharactersTileSwitchesToItAndATabSwitchesToTheNext()
    {
        level.Click(Tile(0, 1));
        Run(0.5f);

        Assert.Equal(1, PlayerManager.Instance.activePlayer);
        Assert.True(level.players[1].playerAppearance.selected);
        Assert.False(level.players[2].playerAppearance.selected);
        Assert.True(ColorManager.Instance.playerColors[1].anim.GetBool("Selected"));
        Assert.Equal(Player.PlayerStates.Sitting, level.players[2].playerState);
        Assert.True(level.players[2].anim.GetBool("Sitting"));
        Assert.Equal(Tile(2, 1), level.players[2].currentWaypoint);

        // The tabs wrap around characters 1 to 3
        TestLevel.Press("UITabLeft", ControllerType.Joystick);
        Assert.Equal(3, PlayerManager.Instance.activePlayer);
        Run(0.3f);
        TestLevel.Press("UITabRight", ControllerType.Joystick);
        Assert.Equal(1, PlayerManager.Instance.activePlayer);
    }

    [Fact]
    public void AGamepadPushMovesTheWalkTargetOneTileAndSubmitWalksThere()
    {
        Player walker = level.players[2];
        WalkTarget target = walker.walkTarget;

        // MoveTarget turns a push into the opposite world direction: right is -x, up is -z
        input.SetAxis("UIHorizontal", 1f, ControllerType.Joystick);
        Run(0.2f);
        input.SetAxis("UIHorizontal", 0f, ControllerType.Joystick);
        Application.Step(1f / 60f);

        Assert.Equal(WalkTarget.States.searchForTarget, target.State);
        Assert.Equal(Tile(1, 1).transform.position, target.transform.position);
        Assert.Equal(Tile(2, 1), walker.currentWaypoint);

        TestLevel.Press("UISubmit", ControllerType.Joystick);
        TestLevel.Walk(walker);
        Assert.Equal(Tile(1, 1), walker.currentWaypoint);
    }

    [Fact]
    public void AWallBetweenTilesMakesTheCharacterWalkAround()
    {
        TestLevel.Wall((2, 1), (2, 0));
        Player walker = level.players[2];

        level.Click(Tile(2, 0));
        List<Waypoint> visited = TestLevel.Walk(walker);

        Assert.Equal(Tile(2, 0), walker.currentWaypoint);
        Assert.Equal(4, visited.Count);
    }

    [Fact]
    public void ASwitchIsRefusedWhileTheCharactersTileIsOnAnotherPath()
    {
        // The way to (5,1) leads over character 3, so its tile is reserved by character 2's path
        level.Click(Tile(5, 1));
        Assert.Equal(2, Tile(4, 1).globals.playerPathUsing);

        level.Click(Tile(4, 1));

        Assert.Equal(2, PlayerManager.Instance.activePlayer);
        Assert.True(PathFailPlayed);
        Assert.True(level.players[3].anim.GetBool("Nope"));
    }
}

/// <summary>
/// Tiles x 0..4 on rows z 0 to 2 but for a gap at (3,1), character 1 on (2,1), 2 (active) on (3,0)
/// and 3 on (2,0).
/// </summary>
public class PathCostTests : GameTest
{
    [Fact]
    public void AClickTakesTheWayThatCostsLeastOverAHopAndAWayRound()
    {
        List<(int x, int z)> spots = TestLevel.Rows(3);
        spots.Remove((3, 1));
        TestLevel level = TestLevel.Build(spots, (2, 1), (3, 0), (2, 0));
        Run(1f);

        level.Click(level.tiles[(0, 2)]);

        // Over character 3 it costs five steps and 30 for the hop, more than seven steps round the gap
        var round = new[] { (3, 0), (4, 0), (4, 1), (4, 2), (3, 2), (2, 2), (1, 2), (0, 2) };
        Assert.Equal(round.Select(spot => level.tiles[spot]), TestLevel.Walk(level.players[2]));
    }
}
