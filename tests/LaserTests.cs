using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Tiles x 0..4 on row 0 with characters 1, 2 (active) and 3 on (0,0), (2,0) and (4,0); character 1's
/// laser platform (0,1) is the only way to the island (0,2), character 2's platform is (3,1), and a
/// collapsing bridge (2,1) leads from (2,0) to (2,2).
/// </summary>
public class LaserTests : GameTest
{
    readonly TestLevel level;
    readonly LaserPlatform theirs, mine;

    public LaserTests()
    {
        level = TestLevel.Build(TestLevel.Rows(1, (0, 2), (2, 1), (2, 2)), (0, 0), (2, 0), (4, 0));
        theirs = level.NewLaserPlatform(0, 1, 1);
        mine = level.NewLaserPlatform(3, 1, 2);
        level.NewCollapseBridge((2, 1), (2, 0), (2, 2));
        Run(1f);
    }

    static bool Open(LaserPlatform platform)
    {
        float rate = platform.GetComponent<ParticleSystem>().emission.rateOverTime.constant;
        Assert.Equal(platform.activated ? 0f : 5f, rate);
        Assert.Equal(platform.activated, platform.activatedAnimator.GetBool("Open"));
        return platform.activated;
    }

    [Fact]
    public void SwitchingOpensTheNewCharactersPlatformsAndClosesTheOldOnesWhichOthersCannotCross()
    {
        level.Click(level.players[1].currentWaypoint);
        Run(0.5f);
        Assert.True(Open(theirs));
        Assert.False(Open(mine));

        level.Click(level.players[2].currentWaypoint);
        Run(0.5f);
        Assert.False(Open(theirs));
        Assert.True(Open(mine));

        level.Click(level.tiles[(0, 2)]);
        Run(1f);
        Assert.Equal(level.tiles[(2, 0)], level.players[2].currentWaypoint);
        Assert.Equal(1, TestLevel.Played("event:/SFX/InGame/Path Fail"));
    }

    [Fact]
    public void ACharacterStoppedOnAnotherAtALadderTopClimbsDownTheLadderToGetOff()
    {
        // Character 3's tile (4,0) is the top of a ladder down to (5,0), a level lower
        Waypoint top = level.tiles[(4, 0)], bottom = TestLevel.Tile<Waypoint>(5, 0, -1f, tile => tile.tileOption = Waypoint.TileType.LadderBottom);
        top.tileOption = Waypoint.TileType.LadderTop;
        TestLevel.Link(top, bottom);
        TestLevel.Link(bottom, top);
        level.Move(2, (3, 0));
        Player walker = level.players[1];

        // Character 1 heads for the ladder's foot over characters 2 and 3; an undo as it jumps from
        // 2 onto 3 stops it on 3, and as 2 holds (3,0) the nearest free tile is the ladder's foot
        level.Click(walker.currentWaypoint);
        level.Click(bottom);
        List<Waypoint> visited = TestLevel.Walk(walker, tile =>
        {
            if (tile == level.tiles[(3, 0)])
                CheckpointManager.Instance.CurrentCheckpoint.LoadRestorePoint();
        });

        Assert.Equal(new[] { level.tiles[(3, 0)], top, bottom }, visited.Skip(visited.Count - 3));
        Assert.Equal(Player.PlayerStates.LadderDown1, bottom.moveMethod);
        Assert.True(Vector3.Distance(walker.playerMovement.position, bottom.transform.position) < 0.05f);
    }

    [Fact]
    public void ALaserBridgeTakesItsCharactersColour()
    {
        var colors = new[] { Color.white, Color.red, Color.green, Color.blue };
        for (int n = 0; n < 4; n++)
            ColorManager.Instance.playerColors[n].colorProfiles[0].primary = colors[n];

        LaserBridge bridge = TestLevel.NewLaserBridge(2);
        Run(0.1f);

        Assert.Equal(new Color(0f, 1f, 0f, 0f), bridge.GetComponent<LineRenderer>().startColor);
    }

    [Fact]
    public void ACharacterStoppingOnACollapsingBridgeCollapsesItAndIsSentOnToItsFarSide()
    {
        Waypoint bridge = level.tiles[(2, 1)];
        level.Click(bridge);
        TestLevel.Walk(level.players[2]);

        Assert.Equal(level.tiles[(2, 2)], level.players[2].currentWaypoint);
        Assert.False(bridge.globals.walkable);
        Assert.True(bridge.activated);
        Assert.True(bridge.activatedAnimator.GetBool("CollapseR"));
        Assert.Equal(0, bridge.globals.PlayerUsing);
    }
}
