using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A small level built in code the way its scene would hold it: the boot scene's managers, tiles one
/// unit apart on the waypoint layer, two checkpoints (the first holds the spawn tiles of characters
/// 1 to 3), three characters, the level's UI, the camera rig looking down on it and the ResetManager
/// that starts it through the InputManager prefab.
/// </summary>
public class TestLevel
{
    public readonly Dictionary<(int x, int z), Waypoint> tiles = new Dictionary<(int x, int z), Waypoint>();
    public readonly Player[] players = new Player[4];
    public Camera camera;

    /// <summary>Spawns are the tiles of characters 1, 2 and 3; character 2 starts active.</summary>
    public static TestLevel Build(IEnumerable<(int x, int z)> tileSpots, params (int x, int z)[] spawns)
    {
        var level = new TestLevel();
        BootScene.Managers();
        GameManager.Instance.loadedWorld = 1;
        GameManager.Instance.loadedLevel = 1;
        GameManager.Instance.CurrentCheckpoint = 1;

        foreach ((int x, int z) spot in tileSpots)
            level.tiles[spot] = Tile(spot.x, spot.z);

        var spawnTiles = new List<Waypoint>();
        for (int n = 1; n <= 3; n++)
        {
            Waypoint spawn = level.tiles[spawns[n - 1]];
            spawn.globals.playerSpecificTile = n;
            spawnTiles.Add(spawn);
        }
        Checkpoint start = NewCheckpoint("Checkpoint 0", spawnTiles.ToArray());
        Checkpoint next = NewCheckpoint("Checkpoint 1", new Waypoint[0]);
        CheckpointManager checkpointManager = BootScene.Inactive<CheckpointManager>("CheckpointManager");
        checkpointManager.checkpoints = new[] { start, next };
        BootScene.Wake(checkpointManager);
        BootScene.Wake(start);
        BootScene.Wake(next);

        for (int n = 1; n <= 3; n++)
            level.players[n] = NewPlayer(n);
        PlayerManager.Instance.player = level.players;

        level.camera = CameraRig(checkpointManager.checkpoints.Length + 1);
        new GameObject("EventSystem").AddComponent<EventSystem>();

        CameraUI cameraUI = BootScene.Inactive<CameraUI>("CameraUI");
        Wire(cameraUI);
        BootScene.Wake(cameraUI);

        ResetManager resetManager = BootScene.Inactive<ResetManager>("ResetManager");
        resetManager.InputManager = BootScene.InputManagerPrefab();
        BootScene.Wake(resetManager);
        return level;
    }

    /// <summary>
    /// The level's camera: a viewpoint per value of GameManager.CurrentCheckpoint (0 before the first
    /// checkpoint), each 2 units further along x and looking down on the tiles from its first child,
    /// and CameraMaster's rig, whose camPosition carries the main camera.
    /// </summary>
    static Camera CameraRig(int viewpoints)
    {
        CameraPositionsManager positions = BootScene.Inactive<CameraPositionsManager>("CameraPositions");
        for (int i = 0; i < viewpoints; i++)
        {
            CameraPosition viewpoint = BootScene.Child(positions.gameObject, "Viewpoint " + i).AddComponent<CameraPosition>();
            viewpoint.transform.position = new Vector3(1f + 2f * i, 0f, 1f);
            viewpoint.translationEase = viewpoint.rotationEase = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
            Transform offset = BootScene.Child(viewpoint.gameObject, "Offset").transform;
            offset.localPosition = new Vector3(0f, 10f, -7f);
            offset.localRotation = Quaternion.LookRotation(-offset.localPosition);
            positions.cameraPositions.Add(viewpoint);
        }
        BootScene.Wake(positions);

        CameraMaster rig = BootScene.Inactive<CameraMaster>("CameraMaster");
        rig.camCenter = BootScene.Child(rig.gameObject, "camCenter").transform;
        rig.playerOrbit = BootScene.Child(rig.camCenter.gameObject, "playerOrbit").transform;
        rig.defaultCamPosition = BootScene.Child(rig.playerOrbit.gameObject, "defaultCamPosition").transform;
        rig.playerZoom = BootScene.Child(rig.gameObject, "playerZoom").transform;
        rig.playerZoomCamPosition = BootScene.Child(rig.playerZoom.gameObject, "playerZoomCamPosition").transform;
        rig.playerZoomPanPosition = BootScene.Child(rig.playerZoomCamPosition.gameObject, "playerZoomPanPosition").transform;
        rig.camPosition = BootScene.Child(rig.gameObject, "camPosition").transform;
        GameObject mainCamera = BootScene.Child(rig.camPosition.gameObject, "Main Camera");
        mainCamera.tag = "MainCamera";
        rig.MainCamera = mainCamera.AddComponent<Camera>();
        Wire(rig);
        BootScene.Wake(rig);
        return rig.MainCamera;
    }

