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
        var spots = new List<(int x, int z)> { (5, 1), (7, 0) };
        for (int x = 0; x <= 4; x++)
            spots.AddRange(new[] { (x, 0), (x, 1) });
        level = TestLevel.Build(spots, (0, 1), (2, 1), (4, 1));
        input = ReInput.players.GetPlayer(0);
        Run(1f);
    }

    Waypoint Tile(int x, int z) { return level.tiles[(x, z)]; }

    void Click(Waypoint tile)
    {
        InputHelper.Instance.mouse.screenPosition = level.ScreenPoint(tile.transform.position);
        Press("MouseLeftButton", ControllerType.Mouse);
    }

    void Press(string action, ControllerType device)
    {
        input.SetButton(action, true, device);
        Application.Step(1f / 60f);
        input.SetButton(action, false, device);
        Application.Step(1f / 60f);
    }

    /// <summary>Runs until the character rests, recording each tile it stands on.</summary>
    List<Waypoint> Walk(Player player)
    {
        var visited = new List<Waypoint> { player.currentWaypoint };
        for (int frame = 0; frame < 600 && (frame < 5 || player.thePath.Count > 0 || !player.moveComplete); frame++)
        {
            Application.Step(1f / 60f);
            if (player.currentWaypoint != visited[visited.Count - 1])
                visited.Add(player.currentWaypoint);
        }
        return visited;
    }

    static bool PathFailPlayed()
    {
        return FMODUnity.RuntimeManager.CreatedInstances.Any(e => e.path == "event:/SFX/InGame/Path Fail" && e.isStarted);
    }

    [Fact]
    public void J12_AClickWalksTheActiveCharacterTileByTileAndAnUnreachableTileFails()
    {
        Player walker = level.players[2];
        Assert.Equal(2, PlayerManager.Instance.activePlayer);

        Click(Tile(0, 0));
        List<Waypoint> visited = Walk(walker);

        Assert.Equal(4, visited.Count);
        for (int i = 1; i < visited.Count; i++)
            Assert.Equal(1f, Vector3.Distance(visited[i - 1].transform.position, visited[i].transform.position), 3);
        Assert.Equal(Tile(0, 0), walker.currentWaypoint);
        Assert.True(Vector3.Distance(walker.playerMovement.position, Tile(0, 0).transform.position) < 0.05f);
        Assert.Equal(2, Tile(0, 0).globals.PlayerUsing);
        Assert.Equal(0, Tile(2, 1).globals.PlayerUsing);
        Assert.False(PathFailPlayed());

        Click(Tile(7, 0));
        Run(1f);
        Assert.Equal(Tile(0, 0), walker.currentWaypoint);
        Assert.Empty(walker.thePath);
        Assert.True(PathFailPlayed());
    }

    [Fact]
    public void J13_AClickOnAnotherCharactersTileSwitchesToItAndATabSwitchesToTheNext()
    {
        Click(Tile(0, 1));
        Run(0.5f);

        Assert.Equal(1, PlayerManager.Instance.activePlayer);
        Assert.True(level.players[1].playerAppearance.selected);
        Assert.False(level.players[2].playerAppearance.selected);
        Assert.True(ColorManager.Instance.playerColors[1].anim.GetBool("Selected"));
        Assert.Equal(global::Player.PlayerStates.Sitting, level.players[2].playerState);
        Assert.True(level.players[2].anim.GetBool("Sitting"));
        Assert.Equal(Tile(2, 1), level.players[2].currentWaypoint);

        // The tabs wrap around characters 1 to 3
        Press("UITabLeft", ControllerType.Joystick);
        Assert.Equal(3, PlayerManager.Instance.activePlayer);
        Run(0.3f);
        Press("UITabRight", ControllerType.Joystick);
        Assert.Equal(1, PlayerManager.Instance.activePlayer);
    }

    [Fact]
    public void J15_AGamepadPushMovesTheWalkTargetOneTileAndSubmitWalksThere()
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

        Press("UISubmit", ControllerType.Joystick);
        Walk(walker);
        Assert.Equal(Tile(1, 1), walker.currentWaypoint);
    }

    [Fact]
    public void AWallBetweenTilesMakesTheCharacterWalkAround()
    {
        TestLevel.Wall((2, 1), (2, 0));
        Player walker = level.players[2];

        Click(Tile(2, 0));
        List<Waypoint> visited = Walk(walker);

        Assert.Equal(Tile(2, 0), walker.currentWaypoint);
        Assert.Equal(4, visited.Count);
    }

    [Fact]
    public void ASwitchIsRefusedWhileTheCharactersTileIsOnAnotherPath()
    {
        // The way to (5,1) leads over character 3, so its tile is reserved by character 2's path
        Click(Tile(5, 1));
        Assert.Equal(2, Tile(4, 1).globals.playerPathUsing);

        Click(Tile(4, 1));

        Assert.Equal(2, PlayerManager.Instance.activePlayer);
        Assert.True(PathFailPlayed());
        Assert.True(level.players[3].anim.GetBool("Nope"));
    }
}
