using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Persistent singleton created by ResetManager from its InputManager prefab. It turns taps, clicks
/// and gamepad presses into moves, switches and zooms, and holds the screen fade, the Rewired
/// mouse, the achievement popup and the quality notice.
/// </summary>
public class InputHelper : MonoBehaviour
{
    public static InputHelper Instance;

    // Triggers FadeOut, FadeOutQuick and FadeOutSlow cover the screen before a scene change
    public Animator FadeAnimator;
    public Rewired.Components.PlayerMouse mouse;

    [Header("Achievement Popup")]
    [SerializeField]
    Animator achievementAnimator;
    [SerializeField]
    Image achievementImage;
    [SerializeField]
    StringReplace achievementName;

    [Header("Quality Notice")]
    [SerializeField]
    Animator qualityNoticeAnimator;
    [SerializeField]
    StringReplace qualityNoticeText;

    //Input
    Rewired.Player rewiredPlayer;
    // A gamepad push moves the walk target once, until the stick returns to rest
    bool directionHeld;
    bool wheelZooming;
    bool pinching;
    float pinchDistance;
    Vector2 pinchCenter;

    /// <summary>
    /// The mouse and touch steer a cursor; the keyboard and gamepad steer selections.
    /// </summary>
    public bool UsingCursor
    {
        get
        {
            return GameManager.Instance.InputMethod == GameManager.InputMethods.Mouse ||
                GameManager.Instance.InputMethod == GameManager.InputMethods.Touch;
        }
    }
    // Last frame's UsingCursor, so others can detect a change this frame.
    public bool UsingCursorDelta
    {
        get
        {
            return GameManager.Instance.InputMethodDelta == GameManager.InputMethods.Mouse ||
                GameManager.Instance.InputMethodDelta == GameManager.InputMethods.Touch;
        }
    }

    void Awake()
    {
        // The first instance is detached from its parent so DontDestroyOnLoad can apply to it.
        // Later duplicates destroy themselves.
        if (Instance == null)
        {
            transform.SetParent(null);
            DontDestroyOnLoad(gameObject);
            Instance = this;

            ResetSettings();
        }
        else
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Called by ResetManager at the start of each scene after the first.
    /// </summary>
    public void ResetSettings()
    {
        rewiredPlayer = Rewired.ReInput.players.GetPlayer(0);
        directionHeld = false;
        wheelZooming = false;
        pinching = false;
    }

    void Update()
    {
        // Play input only counts in game, while unpaused and with the players present, and not
        // while CameraUI holds it back (a menu is open or has just closed)
        if (GameManager.Instance.GameState != GameManager.GameStates.InGame || GameManager.Instance.Pause || PlayerManager.Instance == null
            || (CameraUI.Instance != null && !CameraUI.Instance.AllowInGameInput))
        {
            return;
        }

        PointerInput();

        if (!UsingCursor)
        {
            GamepadInput();
        }

        if (CameraMaster.Instance != null)
        {
            ZoomInput();
        }
    }

    void PointerInput()
    {
        if (rewiredPlayer.GetButtonDown("MouseLeftButton"))
        {
            Tap(mouse.screenPosition);
        }
        else if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began)
        {
            Tap(Input.GetTouch(0).position);
        }
    }

    /// <summary>
    /// What a tap or click does depends on PlayerManager's input mode: turn a door piece, break a
    /// breakable, switch to the character resting on a tile, or walk the active one there.
    /// </summary>
    void Tap(Vector2 screenPosition)
    {
        PlayerManager playerManager = PlayerManager.Instance;
        Ray ray = Camera.main.ScreenPointToRay(screenPosition);
        RaycastHit hit;

        if (playerManager.inputMode == PlayerManager.InputModes.door)
        {
            if (Physics.Raycast(ray, out hit, 300))
            {
                // The collider may sit on a child of the door piece
                for (Transform t = hit.collider.transform; t != null; t = t.parent)
                {
                    DoorPiece doorPiece = t.GetComponent<DoorPiece>();
                    if (doorPiece != null)
                    {
                        doorPiece.RotatePiece(true);
                        break;
                    }
                }
            }
        }
        else if (playerManager.inputMode == PlayerManager.InputModes.normal || playerManager.inputMode == PlayerManager.InputModes.justBreakables)
        {
            Breakable breakable = null;
            if (Physics.Raycast(ray, out hit, 300))
            {
                breakable = hit.collider.GetComponent<Breakable>();
            }

            if (breakable != null && !breakable.Broken)
            {
                breakable.Broken = true;
            }
            else if (playerManager.inputMode == PlayerManager.InputModes.normal && Physics.Raycast(ray, out hit, 300, Pathfinder.Instance.waypointMask))
            {
                Waypoint waypoint = hit.collider.GetComponent<Waypoint>();
                // As WalkTarget does, a portal tile stands for the parent waypoint of its linked waypoint
                if (waypoint.tileOption == Waypoint.TileType.Portal)
                {
                    waypoint = waypoint.linkedWaypoint.transform.parent.GetComponent<Waypoint>();
                }
                int playerOnTile = waypoint.globals.PlayerUsing;

                if (playerOnTile != 0 && playerOnTile != playerManager.activePlayer && playerManager.popup_canSwitchPlayers == Players.All)
                {
                    playerManager.SwitchPlayer(playerOnTile, true, false);
                }
                else if (playerManager.checkpoint_canMovePlayers && playerManager.popup_canMovePlayers && waypoint != playerManager.ActivePlayer.currentWaypoint)
                {
                    playerManager.ActivePlayer.PathRequest(waypoint, true);
                }
            }
        }
    }

