/*
 * Drives the level's mechanics through clicks and stepped frames on a small built level, then
 * checks characters, tiles, animators, sounds and saved files. MechanicsTest builds the tile rows
 * and three characters in its constructor but does not start the level. Each test class or test
 * therefore adds its tiles, links and parts first, and only then calls StartLevel. Go clicks a
 * tile and returns the tiles the character walks through. Its optional step callback lets a test
 * raise animation events or undo partway through a walk. Parts are attached to Playing, the
 * checkpoint manager's next checkpoint, and Undo loads the current checkpoint's restore point.
 */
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
    /// <summary>
    /// Built once per test, before any part is added; tiles is keyed by grid coordinates and
    /// players by character number.
    /// </summary>
    protected readonly TestLevel level;

    protected MechanicsTest()
    {
        // Rows(2) gives rows z 0 and 1, and the three coordinate pairs place characters 1, 2 and 3
        // in that order.
        level = TestLevel.Build(TestLevel.Rows(2), (0, 1), (2, 1), (4, 1));
    }

    protected Waypoint Tile(int x, int z) { return level.tiles[(x, z)]; }

    protected Player Character(int number) { return level.players[number]; }

    /// <summary>The checkpoint being played, whose parts these are.</summary>
    protected static Checkpoint Playing { get { return CheckpointManager.Instance.NextCheckpoint; } }

    /// <summary>
    /// Every test adds its tiles, links and parts before calling this, and runs its own checks only
    /// after this second of frames.
    /// </summary>
    protected static void StartLevel() { Run(1f); }

    /// <summary>A button on (3,0) that any character presses, driving the controlled entry.</summary>
    protected GroundButtonMoveable ButtonFor(GroundButtonMoveable.ControlledByGroundButton controlled)
    {
        // The button is tied to Playing so it belongs to that checkpoint, and controlledByMe holds
        // only the one given entry.
        return TestLevel.Button<GroundButtonMoveable>(Tile(3, 0), button =>
        {
            button.player = 0;
            button.myCheckpoint = Playing;
            button.controlledByMe = new[] { controlled };
        });
    }

    /// <summary>Walks the character to the tile by a click.</summary>
    protected List<Waypoint> Go(Player player, Waypoint tile, System.Action<Waypoint> step = null)
    {
        // The click sets the active character's target; Walk then follows that character and
        // returns the tiles it passes, calling step, when given, as each is reached.
        level.Click(tile);
        return TestLevel.Walk(player, step);
    }

    /// <summary>Undo: the current checkpoint's LoadRestorePoint, which CameraUI's undo calls.</summary>
    protected static void Undo() { CheckpointManager.Instance.CurrentCheckpoint.LoadRestorePoint(); }

    /// <summary>
    /// Passes when the two positions are within 0.01 units; the failure message names the expected
    /// object and gives both positions.
    /// </summary>
    protected static void AssertAt(Component expected, Transform actual)
    {
        Assert.True(Vector3.Distance(expected.transform.position, actual.position) < 0.01f, expected.name + " is at " + expected.transform.position + ", not " + actual.position);
    }
}

public class BoostLadderPortalTests : MechanicsTest
{
    static Waypoint Kind(int x, int z, float y, Waypoint.TileType kind)
    {
        // tileOption is what marks a tile as a ladder end, a portal node or a portal door.
        return TestLevel.Tile<Waypoint>(x, z, y, tile => tile.tileOption = kind);
    }