    /// <summary>A tile whose top is at y = 0 on the waypoint layer.</summary>
    public static Waypoint Tile(int x, int z)
    {
        return Tile<Waypoint>(x, z);
    }

    /// <summary>A tile of kind T (a ladder end, portal or lever) whose top is at height y; setUp
    /// fills the fields its scene would before it wakes.</summary>
    public static T Tile<T>(int x, int z, float y = 0f, Action<T> setUp = null) where T : Waypoint
    {
        T tile = BootScene.Inactive<T>("Tile " + x + "," + z);
        tile.gameObject.layer = BootScene.WaypointLayer;
        tile.transform.position = new Vector3(x, y, z);
        BoxCollider box = tile.gameObject.AddComponent<BoxCollider>();
        box.center = new Vector3(0f, -0.1f, 0f);
        box.size = new Vector3(1f, 0.2f, 1f);
        tile.gameObject.AddComponent<WaypointGlobals>();
        setUp?.Invoke(tile);
        BootScene.Wake(tile);
        return tile;
    }

    /// <summary>A wall on the block layer standing on the edge between two neighbouring tiles.</summary>
    public static void Wall((int x, int z) a, (int x, int z) b)
    {
        var wall = new GameObject("Wall") { layer = BootScene.BlockLayer };
        wall.transform.position = new Vector3((a.x + b.x) * 0.5f, 0.5f, (a.z + b.z) * 0.5f);
        wall.AddComponent<BoxCollider>().size = a.x == b.x ? new Vector3(1f, 1f, 0.1f) : new Vector3(0.1f, 1f, 1f);
    }

    /// <summary>A scene part: script T on a new object with its engine references wired (see Wire);
    /// setUp fills the fields its scene would before it wakes.</summary>
    public static T Part<T>(Action<T> setUp) where T : MonoBehaviour
    {
        T part = BootScene.Inactive<T>(typeof(T).Name);
        Wire(part);
        setUp(part);
        BootScene.Wake(part);
        return part;
    }

    /// <summary>The tile's ground button of kind T, with its animator.</summary>
    public static T Button<T>(Waypoint tile, Action<T> setUp) where T : GroundButton
    {
        return Part<T>(button =>
        {
            button.gameObject.AddComponent<Animator>();
            button.myWaypointGlobals = tile.globals;
            tile.globals.myButton = button;
            setUp(button);
        });
    }

    /// <summary>An off-mesh link from one tile to another, as a ladder or portal end holds it.</summary>
    public static void Link(Waypoint from, Waypoint to, bool active = true)
    {
        from.offMeshLink = true;
        from.linkedWaypoint = to;
        from.linkActive = active;
    }

    /// <summary>A lever tile of the checkpoint, with its cap collider and handle animator.</summary>
    public static Lever Lever(int x, int z, Checkpoint checkpoint, params LeverControlled[] controlled)
    {
        return Tile<Lever>(x, z, 0f, lever =>
        {
            Wire(lever);
            lever.tileOption = Waypoint.TileType.Lever;
            lever.myCheckpoint = checkpoint;
            lever.leverControlled = controlled;
        });
    }

    /// <summary>A moveable's stops: MoveableTarget children at the given points.</summary>
    public static List<MoveableTarget> Stops(Component moveable, params Vector3[] points)
    {
        var stops = new List<MoveableTarget>();
        foreach (Vector3 point in points)
        {
            MoveableTarget stop = BootScene.Child(moveable.gameObject, "Stop").AddComponent<MoveableTarget>();
            stop.transform.position = point;
            stops.Add(stop);
        }
        return stops;
    }

    /// <summary>A curve from 0 to 1 over 0..1, as the scene keys a lerp or gear curve.</summary>
    public static AnimationCurve Ramp()
    {
        return new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
    }

    /// <summary>A clip's event, sent to the character's animated model (the grandchild holding
    /// PlayerAnimationEvents, made third child of Movement by NewPlayer).</summary>
    public static void AnimationEvent(Player player, string name)
    {
        player.playerMovement.GetChild(2).gameObject.SendMessage(name);
    }

