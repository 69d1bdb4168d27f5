using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The level's mechanics, played by clicks: tiles x 0..4 on rows z 0 and 1, character 1 on (0,1),
/// 2 (active) on (2,1), 3 on (4,1). Each test class adds its parts, then starts the level.
/// </summary>
public abstract class MechanicsTest : GameTest
{
    protected readonly TestLevel level;

    protected MechanicsTest()
    {
        var spots = new List<(int x, int z)>();
        for (int x = 0; x <= 4; x++)
            spots.AddRange(new[] { (x, 0), (x, 1) });
        level = TestLevel.Build(spots, (0, 1), (2, 1), (4, 1));
    }

    protected Waypoint Tile(int x, int z) { return level.tiles[(x, z)]; }

    protected Player Character(int number) { return level.players[number]; }

    /// <summary>The checkpoint being played, whose parts these are.</summary>
    protected static Checkpoint Playing { get { return CheckpointManager.Instance.NextCheckpoint; } }

    protected static void StartLevel() { Run(1f); }

    /// <summary>Walks the character to the tile by a click.</summary>
    protected List<Waypoint> Go(Player player, Waypoint tile, System.Action<Waypoint> step = null)
    {
        level.Click(tile);
        return TestLevel.Walk(player, step);
    }

    /// <summary>Undo, as the undo button calls it.</summary>
    protected static void Undo() { CheckpointManager.Instance.CurrentCheckpoint.LoadRestorePoint(); }

    protected static void AssertAt(Component expected, Transform actual)
    {
        Assert.True(Vector3.Distance(expected.transform.position, actual.position) < 0.01f, expected.name + " is at " + expected.transform.position + ", not " + actual.position);
    }
}

public class BoostLadderPortalTests : MechanicsTest
{
    static Waypoint Kind(int x, int z, float y, Waypoint.TileType kind)
    {
        return TestLevel.Tile<Waypoint>(x, z, y, tile => tile.tileOption = kind);
    }

    [Fact]
    public void J14_ACharacterHopsOverAnotherAndBoostsUpOffIt()
    {
        Waypoint beyond = TestLevel.Tile(5, 1), high = TestLevel.Tile<Waypoint>(4, 2, 1f);
        StartLevel();
        Player walker = Character(2), booster = Character(3);
        Waypoint under = Tile(4, 1), last = null;
        var boosting = new List<bool>();
        // The clips' events: BoostedOn on landing on the occupied tile, BoostedOff on leaving it
        System.Action<Waypoint> step = tile =>
        {
            if (tile == under || last == under)
                TestLevel.AnimationEvent(walker, tile == under ? "BoostedOn" : "BoostedOff");
            last = tile;
            boosting.Add(booster.anim.GetBool("Boosting"));
        };

        Assert.Equal(new[] { Tile(2, 1), Tile(3, 1), under, beyond }, Go(walker, beyond, step));
        Assert.Equal(Player.PlayerStates.HopUp, under.moveMethod);
        Assert.Equal(Player.PlayerStates.HopDown, beyond.moveMethod);

        Assert.Equal(new[] { beyond, under, high }, Go(walker, high, step));
        Assert.Equal(Player.PlayerStates.BoostUp, high.moveMethod);
        Assert.Equal(new[] { false, true, false, true, false }, boosting);
        Assert.Equal(Player.PlayerStates.Sitting, booster.playerState);
        Assert.Equal(1, walker.anim.GetInteger("Height"));
        Assert.False(walker.anim.GetBool("UseBoost"));
        Assert.Equal(Player.PlayerStates.Idle, walker.playerState);
        Assert.Equal(2, high.globals.PlayerUsing);
        AssertAt(high, walker.playerMovement);
    }

    [Fact]
    public void ALadderIsClimbedUpAndDown()
    {
        Waypoint bottom = Kind(5, 0, 0f, Waypoint.TileType.LadderBottom), top = Kind(6, 0, 1f, Waypoint.TileType.LadderTop);
        TestLevel.Link(bottom, top);
        TestLevel.Link(top, bottom);
        StartLevel();
        Player walker = Character(2);
        bool climbing = false;

        Assert.Equal(top, Go(walker, top, tile => climbing |= tile == bottom && walker.anim.GetBool("UseLadder")).Last());
        Assert.True(climbing);
        Assert.Equal(Player.PlayerStates.LadderUp1, top.moveMethod);
        Assert.False(walker.anim.GetBool("UseLadder"));
        AssertAt(top, walker.playerMovement);

        Assert.Equal(new[] { top, bottom, Tile(4, 0) }, Go(walker, Tile(4, 0)));
        Assert.Equal(Player.PlayerStates.LadderDown1, bottom.moveMethod);
    }

    [Fact]
    public void APortalTakesTheCharacterToItsExit()
    {
        Waypoint door = Kind(5, 0, 0f, Waypoint.TileType.PortalDoor);
        Waypoint entry = Kind(6, 0, 0f, Waypoint.TileType.Portal), exit = Kind(8, 0, 0f, Waypoint.TileType.Portal);
        Waypoint beyond = TestLevel.Tile(9, 0);
        TestLevel.Link(door, entry);
        TestLevel.Link(entry, exit);
        TestLevel.Link(exit, entry);
        StartLevel();
        Player walker = Character(2);

        // The step from the entry to the exit is taken within one frame
        List<Waypoint> visited = Go(walker, beyond);
        Assert.Equal(new[] { door, exit, beyond }, visited.Skip(visited.Count - 3));
        Assert.Equal(Player.PlayerStates.Teleport, exit.moveMethod);
        AssertAt(beyond, walker.playerMovement);
    }

    [Fact]
    public void ABoostIsRefusedWithoutACharacterToStandOn()
    {
        Waypoint high = TestLevel.Tile<Waypoint>(1, 2, 1f);
        StartLevel();

        level.Click(high);
        Run(1f);

        Assert.Equal(Tile(2, 1), Character(2).currentWaypoint);
        Assert.True(TestLevel.Played("event:/SFX/InGame/Path Fail"));
    }
}