    [Fact]
    public void ACharacterHopsOverAnotherAndBoostsUpOffIt()
    {
        // beyond lies past character 3 on row 1; high is one level up beside character 3's tile
        // and is the target of the boost.
        Waypoint beyond = TestLevel.Tile(5, 1), high = TestLevel.Tile<Waypoint>(4, 2, 1f);
        StartLevel();
        Player walker = Character(2), booster = Character(3);
        // last holds the tile reached before, so the step that leaves under can be recognised.
        Waypoint under = Tile(4, 1), last = null;
        var boosting = new List<bool>();
        // The clips' events: BoostedOn on landing on the occupied tile, BoostedOff on leaving it
        System.Action<Waypoint> step = tile =>
        {
            if (tile == under || last == under)
                TestLevel.AnimationEvent(walker, tile == under ? "BoostedOn" : "BoostedOff");
            last = tile;
            // Gets one entry per tile reached after the start: (3,1), under and beyond on the
            // first walk, then under and high on the second. So booster shows Boosting only while
            // the walker is on it.
            boosting.Add(booster.anim.GetBool("Boosting"));
        };

        // The first walk hops up onto character 3 and down past it, without stopping on it.
        Assert.Equal(new[] { Tile(2, 1), Tile(3, 1), under, beyond }, Go(walker, beyond, step));
        Assert.Equal(Player.PlayerStates.HopUp, under.moveMethod);
        Assert.Equal(Player.PlayerStates.HopDown, beyond.moveMethod);

        // From beyond, the walk goes back onto character 3 and boosts up to high.
        Assert.Equal(new[] { beyond, under, high }, Go(walker, high, step));
        Assert.Equal(Player.PlayerStates.BoostUp, high.moveMethod);
        Assert.Equal(new[] { false, true, false, true, false }, boosting);
        Assert.Equal(Player.PlayerStates.Sitting, booster.playerState);
        Assert.Equal(1, walker.anim.GetInteger("Height"));
        Assert.False(walker.anim.GetBool("UseBoost"));
        Assert.Equal(Player.PlayerStates.Idle, walker.playerState);
        // PlayerUsing holds the occupying character's number, 2 here.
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

        // climbing becomes true once the walker reaches bottom with UseLadder set, and the walk
        // must end on top.
        Assert.Equal(top, Go(walker, top, tile => climbing |= tile == bottom && walker.anim.GetBool("UseLadder")).Last());
        Assert.True(climbing);
        Assert.Equal(Player.PlayerStates.LadderUp1, top.moveMethod);
        Assert.False(walker.anim.GetBool("UseLadder"));
        AssertAt(top, walker.playerMovement);

        // Something over the ladder's foot keeps the character at the top until it is gone
        var blocker = new GameObject("Blocker") { layer = BootScene.BlockLayer };
        // The box sits just above the ladder's foot at (5,0) on the block layer. While it is
        // there, the walk to (4,0) returns only the start tile and the character stays at the top.
        blocker.transform.position = new Vector3(5f, 0.7f, 0f);
        blocker.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.6f, 0.5f);
        Assert.Equal(new[] { top }, Go(walker, Tile(4, 0)));
        AssertAt(top, walker.playerMovement);
        // Deactivating the blocker frees the foot, and the same click then goes down the ladder.
        blocker.SetActive(false);