    /// <summary>Whether an FMOD event of the path was started.</summary>
    public static bool Played(string path)
    {
        return FMODUnity.RuntimeManager.CreatedInstances.Any(e => e.path == path && e.isStarted);
    }

    /// <summary>A mouse click on the tile, through the level's camera.</summary>
    public void Click(Waypoint tile)
    {
        InputHelper.Instance.mouse.screenPosition = ScreenPoint(tile.transform.position);
        Press("MouseLeftButton", Rewired.ControllerType.Mouse);
    }

    /// <summary>A press of a Rewired action on the device for one frame, then its release.</summary>
    public static void Press(string action, Rewired.ControllerType device)
    {
        Rewired.Player input = Rewired.ReInput.players.GetPlayer(0);
        input.SetButton(action, true, device);
        Application.Step(1f / 60f);
        input.SetButton(action, false, device);
        Application.Step(1f / 60f);
    }

    /// <summary>Runs until the character rests, recording each tile it stands on; step hears of each
    /// new one.</summary>
    public static List<Waypoint> Walk(Player player, Action<Waypoint> step = null)
    {
        var visited = new List<Waypoint> { player.currentWaypoint };
        for (int frame = 0; frame < 600 && (frame < 5 || player.thePath.Count > 0 || !player.moveComplete); frame++)
        {
            Application.Step(1f / 60f);
            if (player.currentWaypoint != visited[visited.Count - 1])
            {
                visited.Add(player.currentWaypoint);
                step?.Invoke(player.currentWaypoint);
            }
        }
        return visited;
    }

    static Checkpoint NewCheckpoint(string name, Waypoint[] waypoints)
    {
        Checkpoint checkpoint = BootScene.Inactive<Checkpoint>(name);
        checkpoint.checkpointMode = Checkpoint.CheckpointModes.basic;
        checkpoint.waypoints = waypoints;
        BootScene.SetField(checkpoint, "AutoActivateCheckpointButtons", false);
        return checkpoint;
    }

    /// <summary>A character: the root follows its tile, the movement transform walks, with its animator,
    /// joints, ground button, walk target and appearance.</summary>
    static Player NewPlayer(int number)
    {
        Player player = BootScene.Inactive<Player>("Player " + number);
        player.playerNumber = number;
        player.playerMovement = BootScene.Child(player.gameObject, "Movement").transform;
        player.anim = player.playerMovement.gameObject.AddComponent<Animator>();
        player.headJoint = BootScene.Child(player.playerMovement.gameObject, "Head").transform;
        player.shadowJoint = BootScene.Child(player.playerMovement.gameObject, "Shadow").transform;
        BootScene.Child(player.playerMovement.gameObject, "Model").AddComponent<PlayerAnimationEvents>();
        player.button = BootScene.Child(player.gameObject, "Button");
        GameObject walkTarget = BootScene.Child(player.gameObject, "WalkTarget");
        walkTarget.AddComponent<Animator>();
        player.walkTarget = walkTarget.AddComponent<WalkTarget>();
        player.playerAppearance = player.gameObject.AddComponent<PlayerAppearance>();
        Wire(player.playerAppearance);
        BootScene.Wake(player);
        return player;
    }

    /// <summary>Fills each serialized engine reference a script leaves empty (animators, buttons,
    /// sliders, texts, materials) with a new child object or value, as its scene would.</summary>
    static void Wire(Component script)
    {
        for (Type t = script.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                Type type = f.FieldType;
                if (f.GetValue(script) != null || !(f.IsPublic || f.IsDefined(typeof(SerializeField))) || type.IsAbstract
                    || type.Assembly != typeof(GameObject).Assembly)
                    continue;
                if (type == typeof(Material))
                    f.SetValue(script, new Material());
                else if (type == typeof(GameObject))
                    f.SetValue(script, BootScene.Child(script.gameObject, f.Name));
                else if (type == typeof(Transform))
                    f.SetValue(script, BootScene.Child(script.gameObject, f.Name).transform);
                else if (typeof(Component).IsAssignableFrom(type))
                    f.SetValue(script, BootScene.Child(script.gameObject, f.Name).AddComponent(type));
            }
        }
    }

    /// <summary>The screen pixel of a world point, through the level's camera.</summary>
    public Vector2 ScreenPoint(Vector3 world)
    {
        Vector3 viewport = camera.WorldToViewportPoint(world);
        return new Vector2(viewport.x * Screen.width, viewport.y * Screen.height);
    }
}
