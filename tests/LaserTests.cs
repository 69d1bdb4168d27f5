using System.Collections.Generic;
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
    public void J24_SwitchingOpensTheNewCharactersPlatformsAndClosesTheOldOnesWhichOthersCannotCross()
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