        Assert.Equal(new[] { top, bottom, Tile(4, 0) }, Go(walker, Tile(4, 0)));
        Assert.Equal(Player.PlayerStates.LadderDown1, bottom.moveMethod);
    }

    [Fact]
    public void AFlatWayRoundBeatsAClimbOverAHillOfLadders()
    {
        // Up from (5,0) to (6,0) and down from (7,0) to (8,0), a level higher; the way round is on row -1
        Waypoint foot = Kind(5, 0, 0f, Waypoint.TileType.LadderBottom), top = Kind(6, 0, 1f, Waypoint.TileType.LadderTop);
        Waypoint otherTop = Kind(7, 0, 1f, Waypoint.TileType.LadderTop), otherFoot = Kind(8, 0, 0f, Waypoint.TileType.LadderBottom);
        TestLevel.Link(foot, top);
        TestLevel.Link(top, foot);
        TestLevel.Link(otherTop, otherFoot);
        TestLevel.Link(otherFoot, otherTop);
        // Row -1 joins the two feet with four flat tiles, from x 5 to x 8.
        Waypoint[] round = { TestLevel.Tile(5, -1), TestLevel.Tile(6, -1), TestLevel.Tile(7, -1), TestLevel.Tile(8, -1) };
        StartLevel();

        // Over the hill costs 70 (30 for each climb of a level), round it 50
        Assert.Equal(new[] { foot }.Concat(round).Concat(new[] { otherFoot }), Go(Character(2), otherFoot).Skip(4));
    }

    /// <summary>A portal node at (x,z): the first child of its PortalDoor tile, which links to it.</summary>
    static Waypoint Node(Waypoint door, int x, int z = 0)
    {
        // Parenting the node under its door and linking the door to the node make it that door's
        // node; each test adds the node-to-node links.
        Waypoint node = Kind(x, z, 0f, Waypoint.TileType.Portal);
        node.transform.SetParent(door.transform);
        TestLevel.Link(door, node);
        return node;
    }

    [Fact]
    public void APortalTakesTheCharacterToItsExit()
    {
        Waypoint near = Kind(5, 0, 0f, Waypoint.TileType.PortalDoor), far = Kind(9, 0, 0f, Waypoint.TileType.PortalDoor);
        Waypoint entry = Node(near, 6), exit = Node(far, 8);
        // The nodes are linked in each direction, as the ladder ends are.
        TestLevel.Link(entry, exit);
        TestLevel.Link(exit, entry);
        StartLevel();
        Player walker = Character(2);

        // A click on a portal node goes where WalkTarget would: to the door of the node it links to
        Assert.Equal(near, Go(walker, exit).Last());
        // The walker ends Idle on near and does not cross the portal.
        Assert.Equal(Player.PlayerStates.Idle, walker.playerState);

        // The step from the entry to the exit is taken within one frame
        Assert.Equal(new[] { near, exit, far }, Go(walker, entry));
        // Teleport is the move method recorded on the exit node, and the walk ends on far, the
        // exit's door.
        Assert.Equal(Player.PlayerStates.Teleport, exit.moveMethod);
        AssertAt(far, walker.playerMovement);
    }

    [Fact]
    public void AShorterWalkBeatsAPortalWhoseExitLiesDiagonallyAway()
    {
        // A walk from door (5,0) by (5,2) to door (7,2), and a portal from node (6,0) to node (8,2)
        Waypoint[] walk = { TestLevel.Tile(5, 1), TestLevel.Tile(5, 2), TestLevel.Tile(6, 2) };
        Waypoint near = Kind(5, 0, 0f, Waypoint.TileType.PortalDoor), far = Kind(7, 2, 0f, Waypoint.TileType.PortalDoor);
        Waypoint entry = Node(near, 6), exit = Node(far, 8, 2);
        TestLevel.Link(entry, exit);
        TestLevel.Link(exit, entry);
        StartLevel();

        // The walk costs 40 from the door, the portal 48 (its 2 by 2 diagonal jump costs 28)
        Assert.Equal(new[] { near }.Concat(walk).Concat(new[] { far }), Go(Character(2), far).Skip(4));
    }

    [Fact]
    public void ABoostIsRefusedWithoutACharacterToStandOn()
    {
        // high is a level up beside (1,1), where no character stands, so there is no one to boost
        // off.
        Waypoint high = TestLevel.Tile<Waypoint>(1, 2, 1f);
        StartLevel();

        level.Click(high);
        Run(1f);

        // The click is refused: a second later character 2 is still on its start tile, and the
        // path-fail sound has played.
        Assert.Equal(Tile(2, 1), Character(2).currentWaypoint);
        Assert.True(TestLevel.Played("event:/SFX/InGame/Path Fail") > 0);
    }

    [Fact]
    public void StopLevelStopsABoostThatFollowsAHop()
    {
        Waypoint high = TestLevel.Tile<Waypoint>(4, 2, 1f);
        StartLevel();
        Player walker = Character(2);
        Waypoint under = Tile(4, 1);

        // The boost off character 3 starts as the hop onto it ends; the level is stopped then, as a
        // restart stops it
        level.Click(high);
        // Steps at most 300 frames, five seconds at 60 a second, until the hop onto character 3
        // has ended; by then the boost has begun.
        for (int frame = 0; frame < 300 && walker.currentWaypoint != under; frame++)
            Application.Step(1f / 60f);
        Assert.Equal(Player.PlayerStates.BoostUp, walker.playerState);
        // The level is stopped mid-boost, and three more seconds show the walker left on under
        // with no Master.
        PlayerManager.Instance.StopLevel();
        Run(3f);

        Assert.Null(walker.Master);
        Assert.Equal(under, walker.currentWaypoint);
    }
}

/// <summary>A button on (3,0) that any character presses, driving a moveable.</summary>
public class GroundButtonTests : MechanicsTest
{
    GroundButtonMoveable ButtonFor(Moveable moveable, float delay, Animator animator = null)
    {
        // onDelay and offDelay are both delay, so a press and a release are each acted on after
        // the same wait.
        return ButtonFor(new GroundButtonMoveable.ControlledByGroundButton { moveable = moveable, moveDirection = true, animator = animator, onDelay = delay, offDelay = delay });
    }

