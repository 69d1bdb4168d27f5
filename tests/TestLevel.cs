using System;
using System.Collections.Generic;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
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
        BootScene.SetField(cameraUI, "cameraMaster", CameraMaster.Instance);
        cameraUI.chatBubblePool = Followers(cameraUI.gameObject, "ChatBubble", bubble => bubble.animator = bubble.gameObject.AddComponent<Animator>());
        cameraUI.demoPopUp.gameObject.AddComponent<CameraLevelPanel>();
        // A closed dropdown holds four parts; an open one adds its list
        foreach (string name in new[] { "resolutionDropdown", "qualityDropdown", "languageDropdown" })
        {
            GameObject dropdown = Wired<TMP_Dropdown>(cameraUI, name).gameObject;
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

    /// <summary>A tile whose top is at y = 0 on the waypoint layer.</summary>
    public static Waypoint Tile(int x, int z)
    {
        Waypoint tile = BootScene.Inactive<Waypoint>("Tile " + x + "," + z);
        tile.gameObject.layer = BootScene.WaypointLayer;
        tile.transform.position = new Vector3(x, 0f, z);
        BoxCollider box = tile.gameObject.AddComponent<BoxCollider>();
        box.center = new Vector3(0f, -0.1f, 0f);
        box.size = new Vector3(1f, 0.2f, 1f);
        tile.gameObject.AddComponent<WaypointGlobals>();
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

    /// <summary>The T on the child that Wire made for a script's serialized field of that name.</summary>
    public static T Wired<T>(Component script, string field) where T : Component
    {
        foreach (Transform child in script.transform)
        {
            if (child.gameObject.name == field)
                return child.GetComponent<T>();
        }
        return null;
    }

    /// <summary>The screen pixel of a world point, through the level's camera.</summary>
    public Vector2 ScreenPoint(Vector3 world)
    {
        Vector3 viewport = camera.WorldToViewportPoint(world);
        return new Vector2(viewport.x * Screen.width, viewport.y * Screen.height);
    }
}