    void GamepadInput()
    {
        PlayerManager playerManager = PlayerManager.Instance;

        float horizontal = rewiredPlayer.GetAxis("UIHorizontal");
        float vertical = rewiredPlayer.GetAxis("UIVertical");
        if (Mathf.Abs(horizontal) > 0.5f || Mathf.Abs(vertical) > 0.5f)
        {
            if (!directionHeld)
            {
                directionHeld = true;
                playerManager.ActivePlayer.walkTarget.MoveTarget(new Vector2(horizontal, vertical));
            }
        }
        else
        {
            directionHeld = false;
        }

        // Gated as a tap's walk is, while a message or the checkpoint holds the characters
        if (rewiredPlayer.GetButtonDown("UISubmit") && playerManager.checkpoint_canMovePlayers && playerManager.popup_canMovePlayers)
        {
            playerManager.ActivePlayer.walkTarget.ConfirmTarget();
        }

        // Characters are numbered 1 to 3, and the tabs wrap around
        if (playerManager.popup_canSwitchPlayers == Players.All)
        {
            int nextPlayer = playerManager.activePlayer;
            if (rewiredPlayer.GetButtonDown("UITabLeft"))
            {
                nextPlayer--;
            }
            else if (rewiredPlayer.GetButtonDown("UITabRight"))
            {
                nextPlayer++;
            }

            if (nextPlayer < 1)
            {
                nextPlayer = 3;
            }
            else if (nextPlayer > 3)
            {
                nextPlayer = 1;
            }

            if (nextPlayer != playerManager.activePlayer)
            {
                playerManager.SwitchPlayer(nextPlayer, true, false);
            }
        }
    }

    /// <summary>
    /// The mouse wheel and a two-finger pinch zoom and pan the camera; each gesture is released
    /// once it ends. Touch movement is measured in screen heights.
    /// </summary>
    void ZoomInput()
    {
        float wheel = rewiredPlayer.GetAxis("MouseWheel");
        if (wheel != 0.0f)
        {
            wheelZooming = true;
            CameraMaster.Instance.PanZoom(wheel, mouse.screenPosition, new Vector2(0, 0));
        }
        else if (wheelZooming)
        {
            wheelZooming = false;
            CameraMaster.Instance.PanZoomRelease(false, 0.5f);
        }

        if (Input.touchCount == 2)
        {
            Vector2 first = Input.GetTouch(0).position;
            Vector2 second = Input.GetTouch(1).position;
            float distance = Vector3.Distance(first, second);
            Vector2 center = new Vector2((first.x + second.x) * 0.5f, (first.y + second.y) * 0.5f);
            if (pinching)
            {
                float zoom = (distance - pinchDistance) / Screen.height;
                Vector2 pan = new Vector2((pinchCenter.x - center.x) / Screen.height, (pinchCenter.y - center.y) / Screen.height);
                CameraMaster.Instance.PanZoom(zoom, center, pan);
            }
            pinching = true;
            pinchDistance = distance;
            pinchCenter = center;
        }
        else if (pinching)
        {
            pinching = false;
            CameraMaster.Instance.PanZoomRelease(false, 0.5f);
        }

        // MouseX turns the camera while a gamepad is in use
        if (GameManager.Instance.InputMethod == GameManager.InputMethods.Gamepad)
        {
            CameraMaster.Instance.RotateCamera = rewiredPlayer.GetAxis("MouseX");
        }
    }

    /// <summary>
    /// Fills the popup the way the main menu's achievement panel is filled, then plays it.
    /// </summary>
    public void ShowAchievementUnlock(int ID)
    {
        achievementImage.sprite = AchievementManager.Instance.Achievements[ID].Sprite;
        achievementName.key = "achievement_" + ((ID < 10) ? "0" : "") + ID + "_name";
        achievementName.SwitchText(LanguageManager.Instance.currentLanguage);
        achievementAnimator.SetTrigger("Show");
    }

    /// <summary>
    /// Tells the player the quality was lowered; the notice's text uses the key "CurrentQuality".
    /// </summary>
    public void IssueQualityNotice()
    {
        qualityNoticeText.SwitchText(LanguageManager.Instance.currentLanguage);
        qualityNoticeAnimator.SetTrigger("Show");
    }
}