    /// <summary>A slider whose platform moves three units between its two stops in 1.5 s.</summary>
    static MoveableSlider Slider()
    {
        // The linear adjuster keeps the platform's pace even, so its place can be checked by time;
        // myTargets[0] is where it rests and myTargets[1] where a press sends it.
        return TestLevel.Part<MoveableSlider>(slider =>
        {
            slider.lerpAdjuster = TestLevel.Linear();
            slider.moveSpeed = 0.5f;
            slider.audioClip = "event:/SFX/InGame/Slider";
            slider.myTargets = TestLevel.Stops(slider, new Vector3(0f, 0f, 5f), new Vector3(3f, 0f, 5f));
        });
    }

    [Fact]
    public void APressMovesASliderToItsStopAndTheReleaseBringsItBack()
    {
        MoveableSlider slider = Slider();
        Animator gate = new GameObject("Gate").AddComponent<Animator>();
        GroundButtonMoveable button = ButtonFor(slider, 0.5f, gate);
        StartLevel();
        Player walker = Character(2);

        Go(walker, Tile(3, 0));
        Assert.Equal(GroundButton.ButtonStates.active, button.currentState);
        Assert.True(button.GetComponent<Animator>().GetBool("Activate"));
        // After 0.3 s the 0.5 s on delay has not passed, so the platform is still at its first
        // stop.
        Run(0.3f);
        AssertAt(slider.myTargets[0], slider.platform);
        // By 2.3 s the 0.5 s delay and the 1.5 s move are both over, so the platform rests at the
        // far stop and the gate animator was switched with it.
        Run(2f);
        AssertAt(slider.myTargets[1], slider.platform);
        Assert.True(gate.GetBool("Activate"));
        Assert.True(TestLevel.Played(slider.audioClip) > 0);

        // After the character steps off, 2.5 s covers the 0.5 s off delay and the 1.5 s move back,
        // and the button drops to highlighted rather than inactive.
        Go(walker, Tile(2, 0));
        Run(2.5f);
        Assert.Equal(GroundButton.ButtonStates.highlighted, button.currentState);
        Assert.False(button.GetComponent<Animator>().GetBool("Activate"));
        AssertAt(slider.myTargets[0], slider.platform);
        Assert.False(gate.GetBool("Activate"));
    }

    [Fact]
    public void ASpinnerTurnsWithItsPlatformsCounterTurned()
    {
        MoveableSpinner spinner = TestLevel.Part<MoveableSpinner>(s =>
        {
            s.lerpAdjuster = TestLevel.Linear();
            // As a child of spin, the platform turns with it; the upright check below shows
            // SpinnerPlatform turning it back.
            s.platforms = new[] { BootScene.Child(s.spin.gameObject, "Platform").AddComponent<SpinnerPlatform>() };
        });
        // A zero delay starts the spin as soon as the button is pressed.
        ButtonFor(spinner, 0f);
        StartLevel();

        Go(Character(2), Tile(3, 0));
        Run(2.5f);

        // 2.5 s after the press the spin reads 120 degrees about z, while the platform's up still
        // points along world y.
        Assert.Equal(120f, spinner.spin.localEulerAngles.z, 2);
        Assert.True(Vector3.Distance(new Vector3(0f, 1f, 0f), spinner.platforms[0].transform.up) < 0.001f);
    }

    [Fact]
    public void AReleaseDuringTheOnDelayLeavesThePlatformWhereItIs()
    {
        MoveableSlider slider = Slider();
        // A one-second delay leaves time to step off before the move starts.
        ButtonFor(slider, 1f);
        StartLevel();

        Go(Character(2), Tile(3, 0));
        // The click comes before any further frame runs, so the release falls well inside the
        // one-second on delay.
        level.Click(Tile(2, 0));
        float furthest = 0f;
        // 240 frames are four seconds, longer than the delay and the move together. furthest keeps
        // the greatest distance from the rest stop seen in any frame, and it must stay exactly 0.
        for (int frame = 0; frame < 240; frame++)
        {
            Application.Step(1f / 60f);
            furthest = System.Math.Max(furthest, Vector3.Distance(slider.myTargets[0].transform.position, slider.platform.position));
        }

        Assert.Equal(Tile(2, 0), Character(2).currentWaypoint);
        Assert.Equal(0f, furthest);

        // The next press moves it as the first would have
        Go(Character(2), Tile(3, 0));
        // 3 s covers the 1 s delay and the 1.5 s move.
        Run(3f);
        AssertAt(slider.myTargets[1], slider.platform);
    }
}

/// <summary>
/// A counterweighted pair: a platform carrying tile (1,-1) with stops one unit below, at and above
/// it, and one carrying (3,-1) with stops at it and one and two units above; both start at their
/// middle stop, and the first turns a gear.
/// </summary>
public class WeightedPlatformTests : MechanicsTest
{
    readonly Waypoint onLeft, onRight;
    readonly Gear gear;
    readonly MoveableWeightedPlatform left, right;

