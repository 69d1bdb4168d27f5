/*
 * Persistent singleton that holds game mode and state, user settings saved to PlayerPrefs,
 * detection of the current input method, and the flow between levels. Awake loads or picks
 * settings and applies them to the screen and quality level. Each frame, Update runs debug keys,
 * samples framerate to lower quality and resolution automatically, and works out whether touch,
 * gamepad, mouse or keyboard was used last. The level methods stop the current level, record
 * progress in LevelManager, and load the next scene. Most property setters write their value to
 * PlayerPrefs as well as to the field.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Sirenix.OdinInspector;
using System.Collections.Generic;
using TMPro;

public class GameManager : MonoBehaviour
{
    public enum GameModes
    {
        Normal, Exhibitor, Demo,
    }

    public enum GameStates
    {
        MainMenu, InGame, Intro, Outro, Credits, Gold, SplashScreen
    }

    public enum InputMethods
    {
        Mouse, Keyboard, Touch, Gamepad
    }

    [SerializeField]
    GameModes gameMode = GameModes.Normal;
    [SerializeField, ReadOnly]
    GameStates gameState;
    [SerializeField, ReadOnly]
    InputMethods inputMethod;
    /// <summary>
    /// Holds the input method from the previous frame; Update copies it before detecting anew, so
    /// InputMethod differing from InputMethodDelta means the method changed this frame.
    /// </summary>
    [ReadOnly]
    InputMethods inputMethodDelta;

    public GameModes GameMode { get { return gameMode; } }

    //Expo Mode
    int maxExpoLevel = 3;
    int currentMaxExpoLevel = 2;
    /// <summary>
    /// Values above maxExpoLevel wrap back to 1 instead of clamping; with maxExpoLevel 3, setting 4
    /// stores 1 and setting 3 stores 3.
    /// </summary>
    public int MaxExpoLevel
    {
        get
        {
            return currentMaxExpoLevel;
        }
        set
        {
            if (value > maxExpoLevel)
            {
                currentMaxExpoLevel = 1;
            }
            else
            {
                currentMaxExpoLevel = value;
            }
        }
    }

    //For input switching
    Vector3 mousePositionDelta;

    public static GameManager Instance;

    public GameStates GameState
    {
        get
        {
            return gameState;
        }
        set
        {
            gameState = value;
        }
    }
    public InputMethods InputMethod { get { return inputMethod; } }
    public InputMethods InputMethodDelta { get { return inputMethodDelta; } }

    [Header("Developer Options")]
    public bool useWalkTargets = true;
    public bool useLevelFadeIn = true;
    public bool useCharacterHighlighting = true;
    public bool useCharacterFakeLighting = true;

    //Level save states
    public int loadedLevel;
    public int loadedWorld;
    /// <summary>
    /// Adds the MaxLevel of every world before the loaded one to the level number; in world 3,
    /// level 2, with worlds of 10 and 12 levels, this gives 24. Worlds are counted from 1, so world
    /// w is WorldList[w - 1].
    /// </summary>
    public int loadedTotalLevel 
    {
        get 
        {
            int totalLevel = loadedLevel;
            for (int w = 1; w < loadedWorld; w++)
            {
                totalLevel += LevelManager.Instance.WorldList[w - 1].MaxLevel;
            }
            return totalLevel;
        }
    }
    public int CurrentCheckpoint = 0;

    //Dialogue
    bool dialogue = true;
    /// <summary>
    /// Each settings setter below saves 1 or 0 under its own PlayerPrefs key so Awake can restore
    /// the value on the next run.
    /// </summary>
    public bool Dialogue
    {
        get { return dialogue; }
        set
        {
            dialogue = value;
            if (dialogue)
                PlayerPrefs.SetInt("Dialogue", 1);
            else
                PlayerPrefs.SetInt("Dialogue", 0);
        }
    }

    //FullScreen
    bool fullScreen = true;
    public bool FullScreen
    {
        get
        {
            return fullScreen;
        }
        set
        {
            fullScreen = value;
            if (value)
                PlayerPrefs.SetInt("FullScreen", 1);
            else
                PlayerPrefs.SetInt("FullScreen", 0);

            Screen.fullScreen = value;
        }
    }

    //Invert Mouse
    bool invert = false;
    public bool Invert
    {
        get
        {
            return invert;
        }
        set
        {
            invert = value;
            if (value)
                PlayerPrefs.SetInt("Invert", 1);
            else
                PlayerPrefs.SetInt("Invert", 0);
        }
    }

    //Resolution Settings
    Resolution[] resolutions;
    int resolution;
    /// <summary>
    /// Values past the end of the list are pulled down to the last entry; only the upper bound is
    /// checked. Any assignment counts as a user change and stops the automatic performance
    /// adjustment.
    /// </summary>
    public int Resolution
    {
        get
        {
            return resolution;
        }
        set
        {
            if (value >= resolutions.Length)
                value = resolutions.Length - 1;

            resolution = value;
            PlayerPrefs.SetInt("Resolution", value);

            Resolution r = resolutions[value];
            Screen.SetResolution(r.width, r.height, Screen.fullScreen);

            hasModifiedResolution = true;
        }
    }
    List<int> preferredResolutions;

    //Quality Settings
    int quality;
    /// <summary>
    /// Clamped to quality levels 0 through 3. Assigning it also sets hasModifiedQuality, so after
    /// any assignment, including the automatic ones, CheckForPoorPerformance stops adjusting.
    /// </summary>
    public int Quality
    {
        get
        {
            return quality;
        }
        set
        {
            if (value > 3)
            {
                value = 3;
            }
            else if (value < 0)
            {
                value = 0;
            }

            quality = value;
            QualitySettings.SetQualityLevel(value);
            PlayerPrefs.SetInt("Quality", value);
            SwitchQuality = true;
            hasModifiedQuality = true;
        }
    }
    /// <summary>
    /// Raised for one frame when quality changes and lowered again in LateUpdate, so other scripts
    /// can react during that frame's Update.
    /// </summary>
    public bool SwitchQuality;

    //Input
    Rewired.Player rewiredPlayer;

    /// <summary>
    /// Binds the Rewired player 0 used by Update's input detection; until this is called, only
    /// touch and mouse movement are detected.
    /// </summary>
    public void ResetGameManager()
    {
        rewiredPlayer = Rewired.ReInput.players.GetPlayer(0);
    }

    [SerializeField]
    bool pause = false;

    public bool useDefaultCursor;

    public bool ButtonsAlwaysOn;
    public bool TurnPlayersOffInstantly;

    [SerializeField, ReadOnly, ProgressBar(0, 2, 0.15f, 0.47f, 0.74f)]
    float cursorSpeed;
    public float CursorSpeed
    {
        get
        {
            return cursorSpeed;
        }
        set
        {
            PlayerPrefs.SetFloat("CursorSpeed", value);
            cursorSpeed = value;
        }
    }
    [SerializeField, ReadOnly]
    int mouseMoveCount = 0;

    [SerializeField, ReadOnly, ProgressBar(0, 1, 0.15f, 0.47f, 0.74f)]
    float cameraShake;
    public float CameraShake
    {
        get
        {
            return cameraShake;
        }
        set
        {
            PlayerPrefs.SetFloat("CameraShake", value);
            cameraShake = value;
        }
    }

    [Header("Steam Settings")]
    [SerializeField]
    bool DebugForSteam = false;
    int steam_unlockCounter;
    int steam_lockCounter;

    /// <summary>
    /// The first instance detaches itself to the scene root so DontDestroyOnLoad can keep it, and
    /// every later copy destroys itself.
    /// </summary>
    void Awake()
    {
        if (Instance == null)
        {
            transform.SetParent(null);

            DontDestroyOnLoad(gameObject);

            Instance = this;

            pause = false;
            if (!useDefaultCursor)
            {
                Cursor.visible = false;
            }

            //Cursor speed
            cursorSpeed = PlayerPrefs.GetFloat("CursorSpeed", 1.0f);
            //Camera shake
            cameraShake = PlayerPrefs.GetFloat("CameraShake", 1.0f);

            //Gamepad cursors
            if (Application.isEditor == true)
            {
                inputMethod = InputMethods.Gamepad;
            }
            else
            {
                inputMethod = InputMethods.Gamepad;
            }

            inputMethodDelta = inputMethod;
            mousePositionDelta = Input.mousePosition;

            // Exhibitor mode forces fixed settings instead of reading saved ones, and its setters
            // also overwrite the saved PlayerPrefs values.
            if (gameMode == GameModes.Exhibitor)
            {
                Dialogue = false;
                FullScreen = true;
                Invert = false;
            }
            else
            {
                //Dialogue
                if (PlayerPrefs.HasKey("Dialogue") == true)
                {
                    if (PlayerPrefs.GetInt("Dialogue") == 0)
                    {
                        Dialogue = false;
                    }
                    else
                    {
                        Dialogue = true;
                    }
                }
                else
                {
                    Dialogue = true;
                }

                //Fullscreen
                if (PlayerPrefs.HasKey("FullScreen") == true)
                {
                    if (PlayerPrefs.GetInt("FullScreen") == 0)
                    {
                        FullScreen = false;
                    }
                    else
                    {
                        FullScreen = true;
                    }
                }
                else
                {
                    FullScreen = true;
                }

                //Invert
                if (PlayerPrefs.HasKey("Invert") == true)
                {
                    if (PlayerPrefs.GetInt("Invert") == 0)
                    {
                        Invert = false;
                    }
                    else
                    {
                        Invert = true;
                    }
                }
                else
                {
                    Invert = false;
                }
            }

            //Get resolution from settings, else pick own
            resolutions = Screen.resolutions;

            // A saved index is applied only if it is inside the current list of supported modes;
            // otherwise the code picks a resolution as if nothing were saved.
            if (PlayerPrefs.HasKey("Resolution") == true)
            {
                resolution = PlayerPrefs.GetInt("Resolution");
                if (resolution >= 0 && resolution < resolutions.Length)
                {
                    hasModifiedResolution = true;
                    Resolution r = resolutions[resolution];
                    Screen.SetResolution(r.width, r.height, Screen.fullScreen);
                }
            }

            preferredResolutions = new List<int>();
            if (hasModifiedResolution == false)
            {
                // Starts at the last, usually highest, mode so that mode is kept when no entry
                // matches the current screen size.
                int currentResolutionIndex = resolutions.Length - 1;

                for (int i = 0; i < resolutions.Length; i++)
                {
                    float aspectRatio = (float)resolutions[i].width / (float)resolutions[i].height;
                    // Keeps wide modes with refresh above 40 Hz as fallbacks for the performance
                    // check; 1920x1080 has a ratio of about 1.78 and passes, while 1280x1024 at
                    // 1.25 does not.
                    if (aspectRatio > 1.75f && resolutions[i].refreshRate > 40)
                    {
                        preferredResolutions.Add(i);
                    }

                    if (resolutions[i].width == Screen.currentResolution.width)
                    {
                        if (resolutions[i].height == Screen.currentResolution.height)
                        {
                            currentResolutionIndex = i;
                        }
                    }
                }
                resolution = currentResolutionIndex;
            }

            //Get quality from settings, else pick own
            if (PlayerPrefs.HasKey("Quality") == true)
            {
                quality = PlayerPrefs.GetInt("Quality");
                // As with resolution, a saved quality level is honoured only when it lies in 0 to
                // 3; otherwise the current engine level is adopted.
                if (quality >= 0 && quality < 4)
                {
                    hasModifiedQuality = true;
                    QualitySettings.SetQualityLevel(quality);
                }
            }
            if (hasModifiedQuality == false)
            {
                quality = QualitySettings.GetQualityLevel();
            }
        }
        else
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Pausing freezes game time through timeScale 0 and pauses in-game audio; unpausing restores
    /// timeScale 1.
    /// </summary>
    public bool Pause
    {
        get { return pause; }
        set
        {
            if(value == true)
                Time.timeScale = 0.0f;
            else
                Time.timeScale = 1.0f;

            Instance.pause = value;
            AudioManager.Instance.PauseInGameAudio = value;
        }
    }

    bool hasModifiedQuality;
    bool hasModifiedResolution;
    float fps_refreshTime = 4.0f;
    int fps_frameCounter = 0;
    float fps_timeCounter = 0.0f;
    float fps_lastFramerate = 60.0f;
    int inGameCounter = 0;
    /// <summary>
    /// Runs only while the user has changed neither quality nor resolution and the game is not
    /// paused. Frames are counted over windows of about 4 seconds. At the end of each window the
    /// average framerate is computed and, if it is too low, quality and resolution are lowered.
    /// </summary>
    void CheckForPoorPerformance()
    {
        //Set the quality and rez ourselves if the user hasn't modified it themselves
        if(hasModifiedQuality == false && hasModifiedResolution == false && pause == false)
        {
            if (fps_timeCounter < fps_refreshTime)
            {
                fps_timeCounter += Time.deltaTime;
                fps_frameCounter++;
            }
            else
            {
                // Averages over the whole window; 36 frames in 4 seconds gives 9 fps, which falls
                // in the lowest tier below.
                fps_lastFramerate = (float)fps_frameCounter / fps_timeCounter;
                fps_frameCounter = 0;
                fps_timeCounter = 0.0f;

                if(gameState == GameStates.InGame)
                {
                    inGameCounter++;

                    // After more than 10 windows in a level, about 44 seconds, the current quality
                    // is assigned to itself, which marks it as modified and ends automatic
                    // adjustment.
                    if (inGameCounter > 10)
                    {
                        Quality = quality;
                    }
                }

                if(fps_lastFramerate < 10.0f)
                {
                    Quality = 0;

                    if (preferredResolutions.Count > 0)
                    {
                        // Picks the middle preferred mode. Mathf.RoundToInt rounds halves to even,
                        // so with 5 preferred modes 2.5 becomes index 2, and the Min keeps the
                        // index in range.
                        Resolution = preferredResolutions[Mathf.Min(Mathf.RoundToInt((float)preferredResolutions.Count * 0.5f), preferredResolutions.Count - 1)];
                    }
                    else
                    {
                        // With no preferred modes, the index is taken as half the full list
                        // length; the Resolution setter clamps it to the last entry.
                        Resolution = Mathf.RoundToInt((float)resolutions.Length * 0.5f);
                    }

                    InputHelper.Instance.IssueQualityNotice();
                }
                else if(fps_lastFramerate < 24.0f)
                {
                    Quality = 1;

                    if (preferredResolutions.Count > 0)
                    {
                        // The 24 fps tier keeps a larger mode at about 70% along the list; with 4
                        // preferred modes, 2.8 rounds to 3, which is also the last valid index.
                        Resolution = preferredResolutions[Mathf.Min(Mathf.RoundToInt((float)preferredResolutions.Count * 0.7f), preferredResolutions.Count - 1)];
                    }
                    else
                    {
                        Resolution = Mathf.RoundToInt((float)resolutions.Length * 0.7f);
                    }

                    InputHelper.Instance.IssueQualityNotice();
                }
            }
        }
    }

    void Update()
    {
        DebugInput();

        CheckForPoorPerformance();

        inputMethodDelta = inputMethod;

        // Touch takes priority: while any finger is down, the rest of the detection is skipped.
        if (Input.touchCount > 0)
        {
            mouseMoveCount = 0;
            inputMethod = InputMethods.Touch;

            //WakeUp the UI
            if (CameraUI.Instance != null)
            {
                CameraUI.Instance.Demo_WakeUp();
            }
        }
        else
        {
            //Check rewired first, then mouse movement
            if (rewiredPlayer != null)
            {
                // Any button or any of the four named axes counts as activity. The method is then
                // taken from the type of the last active controller, and any type that is neither
                // joystick nor mouse is treated as keyboard.
                if (rewiredPlayer.GetAnyButton() ||
                    rewiredPlayer.GetAxis("UIHorizontal") != 0.0f ||
                    rewiredPlayer.GetAxis("UIVertical") != 0.0f ||
                    rewiredPlayer.GetAxis("MouseX") != 0.0f ||
                    rewiredPlayer.GetAxis("MouseY") != 0.0f
                    )
                {
                    Rewired.Controller controller = Rewired.ReInput.controllers.GetLastActiveController();

                    if (controller.type == Rewired.ControllerType.Joystick)
                    {
                        inputMethod = InputMethods.Gamepad;
                    }
                    else if (controller.type == Rewired.ControllerType.Mouse)
                    {
                        inputMethod = InputMethods.Mouse;
                    }
                    else
                    {
                        inputMethod = InputMethods.Keyboard;
                    }

                    //WakeUp the UI
                    if (CameraUI.Instance != null)
                    {
                        CameraUI.Instance.Demo_WakeUp();
                    }
                }
            }

            //If the mouse ever moves on the screen
            Vector3 mousePosNow = Input.mousePosition;
            // Switching to mouse needs a jump of more than 15 pixels between frames on three such
            // frames (count above 2). Small jitter does not switch, and the count is reset when
            // touch is used or the switch happens.
            if (mousePosNow != mousePositionDelta)
            {
                if (InputMethod != InputMethods.Mouse)
                {
                    if (Vector3.Distance(mousePosNow, mousePositionDelta) > 15.0f)
                    {
                        mouseMoveCount++;
                        if (mouseMoveCount > 2)
                        {
                            inputMethod = InputMethods.Mouse;
                            mouseMoveCount = 0;

                            //WakeUp the UI
                            if (CameraUI.Instance != null)
                            {
                                CameraUI.Instance.Demo_WakeUp();
                            }
                        }
                    }
                }
            }
            // Stored every frame so the next frame measures movement since this one.
            mousePositionDelta = mousePosNow;
        }
    }

    /// <summary>
    /// Checkpoint 1 is set when restarting from the start; otherwise CurrentCheckpoint is kept, and
    /// the active scene is reloaded by name.
    /// </summary>
    public void RestartLevel(bool fromStart)
    {
        PlayerManager.Instance.StopLevel();

        if (fromStart)
        {
            Instance.CurrentCheckpoint = 1;
        }

        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    public void LoadMainMenu()
    {
        PlayerManager.Instance.StopLevel();

        // Records where the player was, including the checkpoint, in LevelManager before leaving,
        // then loads the scene at build index 1.
        LevelManager.Instance.LastLevelOpened = Instance.loadedLevel;
        LevelManager.Instance.LastWorldOpened = Instance.loadedWorld;
        LevelManager.Instance.CurrentLevel.CheckpointReached = Instance.CurrentCheckpoint;

        if (gameMode == GameModes.Exhibitor)
        {
            ResetExpoMode();
        }

        SceneManager.LoadScene(1);
    }


    public void LevelComplete()
    {
        PlayerManager.Instance.StopLevel();

        Instance.CurrentCheckpoint = 0;

        if (Instance.GameMode == GameModes.Exhibitor)
        {
            // In exhibitor mode, finishing the last allowed level ends the demo and resets the
            // level number to 1 instead of moving on.
            if (Instance.loadedLevel >= Instance.MaxExpoLevel)
            {
                LevelManager.Instance.CurrentLevel.complete = true;

                LevelManager.Instance.LastLevelOpened = 1;
                Instance.loadedLevel = 1;

                SceneManager.LoadScene("DemoEnd");
                return;
            }
        }

        // Same as loadedLevel < MaxLevel; in a world of 10 levels, level 9 loads scene "Level1_10"
        // in world 1, and level 10 takes the end-of-world branch.
        if (Instance.loadedLevel + 1 < (LevelManager.Instance.WorldList[Instance.loadedWorld - 1].MaxLevel + 1))
        {
            LevelManager.Instance.CurrentLevel.complete = true;

            Instance.loadedLevel++;
            LevelManager.Instance.LastLevelOpened = Instance.loadedLevel;
            LevelManager.Instance.SaveData();

            SceneManager.LoadScene("Level" + Instance.loadedWorld + "_" + Instance.loadedLevel);
        }
        else
        {
            LevelManager.Instance.CurrentLevel.complete = true;

            LevelManager.Instance.LastWorldOpened = Instance.loadedWorld;
            LevelManager.Instance.LastLevelOpened = Instance.loadedLevel;
            LevelManager.Instance.SaveData();

            AudioManager.Instance.StopCurrentSong(true);

            // World 1 leads to "Outro", world 2 to "Gold", and any other world back to
            // "LevelManager"; finishing world 3 also unlocks achievement 13 if it is not yet
            // unlocked.
            if (loadedWorld == 1)
            {
                SceneManager.LoadScene("Outro");
            }
            else if (loadedWorld == 2)
            {
                SceneManager.LoadScene("Gold");
            }
            else
            {
                if (loadedWorld == 3 && AchievementManager.Instance.AchievementUnlocked(13) == false)
                {
                    AchievementManager.Instance.UnlockAchievement(13, true, 1f, true);
                }

                SceneManager.LoadScene("LevelManager");
            }
        }
    }


    public void ResetExpoMode()
    {
        LanguageManager.Instance.SwitchLanguage(0);
        AudioManager.Instance.MusicVolume = 1.0f;
        AudioManager.Instance.SoundFXVolume = 1.0f;
        Instance.CursorSpeed = 1.0f;
        Instance.CameraShake = 1.0f;

        PlayerManager.Instance.gameObject.SetActive(false);
        // Starts at 1, so only players 1 to 3 get their colour profile reset and player 0's
        // profile stays as it was.
        for (int i = 1; i < 4; i++)
        {
            ColorManager.Instance.playerColors[i].ActiveProfile = 0;
        }

        LevelManager.Instance.ResetProgress();

        Instance.Dialogue = false;
    }

    /// <summary>
    /// Only active when DebugForSteam is set. F5 and F6 unlock or lock achievements one at a time,
    /// each with its own counter that wraps at the achievement count. F7 and F8 reset those
    /// counters to 0.
    /// </summary>
    void DebugInput()
    {
        if (DebugForSteam == true)
        {
            if (Input.GetKeyDown(KeyCode.F5))
            {
                //For testing acheivements
                if (SteamAchievements.Instance != null)
                {
                    Debug.Log("Unlocking achievement " + steam_unlockCounter);
                    AchievementManager.Instance.UnlockAchievement(steam_unlockCounter, true, 0.0f, true);
                    SteamAchievements.Instance.ReconcileWithSavedProfile();
                    steam_unlockCounter++;
                    if (steam_unlockCounter >= AchievementManager.Instance.Achievements.Count)
                    {
                        steam_unlockCounter = 0;
                    }
                }
            }

            if (Input.GetKeyDown(KeyCode.F6))
            {
                if (SteamAchievements.Instance != null)
                {
                    Debug.Log("Locking achievement " + steam_lockCounter);
                    AchievementManager.Instance.DEBUGLockAchievement(steam_lockCounter);
                    SteamAchievements.Instance.ReconcileWithSavedProfile();
                    steam_lockCounter++;
                    if (steam_lockCounter >= AchievementManager.Instance.Achievements.Count)
                    {
                        steam_lockCounter = 0;
                    }
                }
            }

            if (Input.GetKeyDown(KeyCode.F7))
            {
                if (SteamAchievements.Instance.gameObject.activeSelf)
                {
                    steam_unlockCounter = 0;
                    Debug.Log("Resetting unlock!");
                }
            }

            if (Input.GetKeyDown(KeyCode.F8))
            {
                if (SteamAchievements.Instance.gameObject.activeSelf)
                {
                    steam_lockCounter = 0;
                    Debug.Log("Resetting lock!");
                }
            }
        }
    }


    void LateUpdate()
    {
        if (SwitchQuality)
        {
            SwitchQuality = false;
        }
    }


}
