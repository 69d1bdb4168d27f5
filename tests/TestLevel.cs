using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Rendering.PostProcessing;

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
        return Build(tileSpots, spawns, null);
    }

    /// <summary>As above; once the tiles stand, later builds the checkpoints after the first (by default
    /// one plain checkpoint).</summary>
    public static TestLevel Build(IEnumerable<(int x, int z)> tileSpots, (int x, int z)[] spawns, Func<TestLevel, Checkpoint[]> later)
    {
        BootScene.Managers();
        GameManager.Instance.loadedWorld = 1;
        GameManager.Instance.loadedLevel = 1;
        GameManager.Instance.CurrentCheckpoint = 1;
        return Scene(tileSpots, spawns, later);
    }

    /// <summary>The level's own objects, for the level GameManager has loaded (the managers persist).</summary>
    public static TestLevel Scene(IEnumerable<(int x, int z)> tileSpots, (int x, int z)[] spawns, Func<TestLevel, Checkpoint[]> later = null)
    {
        var level = new TestLevel();
        BootScene.Wake(BootScene.Colors());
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
        Checkpoint[] next = later == null ? new[] { NewCheckpoint("Checkpoint 1", new Waypoint[0]) } : later(level);
        CheckpointManager checkpointManager = BootScene.Inactive<CheckpointManager>("CheckpointManager");
        checkpointManager.checkpoints = new[] { start }.Concat(next).ToArray();
        BootScene.Wake(checkpointManager);
        foreach (Checkpoint checkpoint in checkpointManager.checkpoints)
            BootScene.Wake(checkpoint);

        for (int n = 1; n <= 3; n++)
            level.players[n] = NewPlayer(n);
        PlayerManager.Instance.player = level.players;

        level.camera = CameraRig(checkpointManager.checkpoints.Length + 1);
        new GameObject("EventSystem").AddComponent<EventSystem>();

        CameraUI cameraUI = BootScene.Inactive<CameraUI>("CameraUI");
        // The quality dropdown holds its four levels and a label showing the current one
        TMP_Dropdown qualityDropdown = BootScene.Child(cameraUI.gameObject, "qualityDropdown").AddComponent<TMP_Dropdown>();
        qualityDropdown.options.AddRange(new[] { "Low", "Medium", "High", "Ultra" });
        BootScene.SetField(cameraUI, "qualityDropdown", qualityDropdown);
        BootScene.SetField(cameraUI, "qualityText", BootScene.Text(BootScene.Child(qualityDropdown.gameObject, "Label"), "CurrentQuality"));
        Wire(cameraUI);
        cameraUI.demoPopUp.gameObject.AddComponent<CameraLevelPanel>();
        BootScene.SetField(cameraUI, "cameraMaster", CameraMaster.Instance);
        cameraUI.undoButton.onClick.AddListener(cameraUI.LoadRestorePoint);
        GameObject collectable = BootScene.Child(cameraUI.gameObject, "Collectable");
        collectable.AddComponent<Animator>();
        cameraUI.inGameCollectables = new[] { collectable.AddComponent<UI_Collectable>() };
        cameraUI.doorGlows = Followers(cameraUI.gameObject, "DoorGlow", glow => BootScene.Child(glow.gameObject, "Image").AddComponent<Image>());
        cameraUI.chatBubblePool = Followers(cameraUI.gameObject, "ChatBubble", bubble => bubble.animator = bubble.gameObject.AddComponent<Animator>());
        // A closed dropdown holds four parts; an open one adds its list
        foreach (string name in new[] { "resolutionDropdown", "qualityDropdown", "languageDropdown" })
        {
            GameObject dropdown = cameraUI.Part<TMP_Dropdown>(name).gameObject;
            while (dropdown.transform.childCount < 4)
                BootScene.Child(dropdown, "Part");
        }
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
            viewpoint.translationEase = viewpoint.rotationEase = Linear();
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
        mainCamera.AddComponent<PostProcessVolume>().sharedProfile = new PostProcessProfile();
        mainCamera.GetComponent<PostProcessVolume>().sharedProfile.AddSettings<DepthOfField>();
        mainCamera.AddComponent<AutoDOF>();
        Wire(rig);
        BootScene.Wake(rig);
        return rig.MainCamera;
    }

    /// <summary>A pool of CameraUI's: copies of a prefab whose UIFollowObject (given its parts) pins it
    /// over a world object.</summary>
    static ObjectPooler Followers(GameObject ui, string name, Action<UIFollowObject> parts)
    {
        var prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        GameObject prefab = BootScene.Child(prefabs, name);
        prefab.AddComponent<RectTransform>();
        parts(prefab.AddComponent<UIFollowObject>());
        ObjectPooler pool = BootScene.Child(ui, name + "s").AddComponent<ObjectPooler>();
        pool.pooledObject = prefab;
        return pool;
    }

    /// <summary>A message of the level's UI, shown through CameraUI's queue.</summary>
    public static UIMessage Message(UIMessage.MessageTypes type, string key)
    {
        UIMessage message = new GameObject("Message " + key).AddComponent<UIMessage>();
        message.messageType = type;
        message.messageKey = key;
        return message;
    }

    /// <summary>A tutorial helper, hidden until its message shows it.</summary>
    public static TutorialMessage Tutorial(UIMessage message)
    {
        GameObject helper = BootScene.Child(message.gameObject, "Tutorial");
        helper.AddComponent<Animator>();
        helper.SetActive(false);
        return message.tutorialMessage = helper.AddComponent<TutorialMessage>();
    }

    /// <summary>Tile spots x 0..4 on rows z 0 to rows - 1, and the extra spots.</summary>
    public static List<(int x, int z)> Rows(int rows, params (int x, int z)[] extra)
    {
        var spots = new List<(int x, int z)>(extra);
        for (int x = 0; x <= 4; x++)
        {
            for (int z = 0; z < rows; z++)
                spots.Add((x, z));
        }
        return spots;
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

    /// <summary>An InputSwap whose objects, one per input method in the enum's order, are each shown
    /// for their own method and hidden for the others.</summary>
    public static GameObject[] InputSwap()
    {
        InputSwap swap = BootScene.Inactive<InputSwap>("InputSwap");
        var shown = new GameObject[4];
        for (int i = 0; i < shown.Length; i++)
            shown[i] = BootScene.Child(swap.gameObject, ((GameManager.InputMethods)i).ToString());
        foreach (GameObject own in shown)
        {
            BootScene.SetField(swap, own.name.ToLower() + "Show", new[] { own });
            BootScene.SetField(swap, own.name.ToLower() + "Hide", Array.FindAll(shown, other => other != own));
        }
        BootScene.Wake(swap);
        return shown;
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

    /// <summary>A clip's event, sent to the character's animated model (the grandchild holding
    /// PlayerAnimationEvents, made third child of Movement by NewPlayer).</summary>
    public static void AnimationEvent(Player player, string name)
    {
        player.playerMovement.GetChild(2).gameObject.SendMessage(name);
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

    /// <summary>Plain checkpoints after the first, for a level that goes on further.</summary>
    public static Checkpoint[] Checkpoints(int count)
    {
        return Enumerable.Range(1, count).Select(i => NewCheckpoint("Checkpoint " + i, new Waypoint[0])).ToArray();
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
    /// sliders, texts, localized texts, materials) with a new child object or value, as its scene would.</summary>
    public static void Wire(Component script)
    {
        for (Type t = script.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                Type type = f.FieldType;
                if (f.GetValue(script) != null || !(f.IsPublic || f.IsDefined(typeof(SerializeField))) || type.IsAbstract
                    || type.Assembly != typeof(GameObject).Assembly && type != typeof(StringReplace))
                    continue;
                if (type == typeof(Material))
                    f.SetValue(script, new Material());
                else if (type == typeof(GameObject))
                    f.SetValue(script, BootScene.Child(script.gameObject, f.Name));
                else if (type == typeof(Transform))
                    f.SetValue(script, BootScene.Child(script.gameObject, f.Name).transform);
                else if (type == typeof(StringReplace))
                    f.SetValue(script, BootScene.Text(BootScene.Child(script.gameObject, f.Name), ""));
                else if (typeof(Component).IsAssignableFrom(type))
                    f.SetValue(script, BootScene.Child(script.gameObject, f.Name).AddComponent(type));
            }
        }
    }

    public static readonly (int x, int z)[] Row = { (0, 0), (1, 0), (2, 0) };

    /// <summary>Names the game's scenes (BootScene.AddScenes), each level scene holding a level of three
    /// tiles in a row with a character on each (handed to built; any other scene's name to other),
    /// then starts the boot managers in the given mode and loads the given level at its first checkpoint.</summary>
    public static void LoadLevelScene(int world, int levelNumber, Action<TestLevel> built,
        GameManager.GameModes mode = GameManager.GameModes.Normal, Action<string> other = null)
    {
        BootScene.AddScenes(name =>
        {
            if (name.StartsWith("Level") && name.Contains("_"))
                built(Scene(Row, Row));
            else
                other?.Invoke(name);
        });
        BootScene.Managers(mode);
        StartLevel(world, levelNumber);
    }

    /// <summary>Loads the given level's scene at its first checkpoint, the managers already running.</summary>
    public static void StartLevel(int world, int levelNumber)
    {
        GameManager.Instance.loadedWorld = world;
        GameManager.Instance.loadedLevel = levelNumber;
        GameManager.Instance.CurrentCheckpoint = 1;
        SceneManager.LoadScene("Level" + world + "_" + levelNumber);
        Application.Step(1f / 60f);
    }

    /// <summary>An animation event of the level-end popup's clip, sent on the animated object as the clip would.</summary>
    public static void PanelEvent(string name)
    {
        CameraUI.Instance.demoPopUp.gameObject.SendMessage(name);
    }

    /// <summary>A curve from 0 to 1 over 0..1, as the scene keys a lerp, ease or gear curve.</summary>
    public static AnimationCurve Linear()
    {
        return new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
    }

    /// <summary>A checkpoint's ground button of the given kind under parent, pressed on tile by its
    /// character (0: any).</summary>
    static T Button<T>(GameObject parent, Waypoint tile, int player, Checkpoint checkpoint) where T : GroundButton
    {
        return Button<T>(tile, button =>
        {
            button.transform.SetParent(parent.transform);
            button.player = player;
            button.myCheckpoint = checkpoint;
        });
    }

    /// <summary>A rune checkpoint on three tiles, one per character in order: each tile's button opens
    /// its character's rune, which flies one unit along z once the checkpoint is solved.</summary>
    public CheckpointRunes RuneCheckpoint(string name, params (int x, int z)[] spots)
    {
        CheckpointRunes checkpoint = BootScene.Inactive<CheckpointRunes>(name);
        checkpoint.checkpointMode = Checkpoint.CheckpointModes.runes;
        checkpoint.CheckpointRunes = checkpoint;
        checkpoint.waypoints = new Waypoint[3];
        checkpoint.runes = new Rune[3];
        for (int n = 1; n <= 3; n++)
        {
            Waypoint tile = checkpoint.waypoints[n - 1] = tiles[spots[n - 1]];
            tile.globals.playerSpecificTile = n;
            GroundButtonCheckpoint button = Button<GroundButtonCheckpoint>(tile.gameObject, tile, n, checkpoint);
            button.buttonCheckpoint = button;
            Rune rune = button.rune = checkpoint.runes[n - 1] = BootScene.Child(checkpoint.gameObject, "Rune").AddComponent<Rune>();
            rune.player = n;
            rune.myButton = button;
            rune.myWaypoint = tile;
            rune.x = rune.y = rune.z = rune.rotate = Linear();
            rune.transform.position = tile.transform.position + new Vector3(0f, 1f, 0.5f);
            BootScene.Child(BootScene.Child(rune.gameObject, "Model"), "Spinner");
            rune.runeTarget = BootScene.Child(checkpoint.gameObject, "RuneTarget").transform;
            rune.runeTarget.position = rune.transform.position + Vector3.forward;
            Wire(rune);
        }
        return checkpoint;
    }

    /// <summary>The exit door's checkpoint on three door tiles, whose buttons (for any character) sit
    /// under its Door.</summary>
    public CheckpointDoor DoorCheckpoint(params (int x, int z)[] spots)
    {
        CheckpointDoor checkpoint = BootScene.Inactive<CheckpointDoor>("Door");
        checkpoint.checkpointMode = Checkpoint.CheckpointModes.exitDoor;
        checkpoint.waypoints = new Waypoint[3];
        for (int i = 0; i < 3; i++)
        {
            Waypoint tile = checkpoint.waypoints[i] = tiles[spots[i]];
            tile.tileOption = Waypoint.TileType.DoorButton;
            GroundButtonDoor button = Button<GroundButtonDoor>(checkpoint.gameObject, tile, 0, checkpoint);
            button.buttonDoor = button;
            button.innerLine = BootScene.Child(button.gameObject, "InnerLine").AddComponent<LineRenderer>();
        }
        checkpoint.gameObject.AddComponent<Animator>();
        Wire(checkpoint.gameObject.AddComponent<Door>());
        return checkpoint;
    }

    /// <summary>
    /// A door piece lying at a point under the door, pressed by the character on tile: a T with three
    /// channels, each with a trigger box tagged "DoorConnector" at every local point given for it on the
    /// piece's turning part. A source (which does not turn) holds its stone's power in its first channel.
    /// </summary>
    public static DoorPiece NewDoorPiece(Door door, Waypoint tile, Vector3 position, bool source, params Vector3[][] channels)
    {
        GameObject go = BootScene.Child(door.gameObject, "DoorPiece");
        go.transform.position = position;
        go.AddComponent<BoxCollider>().size = new Vector3(0.9f, 0.2f, 0.9f);
        DoorPiece piece = go.AddComponent<DoorPiece>();
        piece.myWaypoint = tile;
        piece.piece = DoorPiece.Pieces.T;
        piece.canRotate = !source;
        piece.powerSource = source;
        piece.rotateCurve = Linear();
        GameObject turning = BootScene.Child(go, "Turning");
        turning.transform.localPosition = new Vector3(0f, 0f, 0f);
        piece.tPiece = new DoorPiece.Piece { channels = new DoorPiece.Channel[3] };
        for (int i = 0; i < 3; i++)
        {
            var connectors = new List<DoorConnector>();
            foreach (Vector3 point in i < channels.Length ? channels[i] : new Vector3[0])
            {
                GameObject connector = BootScene.Child(turning, "Connector");
                connector.tag = "DoorConnector";
                connector.transform.localPosition = point;
                BoxCollider box = connector.AddComponent<BoxCollider>();
                box.size = new Vector3(0.15f, 0.15f, 0.15f);
                box.isTrigger = true;
                connectors.Add(connector.AddComponent<DoorConnector>());
            }
            piece.tPiece.channels[i] = new DoorPiece.Channel { primaryFillObjects = new ChangeVertexColors[0], doorConnectors = connectors.ToArray() };
        }
        door.doorPieces = door.doorPieces.Concat(new[] { piece }).ToArray();
        return piece;
    }

    /// <summary>A breakable pot standing at a point, holding the current level's collectable ID and
    /// earning its achievement (NearSighted) when smashed.</summary>
    public static Breakable NewBreakable(Vector3 position, int id)
    {
        Breakable breakable = BootScene.Inactive<Breakable>("Breakable");
        breakable.transform.position = position;
        breakable.gameObject.AddComponent<BoxCollider>();
        breakable.hasCollectable = true;
        breakable.ID = id;
        BootScene.SetField(breakable, "triggersAchievement", true);
        BootScene.SetField(breakable, "smashSound", "event:/SFX/InGame/Smash");
        Wire(breakable);
        BootScene.Child(breakable.normalObject, "Model").AddComponent<MeshRenderer>();
        BootScene.Child(breakable.smashedObject, "Piece").AddComponent<MeshRenderer>();
        breakable.smashedObject.SetActive(false);
        BootScene.Wake(breakable);
        return breakable;
    }

    /// <summary>A laser platform tile that only the given character may cross, opened for it by the
    /// next checkpoint.</summary>
    public LaserPlatform NewLaserPlatform(int x, int z, int player)
    {
        LaserPlatform platform = Tile<LaserPlatform>(x, z);
        tiles[(x, z)] = platform;
        platform.tileOption = Waypoint.TileType.LaserBridge;
        platform.globals.playerSpecificTile = player;
        platform.myCheckpoint = CheckpointManager.Instance.NextCheckpoint;
        BootScene.Child(platform.gameObject, "Beam");
        BootScene.SetField(platform, "master", new GameObject("Lasers").transform);
        BootScene.SetField(platform, "particles", platform.gameObject.AddComponent<ParticleSystem>());
        Wire(platform);
        return platform;
    }

    /// <summary>A laser bridge's beam in a character's colour.</summary>
    public static LaserBridge NewLaserBridge(int player)
    {
        LaserBridge bridge = BootScene.Inactive<LaserBridge>("LaserBridge");
        bridge.player = player;
        bridge.gameObject.AddComponent<Animator>();
        bridge.gameObject.AddComponent<LineRenderer>();
        BootScene.Wake(bridge);
        return bridge;
    }

    /// <summary>Makes a tile a bridge that collapses under a character crossing between two of its
    /// neighbours.</summary>
    public void NewCollapseBridge((int x, int z) spot, (int x, int z) start, (int x, int z) end)
    {
        Waypoint tile = tiles[spot];
        tile.tileOption = Waypoint.TileType.CollapseBridge;
        tile.activatedAnimator = BootScene.Child(tile.gameObject, "Planks").AddComponent<Animator>();
        CollapseBridge bridge = new GameObject("CollapseBridge").AddComponent<CollapseBridge>();
        bridge.waypointStart = tiles[start];
        bridge.waypointEnd = tiles[end];
        tile.transform.SetParent(bridge.transform);
    }

    /// <summary>Clicks an object's screen pixel through InputHelper's mouse.</summary>
    public void Click(Component target)
    {
        InputHelper.Instance.mouse.screenPosition = ScreenPoint(target.transform.position);
        Press("MouseLeftButton", Rewired.ControllerType.Mouse);
    }

    /// <summary>Holds a Rewired action down for a frame, then lets it go for a frame.</summary>
    public static void Press(string action, Rewired.ControllerType device)
    {
        Rewired.Player input = Rewired.ReInput.players.GetPlayer(0);
        input.SetButton(action, true, device);
        Application.Step(1f / 60f);
        input.SetButton(action, false, device);
        Application.Step(1f / 60f);
    }

    /// <summary>Switches to a character by a click on its tile, then clicks its way to a tile.</summary>
    public void Move(int player, (int x, int z) to)
    {
        Click(players[player].currentWaypoint);
        Click(tiles[to]);
        Walk(players[player]);
    }

    /// <summary>How many times an FMOD event was started.</summary>
    public static int Played(string path)
    {
        return FMODUnity.RuntimeManager.CreatedInstances.Count(e => e.path == path && e.isStarted);
    }

    /// <summary>The screen pixel of a world point, through the level's camera.</summary>
    public Vector2 ScreenPoint(Vector3 world)
    {
        Vector3 viewport = camera.WorldToViewportPoint(world);
        return new Vector2(viewport.x * Screen.width, viewport.y * Screen.height);
    }
}