    public WeightedPlatformTests()
    {
        // Both tiles exist before their platforms, so Platform can hang each tile under its
        // platform; the partners are linked both ways before the level starts.
        onLeft = TestLevel.Tile(1, -1);
        onRight = TestLevel.Tile(3, -1);
        gear = TestLevel.Part<Gear>(g =>
        {
            g.rickety = TestLevel.Linear();
            // The gear needs a Spin child, whose z angle the first test reads.
            BootScene.Child(g.gameObject, "Spin");
        });
        // Lift 0 centres the left stops on its tile, and lift 1 puts the right stops at its tile
        // and one and two units up; only left turns the gear.
        left = Platform(onLeft, 0f, gear);
        right = Platform(onRight, 1f);
        left.weightedPlatformPartner = right;
        right.weightedPlatformPartner = left;
        StartLevel();
    }

    /// <summary>
    /// Places three stops at lift-1, lift and lift+1 units above tile, starts at stop 1 with the
    /// platform placed at the tile, then hangs the tile under the platform and sets its myMoveable.
    /// Standing on the tile then drives the platform, and the tile rides with it.
    /// </summary>
    static MoveableWeightedPlatform Platform(Waypoint tile, float lift, params Gear[] gears)
    {
        Vector3 at = tile.transform.position;
        MoveableWeightedPlatform platform = TestLevel.Part<MoveableWeightedPlatform>(p =>
        {
            p.moveableType = Moveable.MoveableTypes.WeightedPlatform;
            p.lerpAdjuster = TestLevel.Linear();
            p.startingPosition = 1;
            p.myTargets = TestLevel.Stops(p, at + new Vector3(0f, lift - 1f, 0f), at + new Vector3(0f, lift, 0f), at + new Vector3(0f, lift + 1f, 0f));
            p.platform.position = at;
            BootScene.SetField(p, "gears", gears);
        });
        tile.transform.SetParent(platform.platform);
        tile.globals.myMoveable = platform;
        return platform;
    }

    int PlatformsUsed()
    {
        // Reads the count back from Achievements.dat in the data path, so the check is on what was
        // saved.
        string saved = File.ReadAllText(Path.Combine(dataPath, "Achievements.dat"));
        return JsonUtility.FromJson<SavedAchievementsData>(saved).WeightedPlatformsUsed;
    }

    void OntoBothSides()
    {
        // Character 2 goes onto the left tile, the click on (0,1) makes character 1 active, and
        // character 1 then goes onto the right tile; 1.5 s after each move lets the platforms
        // settle.
        Go(Character(2), onLeft);
        Run(1.5f);
        level.Click(Tile(0, 1));
        Run(0.5f);
        Go(Character(1), onRight);
        Run(1.5f);
    }

    [Fact]
    public void ACharacterOntoOneSideMovesBothPlatformsAndCountsOneUse()
    {
        Go(Character(2), onLeft);
        Run(1.5f);

        // A step onto a platform tile is recorded as HopOver.
        Assert.Equal(Player.PlayerStates.HopOver, onLeft.moveMethod);
        // With a character on it, left moves to stop 2 and its partner moves the other way to stop
        // 0, the right tile's starting height.
        AssertAt(left.myTargets[2], left.platform);
        AssertAt(right.myTargets[0], right.platform);
        AssertAt(onLeft, Character(2).playerMovement);
        Assert.Equal(35f, gear.transform.GetChild(0).localEulerAngles.z, 2);
        // One move onto the pair counts one use in the saved file.
        Assert.Equal(1, PlatformsUsed());
    }

    [Fact]
    public void ACharacterOnTheOtherSideBalancesThePair()
    {
        OntoBothSides();

        // With one character on each side, both platforms go to stop 1, their middle stops, and
        // the second move adds a second use.
        AssertAt(left.myTargets[1], left.platform);
        AssertAt(right.myTargets[1], right.platform);
        AssertAt(onRight, Character(1).playerMovement);
        Assert.Equal(2, PlatformsUsed());
    }

    [Fact]
    public void UndoDoesNotCountAPlatformUse()
    {
        OntoBothSides();

        // Undo puts character 1 back on (0,1) and the pair back where the first character left
        // them, while the saved count stays at 2.
        Undo();
        Run(1f);

        Assert.Equal(Tile(0, 1), Character(1).currentWaypoint);
        AssertAt(left.myTargets[2], left.platform);
        AssertAt(right.myTargets[0], right.platform);
        Assert.Equal(2, PlatformsUsed());
    }

    [Fact]
    public void ASledRideCarriesItsRider()
    {
        Waypoint seat = TestLevel.Tile<Waypoint>(2, -1, 0f, tile => tile.tileOption = Waypoint.TileType.Sled);
        MoveableSled sled = TestLevel.Part<MoveableSled>(s =>
        {
            s.moveableType = Moveable.MoveableTypes.Sled;
            s.lerpAdjuster = TestLevel.Linear();
        });
        // myMoveable ties the seat to the sled.
        seat.globals.myMoveable = sled;
        Player rider = Character(2);

        Go(rider, seat);
        Assert.Equal(Player.PlayerStates.HopOver, seat.moveMethod);
        Assert.True(rider.anim.GetBool("Sled"));
        // After 1.2 s the ride is over: SledTime is 1, the sled is at position 1 and the rider's
        // Sled flag is cleared.
        Run(1.2f);

        Assert.Equal(1f, sled.animator.GetFloat("SledTime"));
        Assert.Equal(1, sled.currentMoveablePosition);
        Assert.False(rider.anim.GetBool("Sled"));
    }
}

/// <summary>
/// A lever on (1,-1) that shows a bridge and opens the ladder from (3,-1) up to (3,-2) after 1 s,
/// and sets a gate's animator after 2 s.
/// </summary>
public class LeverTests : MechanicsTest
{
    readonly Lever lever;
    readonly GameObject bridge;
    readonly Animator gate;
    readonly Waypoint bottom, top;

    public LeverTests()
    {
        bridge = new GameObject("Bridge");
        gate = new GameObject("Gate").AddComponent<Animator>();
        bottom = TestLevel.Tile<Waypoint>(3, -1, 0f, tile => tile.tileOption = Waypoint.TileType.LadderBottom);
        top = TestLevel.Tile<Waypoint>(3, -2, 1f, tile => tile.tileOption = Waypoint.TileType.LadderTop);
        // The way up from bottom starts with linkActive false, so top can be reached only after
        // the lever enables bottom's links.
        TestLevel.Link(bottom, top, false);
        TestLevel.Link(top, bottom);
        // The bridge starts hidden so the moment it appears can be timed.
        bridge.SetActive(false);
        LeverControlled controlled = TestLevel.Part<LeverControlled>(c =>
        {
            c.enableObjects = new[] { bridge };
            c.enableLinks = new[] { bottom };
            c.enableDelay = 1f;
            c.controlledAnimators = new[] { new LeverControlled.ControlledAnimator { animator = gate, delay = 2f } };
        });
        lever = TestLevel.Lever(1, -1, Playing, controlled);
        StartLevel();
    }

    /// <summary>Character 2 hops onto the lever and its clip's TriggerLever event pulls it.</summary>
    void Pull()
    {
        // Steps up to 300 frames until the walker's Lever flag is set, then raises TriggerLever
        // itself, which is the event that pulls the lever.
        Player walker = Character(2);
        level.Click(lever);
        for (int frame = 0; frame < 300 && !walker.anim.GetBool("Lever"); frame++)
            Application.Step(1f / 60f);
        TestLevel.AnimationEvent(walker, "TriggerLever");
    }

    [Fact]
    public void APullSwitchesTheControlledPartsAfterTheirDelaysAndOpensAWay()
    {
        Pull();

        Assert.True(lever.activated);
        Assert.False(lever.capCol.enabled);
        Assert.True(lever.activatedAnimator.GetBool("Activate"));
        // At 0.8 s the 1 s enable delay has not passed. At 1.2 s the bridge shows and bottom's
        // link is on, while the gate waits until past 2 s.
        Run(0.8f);
        Assert.False(bridge.activeSelf);
        Assert.False(bottom.linkActive);
        Run(0.4f);
        Assert.True(bridge.activeSelf);
        Assert.True(bottom.linkActive);
        Assert.False(gate.GetBool("Activate"));
        Run(1f);
        Assert.True(gate.GetBool("Activate"));

        // Finishing the walk leaves character 2 on the lever, and the walk to top shows the ladder
        // is now open.
        TestLevel.Walk(Character(2));
        Assert.Equal(lever, Character(2).currentWaypoint);
        Assert.Equal(top, Go(Character(2), top).Last());
    }

    [Fact]
    public void UndoResetsThePulledLever()
    {
        // The pull, the rest of the walk and 2 s more let every delayed change happen before the
        // undo.
        Pull();
        TestLevel.Walk(Character(2));
        Run(2f);

        Undo();
        Run(0.5f);

        // Undo returns character 2 to its start tile and reverts the lever, its collider, the
        // bridge, the ladder link and the gate.
        Assert.Equal(Tile(2, 1), Character(2).currentWaypoint);
        Assert.False(lever.activated);
        Assert.True(lever.capCol.enabled);
        Assert.False(lever.activatedAnimator.GetBool("Activate"));
        Assert.False(bridge.activeSelf);
        Assert.False(bottom.linkActive);
        Assert.False(gate.GetBool("Activate"));
    }
}

/// <summary>
/// Buttons on (1,0) and (3,0) grouped in an event that, a second apart, sets a door's animator,
/// highlights the checkpoint's buttons on (0,0), (2,0) and (4,0), and shows a bridge.
/// </summary>
public class MultiButtonEventTests : MechanicsTest
{
    readonly MultiGroundButtonEvent multi;
    readonly GroundButtonMoveable first, second;
    readonly GroundButton[] checkpointButtons;
    readonly Animator door;
    readonly GameObject bridge;

    public MultiButtonEventTests()
    {
        door = new GameObject("Door").AddComponent<Animator>();
        bridge = new GameObject("Bridge");
        bridge.SetActive(false);
        LeverControlled shows = TestLevel.Part<LeverControlled>(c => c.enableObjects = new[] { bridge });
        // These three tiles are the checkpoint's waypoints; a plain GroundButton on each gives the
        // second action the buttons it highlights.
        Playing.waypoints = new[] { Tile(0, 0), Tile(2, 0), Tile(4, 0) };
        checkpointButtons = Playing.waypoints.Select(tile => TestLevel.Button<GroundButton>(tile, b => b.myCheckpoint = Playing)).ToArray();
        multi = TestLevel.Part<MultiGroundButtonEvent>(e =>
        {
            BootScene.SetField(e, "myCheckpoint", Playing);
            // Each action waits 1 s after the one before it. So the door changes 1 s, the buttons
            // 2 s and the bridge 3 s after the second press.
            e.Actions = new[]
            {
                new GroundButtonEvent { waitBeforeAction = 1f, action = GroundButtonEvent.AvailableActions.TriggerAnimator, anim = door },
                new GroundButtonEvent { waitBeforeAction = 1f, action = GroundButtonEvent.AvailableActions.HighlightCheckpointButtons, checkpoint = Playing },
                new GroundButtonEvent { waitBeforeAction = 1f, action = GroundButtonEvent.AvailableActions.LeverControlledAction, leverControlled = shows },
            };
        });
        // The buttons are made after multi so Grouped can hand it to them.
        first = Grouped(Tile(1, 0));
        second = Grouped(Tile(3, 0));
        StartLevel();
    }

    GroundButtonMoveable Grouped(Waypoint tile)
    {
        return TestLevel.Button<GroundButtonMoveable>(tile, button =>
        {
            button.player = 0;
            button.myCheckpoint = Playing;
            button.multiGroundButtonEvent = multi;
        });
    }

    [Fact]
    public void TwoPressedButtonsRunTheActionsInOrderAfterTheirWaitsAndClearUndo()
    {
        // Character 2 holds (3,0), the click on (0,1) switches to character 1, and character 1
        // then presses (1,0).
        Go(Character(2), Tile(3, 0));
        level.Click(Tile(0, 1));
        Run(0.5f);
        Go(Character(1), Tile(1, 0));

        Assert.True(multi.Triggered);
        // Triggering leaves a single restore point, turns off the undo button and makes both
        // buttons one-way.
        Assert.Single(CheckpointManager.Instance.CurrentCheckpoint.restorePoints);
        Assert.False(CameraUI.Instance.undoButton.interactable);
        Assert.True(first.oneWay && second.oneWay);
        // At 0.8 s the door has not changed; at 1.2 s it has, but the highlight is still a second
        // away.
        Run(0.8f);
        Assert.False(door.GetBool("Activate"));
        Run(0.4f);
        Assert.True(door.GetBool("Activate"));
        Assert.Equal(GroundButton.ButtonStates.inactive, checkpointButtons[0].currentState);
        // At 2.2 s the buttons are highlighted, and the bridge stays hidden until past 3 s.
        Run(1f);
        Assert.All(checkpointButtons, b => Assert.Equal(GroundButton.ButtonStates.highlighted, b.currentState));
        Assert.False(bridge.activeSelf);
        Run(1f);
        Assert.True(bridge.activeSelf);
    }

    [Fact]
    public void OneButtonAloneDoesNothing()
    {
        Go(Character(2), Tile(3, 0));
        // Four seconds covers all three waits, yet with only (3,0) pressed nothing runs and undo
        // stays available.
        Run(4f);

        Assert.Equal(GroundButton.ButtonStates.active, second.currentState);
        Assert.False(multi.Triggered);
        Assert.False(door.GetBool("Activate"));
        Assert.True(CameraUI.Instance.undoButton.interactable);
    }
}

/// <summary>
/// Parts as the level puts them back: a lever on (1,-1), and moveables driven by a button on (3,0)
/// that any character presses.
/// </summary>
public class RestoredMechanicsTests : MechanicsTest
{
    [Fact]
    public void ALeverWithoutAnAnimatorIsRestoredPulledWithItsTargetsOnLoad()
    {
        var bridge = new GameObject("Bridge");
        bridge.SetActive(false);
        LeverControlled controlled = TestLevel.Part<LeverControlled>(c => c.enableObjects = new[] { bridge });
        Lever lever = TestLevel.Lever(1, -1, Playing, controlled);
        // Without an activated animator, the lever must still be restored pulled when the level
        // starts.
        lever.activatedAnimator = null;
        // The level is loaded past the lever's checkpoint, which its Start completes; the characters
        // start on that checkpoint's tiles
        Playing.waypoints = new[] { Tile(0, 1), Tile(2, 1), Tile(4, 1) };
        GameManager.Instance.CurrentCheckpoint = 2;
        StartLevel();

        Assert.True(lever.activated);
        Assert.True(bridge.activeSelf);
    }

    [Fact]
    public void ASpinnerSetToItsStartStepHasItsPlatformsCounterTurned()
    {
        MoveableSpinner spinner = TestLevel.Part<MoveableSpinner>(s =>
        {
            s.lerpAdjuster = TestLevel.Linear();
            s.platforms = new[] { BootScene.Child(s.spin.gameObject, "Platform").AddComponent<SpinnerPlatform>() };
        });
        // offsetOnStart 1 sets the spinner one step on when the level starts, without any press.
        ButtonFor(new GroundButtonMoveable.ControlledByGroundButton { moveable = spinner, moveDirection = true, offsetOnStart = 1 });
        StartLevel();

        // One step reads 120 degrees, and the platform is turned back upright just as after a
        // pressed spin.
        Assert.Equal(120f, spinner.spin.localEulerAngles.z, 2);
        Assert.True(Vector3.Distance(new Vector3(0f, 1f, 0f), spinner.platforms[0].transform.up) < 0.001f);
    }

    [Fact]
    public void AReversalSlowsOnlyTheMoveItReverses()
    {
        // A plain moveable of 4 s a move, whose end shows a gate 2.85 s in (at 80% of its eased way)
        var gate = new GameObject("Gate");
        gate.SetActive(false);
        Moveable mover = TestLevel.Part<Moveable>(m =>
        {
            m.moveableType = Moveable.MoveableTypes.Mover;
            m.lerpAdjuster = TestLevel.Linear();
            // moveSpeed 4 gives the 4 s move that the comment above relies on.
            m.moveSpeed = 4f;
            m.EndActions = new[] { new Moveable.MoveableAction { gameObject = gate, turnOnOrOff = true, activeState = true } };
        });
        ButtonFor(new GroundButtonMoveable.ControlledByGroundButton { moveable = mover, moveDirection = true });
        StartLevel();
        Player walker = Character(2);

        // Pressed, then released while it moves: it turns back, half a second slower
        Go(walker, Tile(3, 0));
        // Stepping off mid-move releases the button and the mover turns back; 5 s later it is at
        // position 0 again.
        Go(walker, Tile(2, 0));
        Run(5f);
        Assert.Equal(0, mover.currentMoveablePosition);

        // A fresh press moves at normal pace, so the gate shows at 2.85 s, inside 3 s; a
        // half-second slowdown would push it to 3.35 s.
        Go(walker, Tile(3, 0));
        Run(3f);
        Assert.True(gate.activeSelf);
    }
}
