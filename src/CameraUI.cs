/*
 * Runs the in-game overlay: a state machine for the pause menu, a queue of on-screen messages, the
 * settings controls and an idle timeout for exhibitor mode. Update runs every frame. It reads
 * Rewired and keyboard input for the current UIState and moves the head of messages through its
 * appear delay, typewriter reveal and dismissal. It also restores a menu selection when the cursor
 * mode flips. ChangeUIState is the only place that moves between states, and it sets the pause
 * flag and the pauseAnim bools together. The settings handlers copy widget values into
 * GameManager, AudioManager and LanguageManager, and Start fills the widgets from those same
 * stores, so Start needs those singletons to exist first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using Rewired;



public class CameraUI : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake with no check for an existing instance, so when several exist, the last
    /// one to wake is the one other code reaches.
    /// </summary>
    [HideInInspector]
    public static CameraUI Instance;

    /// <summary>
    /// ChangeUIState(int) casts raw integers to this enum, so the declared order fixes the numbers
    /// (inGame is 0, pauseQuitGame is 8). Reordering or inserting members changes what existing int
    /// callers select.
    /// </summary>
    public enum UIStates
    {
        inGame,
        pauseMenu,
        pauseColorBlind,
        expoTimeOut,
        pauseSettings,
        pauseControls,
        pauseQuitToMenu,
        pauseRestartCheckpoint,
        pauseQuitGame
    };
    /// <summary>
    /// The message queue. Index 0 is the message on screen or the one waiting out its appear delay,
    /// and MessageEndActions removes it when it finishes. Entries arrive through AddMessage, always
    /// at the end.
    /// </summary>
    public List<UIMessage> messages;

    /// <summary>
    /// Used only to read usingZoom. The zoom reset itself goes through CameraMaster.Instance.
    /// </summary>
    [SerializeField]
    private CameraMaster cameraMaster;
    private GameManager gameManager;

    /// <summary>
    /// Written only by ChangeUIState, plus the inGame assignment in Start. Update and the settings
    /// handlers branch on it.
    /// </summary>
    public UIStates UIState;

    public Animator popupAnim, demoPopUp;

    public Button undoButton;

    /// <summary>
    /// FMOD event paths: the first plays when the pause menu opens from play, the second on every
    /// return to play.
    /// </summary>
    [FMODUnity.EventRef]
    public string openPocketMenu, closePocketMenu;

    [SerializeField] private Animator pauseAnim, undoAnim;

    [Header("Chat Prefabs")]
    public GameObject chatWindow;
    public Image chatSprite;
    public TextMeshProUGUI nameText;
    public TextMeshProUGUI chatText;

    /// <summary>
    /// Slot i shows entry i of the current level's collectablesFound. Slots beyond that array's
    /// length are deactivated.
    /// </summary>
    [Header("Collectable Connections")] public UI_Collectable[] inGameCollectables;
    [SerializeField] private TextMeshProUGUI collectableCountText;
    private string currentChatText;


    public ObjectPooler doorGlows;
    public ObjectPooler tapTargetPool;
    public ObjectPooler chatBubblePool;

    /// <summary>
    /// Seconds of exhibitor-mode play since the last ResetTimeOut or Demo_WakeUp. Once it passes
    /// expoModeTimeOut (23 s), Update switches to expoTimeOut.
    /// </summary>
    [Header("Time Settings")]
    private float expoModeTimeOutTimer;
    //demo mode time out
    private float expoModeTimeOut = 23;
    /// <summary>
    /// Zeroing the count gives another full 23 s before Update raises the time-out screen.
    /// </summary>
    public void ResetTimeOut()
    {
        expoModeTimeOutTimer = 0;
    }


    /// <summary>
    /// Absolute Time.time at which a dismissAfterTime message marks itself dismissed. Set in
    /// ShowMessage.
    /// </summary>
    private float popUpTime;
    /// <summary>
    /// Pooled speech bubble kept across consecutive chat lines from the same player.
    /// ClearCurrentMessage turns it off and drops the reference when the speaker or type changes or
    /// the queue empties.
    /// </summary>
    private UIFollowObject currentBubble;
    /// <summary>
    /// True while chat text is still being revealed. A skip press during this time completes the
    /// text instead of dismissing it.
    /// </summary>
    private bool typing;

    public bool showArrows;

    /// <summary>
    /// True only in the inGame state and after allowableInputTime, which ChangeUIState sets 0.15 s
    /// after returning to play. This keeps the press that closed the menu from also reaching
    /// gameplay.
    /// </summary>
    public bool AllowInGameInput
    {
        get
        {
            if (UIState == UIStates.inGame)
            {
                if (Time.time > allowableInputTime)
                    return true;
                else
                    return false;
            }
            else
                return false;
        }
    }

    /// <summary>
    /// Both count up in scaled time: appearDelayTimer against the head message's appearDelay, and
    /// dismissDelayTimer against its dismissDelay once dismiss is set. MessageEndActions zeroes
    /// both.
    /// </summary>
    private float appearDelayTimer, dismissDelayTimer;
    /// <summary>
    /// appearDelaySetOnce is true while the head message has not been shown yet. Update clears it
    /// when it calls ShowMessage, so each message is shown once.
    /// </summary>
    private bool showingMessage, appearDelaySetOnce = true;
    private UIMessage currentMessage;
    /// <summary>
    /// Handle of the running WaitAndChangeMovement. Callers stop it before starting a new one, so
    /// an older delayed write cannot overwrite newer permissions.
    /// </summary>
    private Coroutine waitAndChange;

    [Tooltip("Speed of Typewriter")]
    private float typingStartTime;
    /// <summary>
    /// Seconds of reveal so far, counted only after typingStartTime. Multiplied by 25, it gives the
    /// number of visible characters.
    /// </summary>
    private float wordRevealTimeElapsed;
    /// <summary>
    /// Length of the localized chat text. It is the upper bound of the reveal and the count shown
    /// at once on skip.
    /// </summary>
    private int messageCharacterCount;

    /// <summary>
    /// Chat lines are dropped unless the Dialogue setting is on, while every other type is always
    /// queued. addedToMessageList is set true in both cases, including for a dropped chat line.
    /// </summary>
    public void AddMessage(UIMessage message)
    {
        if (message.messageType == UIMessage.MessageTypes.Chat)
        {
          
            if (GameManager.Instance.Dialogue == true)
            {
                messages.Add(message);
            }

        }
        else
        {
            messages.Add(message);
        }

        message.addedToMessageList = true;
    }
    /// <summary>
    /// Ends the current message with either a hand-off or a full close. The next message is the
    /// first queued entry that is not currentMessage. This works both when the current one is still
    /// at index 0 (called from MessageEndActions before RemoveAt) and when it has already been
    /// removed (called from Update before ShowMessage). On a hand-off the popup stays up, and the
    /// bubble survives only if the next line is chat from the same player. Without a next message,
    /// the popup and bubble close and the close-time permissions apply after 0.25 s.
    /// </summary>
    private void ClearCurrentMessage()
    {

        if (currentMessage != null)
        {
            UIMessage nextMessage = null;

            for (int i = 0; i < messages.Count; i++)
            {
                if (messages[i] != currentMessage)
                {
                    nextMessage = messages[i];
                    break;
                }
            }

            if (nextMessage != null)
            {
                currentMessage.StopSoundEffect();
                if (currentBubble != null && (nextMessage.player != currentMessage.player || nextMessage.messageType != UIMessage.MessageTypes.Chat))
                {
                    currentBubble.animator.SetBool("Active", false);
                    currentBubble = null;
                }

            }
            //there is only one message left
            else
            {
                popupAnim.SetBool("ShowPopup", false);

                if (waitAndChange != null)
                {
                    StopCoroutine(waitAndChange);

                }
                waitAndChange = StartCoroutine(WaitAndChangeMovement(currentMessage.canMovePlayersOnClose, currentMessage.canSwitchPlayersOnClose));

                if (currentBubble != null)
                {
                    currentBubble.animator.SetBool("Active", false);
                    currentBubble = null;
                }

            }

            // OnScreen is cleared on both paths. Setting currentMessage to null makes later calls
            // do nothing until ShowMessage sets a new one.
            currentMessage.OnScreen = false;
            currentMessage = null;

        }
    }

    /// <summary>
    /// Write-only. Passing false also unlocks the UndoPressed achievement, but only if it is not
    /// already unlocked.
    /// </summary>
    public bool Stuck
    {
        set
        {
            undoAnim.SetBool("Stuck", value);
            if (value == false)
            {
                if (!AchievementManager.Instance.AchievementUnlocked((int)AchievementTypes.UndoPressed))
                    AchievementManager.Instance.UnlockAchievement((int)AchievementTypes.UndoPressed, true, 1.5f, true);
            }
        }
    }

    /// <summary>
    /// Finishes the head message after its dismiss delay. If the next message has no positive
    /// appearDelay, the current one is left set, so next frame's ClearCurrentMessage hands off
    /// without hiding the popup. A positive delay hides the popup for the gap. Resetting both
    /// timers and appearDelaySetOnce before RemoveAt(0) makes the new head start its own appear
    /// countdown on the next frame.
    /// </summary>
    private void MessageEndActions()
    {
        // Tutorial messages skip the NextPopup trigger, in line with ShowMessage, which keeps
        // ShowPopup off for them.
        if (currentMessage.messageType != UIMessage.MessageTypes.Tutorial)
            popupAnim.SetTrigger("NextPopup");

        //check if this is the last message
        if (messages.Count > 1)
        {
            //check to see whether there is a gap until the next message
            if (messages[1].appearDelay > 0)
            {
                // The movement permissions are not changed here, so the finished message's
                // while-active permissions stay in place during the gap until the next
                // ShowMessage.
                popupAnim.SetBool("ShowPopup", false);
                ClearCurrentMessage();
            }
        }
        //last message do final cleanup
        else
        {

            ClearCurrentMessage();

        }

        appearDelayTimer = 0;
        dismissDelayTimer = 0;

        appearDelaySetOnce = true;
        messages.RemoveAt(0);
    }

    /// <summary>
    /// Blocks moving and switching at once, then applies the given permissions after 0.25 s of
    /// scaled time. Players therefore cannot act during the first quarter second after a popup
    /// opens or closes. Because each caller stops the previous run first, only the newest call's
    /// values land.
    /// </summary>
    private IEnumerator WaitAndChangeMovement(bool canMovePlayers, Players canSwitchPlayers)
    {


        PlayerManager.Instance.popup_canMovePlayers = false;
        PlayerManager.Instance.popup_canSwitchPlayers = Players.None;

        yield return new WaitForSeconds(.25f);
        PlayerManager.Instance.popup_canMovePlayers = canMovePlayers;
        PlayerManager.Instance.popup_canSwitchPlayers = canSwitchPlayers;

    }


    /// <summary>
    /// Sets the singleton before any Start runs and activates child 1. That child must exist, or
    /// GetChild throws.
    /// </summary>
    void Awake()
    {
        Instance = this;
        gameObject.transform.GetChild(1).gameObject.SetActive(true);
    }
    /// <summary>
    /// Relies on the GameManager, LanguageManager, AudioManager and LevelManager singletons already
    /// being set. UIState is set to inGame before the dropdown values are assigned. Any change
    /// events those assignments raise therefore reach SetResolution and SetQuality outside
    /// pauseSettings and are not written back.
    /// </summary>
    void Start()
    {
        gameManager = GameManager.Instance;
        rewiredPlayer = ReInput.players.GetPlayer(0);


        //Set Fonts
        var currentLanguage = LanguageManager.Instance.currentLanguage;
        //chat window
        nameText.font = LanguageManager.Instance.Languages[currentLanguage].mainTmpFont;
        // Multiplies the inspector font size by the language's factor, e.g. 36 with a factor of
        // 0.8 becomes 28.8. Start runs once, so the factor is applied once.
        nameText.fontSize *= LanguageManager.Instance.Languages[currentLanguage].adjustMainFontSize;
        chatText.font = LanguageManager.Instance.Languages[currentLanguage].mainTmpFont;
        chatText.fontSize *= LanguageManager.Instance.Languages[currentLanguage].adjustMainFontSize;



        //Set State to In Game
        MusicSlider.value = AudioManager.Instance.MusicVolume;
        SoundFXSlider.value = AudioManager.Instance.SoundFXVolume;
        VoicesSlider.value = AudioManager.Instance.VoicesVolume;

        CursorSlider.value = gameManager.CursorSpeed;
        CameraShake.value = gameManager.CameraShake;
        DialogueToggle.isOn = gameManager.Dialogue;
        FullScreenToggle.isOn = gameManager.FullScreen;
        InvertToggle.isOn = gameManager.Invert;

        // Shows one slot per collectable in the current level before play begins.
        UpdateCollectables();

        UIState = UIStates.inGame;

        // Starts the undo prompt in its not-stuck state.
        undoAnim.SetBool("Stuck", false);

        //Set Resolution
        resolutions = Screen.resolutions;


        // Options follow the order of Screen.resolutions, cached in resolutions, so the dropdown
        // index and gameManager.Resolution are indices into that array. Each entry reads like
        // "1920 x 1080 60Hz".
        resolutionDropdown.ClearOptions();

        List<string> options = new List<string>();

        for (int i = 0; i < resolutions.Length; i++)
        {
            string option = resolutions[i].width + " x " + resolutions[i].height + " " + resolutions[i].refreshRate + "Hz";
            options.Add(option);

        }

        resolutionDropdown.AddOptions(options);

        resolutionDropdown.value = gameManager.Resolution;
        resolutionDropdown.RefreshShownValue();
        qualityDropdown.value = gameManager.Quality;

        //language

        languageDropdown.ClearOptions();

        List<string> lanOptions = new List<string>();

        // Option i is the native name of language i, so the dropdown index can be passed straight
        // to SwitchLanguage.
        for (int i = 0; i < LanguageManager.Instance.Languages.Count; i++)
        {
            string option = LanguageManager.Instance.Languages[i].nativeName;
            lanOptions.Add(option);

        }
        languageDropdown.AddOptions(lanOptions);
        languageDropdown.value = LanguageManager.Instance.currentLanguage;
        languageDropdown.RefreshShownValue();



    }

    /// <summary>
    /// Integer overload for UI event bindings. A value outside the enum still passes the cast and
    /// becomes UIState, but it matches no case, so nothing else changes.
    /// </summary>
    public void ChangeUIState(int targetState)
    {
        ChangeUIState((UIStates)targetState);
    }
    /// <summary>
    /// Does nothing when the target equals the current state or the application lacks focus. Each
    /// pause state sets Pause true and writes all seven pauseAnim flags, leaving only Show and that
    /// screen's own flag on. expoTimeOut sets only Show and the demo popup. A button is selected
    /// through HighlightUI after a short realtime delay.
    /// </summary>
    public void ChangeUIState(UIStates targetState)
    {

        if (UIState != targetState)
        {
            if (Application.isFocused)
            {

                UIStates oldState = UIState;

                UIState = targetState;

                switch (UIState)
                {
                    case UIStates.inGame:
                        gameManager.Pause = false;

                        // Gameplay ignores input until 0.15 s from now (see AllowInGameInput). The
                        // close sound plays on every return to play, whether from any pause screen
                        // or from the time-out.
                        allowableInputTime = Time.time + .15f;
                        AudioManager.Instance.PlaySoundEffect(closePocketMenu);
                        demoPopUp.SetBool("PopUp", false);

                        pauseAnim.SetBool("Show", false);
                        pauseAnim.SetBool("Controls", false);
                        pauseAnim.SetBool("Settings", false);
                        pauseAnim.SetBool("QuitMenu", false);
                        pauseAnim.SetBool("Restart", false);
                        pauseAnim.SetBool("Color", false);
                        pauseAnim.SetBool("QuitGame", false);

                        // Marks each level-backed collectable slot hidden. pauseMenu shows them
                        // again through UpdateCollectables.
                        HideCollectables();

                        undoAnim.SetBool("Hide", false);

                        break;
                    case UIStates.pauseMenu:
                        gameManager.Pause = true;
                        // The open sound plays only when coming from play, not when backing out of
                        // a submenu.
                        if (oldState == UIStates.inGame)
                        {
                            AudioManager.Instance.PlaySoundEffect(openPocketMenu);
                        }
                        pauseAnim.SetBool("Show", true);
                        pauseAnim.SetBool("Settings", false);
                        pauseAnim.SetBool("Controls", false);
                        pauseAnim.SetBool("QuitMenu", false);
                        pauseAnim.SetBool("Restart", false);
                        pauseAnim.SetBool("Color", false);
                        pauseAnim.SetBool("QuitGame", false);

                        //highlight the first button
                        if (oldState == UIStates.pauseSettings)
                        {
                            // The button chosen depends on the submenu just left, e.g. leaving
                            // pauseSettings selects pauseMenu_FromSettings_Highlight. Entering
                            // from play or the time-out uses pauseMenu_Highlight. The 0.15 s delay
                            // is longer than the 0.1 s used for submenus.
                            HighlightUI(.15f, pauseMenu_FromSettings_Highlight);
                        }
                        else if (oldState == UIStates.pauseQuitToMenu)
                        {
                            HighlightUI(.15f, pauseMenu_FromQuitToMenu_Highlight);

                        }
                        else if (oldState == UIStates.pauseRestartCheckpoint)
                        {
                            HighlightUI(.15f, pauseMenu_FromRestart_Highlight);

                        }
                        else if (oldState == UIStates.pauseControls)
                        {
                            HighlightUI(.15f, pauseMenu_FromControls_Highlight);
                        }
                        else if (oldState == UIStates.pauseColorBlind)
                        {
                            HighlightUI(.15f, pauseMenu_FromColor_Highlight);
                        }
                        else if (oldState == UIStates.pauseQuitGame)
                        {
                            HighlightUI(.15f, pauseMenu_FromQuitGame_Highlight);
                        }
                        else
                        {
                            HighlightUI(.15f, pauseMenu_Highlight);

                        }


                        // Refreshes the slots from the level's data each time the main pause
                        // screen opens, and hides the undo prompt.
                        UpdateCollectables();
                        undoAnim.SetBool("Hide", true);

                        break;

                    case UIStates.pauseSettings:
                        gameManager.Pause = true;

                        pauseAnim.SetBool("Show", true);
                        pauseAnim.SetBool("Settings", true);
                        pauseAnim.SetBool("Controls", false);
                        pauseAnim.SetBool("QuitMenu", false);
                        pauseAnim.SetBool("Restart", false);
                        pauseAnim.SetBool("Color", false);
                        pauseAnim.SetBool("QuitGame", false);

                        //highlight the first button
                        HighlightUI(.1f, settingsMenu_Highlight);
                        // The settings, controls and color screens hide the collectables. The quit
                        // and restart confirmations leave them as they were.
                        HideCollectables();

                        break;

                    case UIStates.pauseQuitToMenu:
                        gameManager.Pause = true;

                        pauseAnim.SetBool("Show", true);
                        pauseAnim.SetBool("Settings", false);
                        pauseAnim.SetBool("Controls", false);
                        pauseAnim.SetBool("QuitMenu", true);
                        pauseAnim.SetBool("Restart", false);
                        pauseAnim.SetBool("Color", false);
                        pauseAnim.SetBool("QuitGame", false);
                        //highlight the first button
                        HighlightUI(.1f, pauseQuitMenu_Highlight);

                        break;
                    case UIStates.pauseControls:
                        gameManager.Pause = true;

                        pauseAnim.SetBool("Show", true);
                        pauseAnim.SetBool("Settings", false);
                        pauseAnim.SetBool("Controls", true);
                        pauseAnim.SetBool("QuitMenu", false);
                        pauseAnim.SetBool("Restart", false);
                        pauseAnim.SetBool("Color", false);
                        pauseAnim.SetBool("QuitGame", false);
                        //highlight the first button
                        HighlightUI(.1f, pauseControls_Highlight);
                        HideCollectables();
                        break;


                    case UIStates.pauseRestartCheckpoint:
                        gameManager.Pause = true;

                        pauseAnim.SetBool("Show", true);
                        pauseAnim.SetBool("Settings", false);
                        pauseAnim.SetBool("Controls", false);
                        pauseAnim.SetBool("QuitMenu", false);
                        pauseAnim.SetBool("Restart", true);
                        pauseAnim.SetBool("Color", false);
                        pauseAnim.SetBool("QuitGame", false);

                        //highlight the first button
                        HighlightUI(.1f, pauseRestart_Highlight);


                        break;

                    case UIStates.pauseColorBlind:
                        gameManager.Pause = true;

                        pauseAnim.SetBool("Show", true);
                        pauseAnim.SetBool("Settings", false);
                        pauseAnim.SetBool("Controls", false);
                        pauseAnim.SetBool("QuitMenu", false);
                        pauseAnim.SetBool("Restart", false);
                        pauseAnim.SetBool("Color", true);
                        pauseAnim.SetBool("QuitGame", false);

                        //highlight the first button
                        HighlightUI(.1f, pauseColor_Highlight);
                        HideCollectables();

                        break;

                    case UIStates.expoTimeOut:

                        // The time-out leaves the other pauseAnim flags untouched and sets no
                        // selection. Only Demo_WakeUp returns from this state to play.
                        gameManager.Pause = true;

                        pauseAnim.SetBool("Show", true);
                        demoPopUp.SetBool("PopUp", true);

                        break;

                    case UIStates.pauseQuitGame:
                        gameManager.Pause = true;

                        pauseAnim.SetBool("Show", true);
                        pauseAnim.SetBool("Settings", false);
                        pauseAnim.SetBool("Controls", false);
                        pauseAnim.SetBool("QuitMenu", false);
                        pauseAnim.SetBool("Restart", false);
                        pauseAnim.SetBool("Color", false);
                        pauseAnim.SetBool("QuitGame", true);

                        //highlight the first button
                        HighlightUI(.1f, pauseQuitGame_Highlight);


                        break;
                }
            }
        }
    }

   

    /// <summary>
    /// Accepts at most one press per 0.2 s. It is ignored when the queue is empty, while the camera
    /// adjusts zoom, without focus, or with no shown message. For chat, the first press during the
    /// reveal shows the whole line and plays the arrow sound, and the next press sets dismiss. Hint
    /// and collectable messages are dismissed at once. Tutorial messages ignore it and close only
    /// through dismissAfterTime or their own dismiss flag.
    /// </summary>
    public void SkipButtonPressed()
    {

        if (Time.time > nextAllowableSkipTime)
        {
            nextAllowableSkipTime = Time.time + .2f;

            if (messages.Count > 0 && !CameraMaster.Instance.adjustingZoom && Application.isFocused)
            {
                if (currentMessage != null)
                {
                    if (currentMessage.messageType == UIMessage.MessageTypes.Chat)
                    {
                        if (typing)
                        {

                            typing = false;
                            AudioManager.Instance.PlaySoundEffect("event:/SFX/UI/UIArrow");
                            chatText.maxVisibleCharacters = messageCharacterCount;

                        }
                        else
                        {
                            // Sets the head entry's flag only. Update then waits dismissDelay
                            // before calling MessageEndActions.
                            messages[0].dismiss = true;
                        }
                    }
                    else if (currentMessage.messageType != UIMessage.MessageTypes.Tutorial)
                    {
                        messages[0].dismiss = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// E.g. with 5 slots and a level of 3 collectables, slots 0 to 2 are shown with their found
    /// state and slots 3 and 4 are deactivated.
    /// </summary>
    public void UpdateCollectables()
    {

        var collectables = LevelManager.Instance.CurrentLevel.collectablesFound;

        for (int i = 0; i < inGameCollectables.Length; i++)
        {
            if (i < collectables.Length)
            {
                inGameCollectables[i].gameObject.SetActive(true);
                inGameCollectables[i].Collected = collectables[i];
            }
            else
            {
                inGameCollectables[i].gameObject.SetActive(false);
            }
        }

    }

    /// <summary>
    /// Only slots backed by a collectable get Visible false. Slots beyond the array were already
    /// deactivated by UpdateCollectables.
    /// </summary>
    private void HideCollectables()
    {

        var collectables = LevelManager.Instance.CurrentLevel.collectablesFound;

        for (int i = 0; i < inGameCollectables.Length; i++)
        {
            if (i < collectables.Length)
            {

                inGameCollectables[i].Visible = false;

            }
        }

    }

    /// <summary>
    /// Puts the head of messages on screen. It must run after ClearCurrentMessage, because it
    /// overwrites currentMessage without closing the previous one. Chat fills the chat window and
    /// starts the reveal, hint and collectable hide that window, and tutorial turns the popup back
    /// off. Every type ends by applying its while-active movement permissions after the 0.25 s
    /// block.
    /// </summary>
    private void ShowMessage()
    {
        currentMessage = messages[0]; //needs to be here to setlevel

        

        popupAnim.SetBool("ShowPopup", true);
        // Auto-dismiss time, for every type, allows 0.15 s per character of the message's text
        // plus the 0.3 s lead-in, e.g. 40 characters stay up until 6.3 s after showing. For chat
        // this is slower than the 25 per second reveal, so the full line stays readable a while.
        popUpTime = LanguageManager.Instance.GetLocalizedValue(currentMessage.messageKey).Length * .15f + .3f + Time.time;

        if (currentMessage.messageType == UIMessage.MessageTypes.Chat)
        {

            // A bubble already held is reused as is, so consecutive lines from one player keep the
            // same bubble. One is taken from the pool only when none is held.
            if (currentBubble == null)
            {
                currentBubble = Instance.chatBubblePool.GetPooledObject().GetComponent<UIFollowObject>();

                currentBubble.animator.SetBool("Active", true);
                // currentMessage.player indexes the player, color and name arrays and also forms
                // the name key, e.g. player 1 gives the key "Player1".
                currentBubble.FollowObject = PlayerManager.Instance.player[currentMessage.player].headJoint.transform;
                currentBubble.gameObject.SetActive(true);
            }

            chatSprite.sprite = ColorManager.Instance.playerColors[currentMessage.player].CurrentProfile.profilePic;
            nameText.text = LanguageManager.Instance.GetLocalizedValue("Player" + currentMessage.player);
            nameText.color = ColorManager.Instance.playerColors[currentMessage.player].CurrentProfile.GUI;
            chatWindow.SetActive(true);
            // The reveal starts 0.3 s from now, matching the 0.3 s lead-in in popUpTime.
            typing = true;
            typingStartTime = Time.time + .3f;
            currentChatText = LanguageManager.Instance.GetLocalizedValue(currentMessage.messageKey);

            if (currentMessage.messageKey == "Woo")
            {
                if (!AchievementManager.Instance.AchievementUnlocked((int)AchievementTypes.Woooo))
                    AchievementManager.Instance.UnlockAchievement((int)AchievementTypes.Woooo, true, 2, true);
            }

            // The full text is assigned with zero visible characters, and Update raises
            // maxVisibleCharacters over time, so the reveal only changes how much of the line is
            // drawn.
            messageCharacterCount = currentChatText.Length;
            chatText.text = currentChatText;
            chatText.maxVisibleCharacters = 0;
            wordRevealTimeElapsed = 0;

        }
        else if (currentMessage.messageType == UIMessage.MessageTypes.Hint)
        {
            chatWindow.SetActive(false);
        }
        else if (currentMessage.messageType == UIMessage.MessageTypes.Collectable)
        {
            chatWindow.SetActive(false);

            var collectables = LevelManager.Instance.CurrentLevel.collectablesFound;
            // Counts the true entries, e.g. [true, false, true] gives "2/3" followed by the
            // localized "Found" text.
            int count = 0;
            for (int i = 0; i < collectables.Length; i++)
            {
                if (collectables[i])
                {
                    count++;
                }
            }

            collectableCountText.text = count + "/" + LevelManager.Instance.CurrentLevel.collectablesFound.Length + " " + LanguageManager.Instance.GetLocalizedValue("Found");
        }
        else if (currentMessage.messageType == UIMessage.MessageTypes.Tutorial)
        {
            // Undoes the ShowPopup set above, so a tutorial message runs its timers and movement
            // rules without the popup.
            popupAnim.SetBool("ShowPopup", false);
        }

        currentMessage.OnScreen = true;

        // Stops any earlier permission change, including a close-time one started by
        // ClearCurrentMessage, before applying this message's permissions.
        if (waitAndChange != null)
        {
            StopCoroutine(waitAndChange);
        }
        waitAndChange = StartCoroutine(WaitAndChangeMovement(currentMessage.canMovePlayersWhileActive, currentMessage.canSwitchPlayersWhileActive));


    }

    /// <summary>
    /// Undo step; it does nothing without a current checkpoint. After loading, the undo button
    /// stays usable only while more than one restore point remains, e.g. 3 restore points leave it
    /// enabled and 1 disables it.
    /// </summary>
    public void LoadRestorePoint()

    {
        Checkpoint cp = CheckpointManager.Instance.CurrentCheckpoint;

        if (cp != null)
        {
            cp.LoadRestorePoint();
            if (cp.restorePoints.Count > 1)
            {
                undoButton.interactable = true;
            }
            else
            {
                undoButton.interactable = false;
            }

        }
    }

    /// <summary>
    /// Order each frame: fix the selection after a cursor mode change, handle input for the state,
    /// run the exhibitor timeout, advance the message queue, then sync the dropdowns. Input handled
    /// here can change UIState before the message logic runs in the same frame.
    /// </summary>
    void Update()
    {

        // Runs when UsingCursor and UsingCursorDelta disagree. A selection is forced only if
        // nothing is selected or the selected object is inactive, and only for the states listed
        // below.
        if (InputHelper.Instance.UsingCursor != InputHelper.Instance.UsingCursorDelta)
        {
            bool needsNewSelect = false;
            if (EventSystem.current.currentSelectedGameObject == null)
            {
                needsNewSelect = true;
            }
            else if (!EventSystem.current.currentSelectedGameObject.activeInHierarchy)
            {
                needsNewSelect = true;
            }

            if (needsNewSelect)
            {
                switch (UIState)
                {
                    case UIStates.inGame:

                        break;
                    case UIStates.pauseMenu:
                        HighlightUI(0, pauseMenu_Highlight);

                        break;

                    case UIStates.pauseSettings:
                        HighlightUI(0, settingsMenu_Highlight);
                        break;

                    case UIStates.pauseQuitToMenu:
                        HighlightUI(0, pauseQuitMenu_Highlight);
                        break;
                    case UIStates.pauseRestartCheckpoint:
                        HighlightUI(0, pauseRestart_Highlight);
                        break;
                    case UIStates.pauseQuitGame:
                        HighlightUI(0, pauseQuitGame_Highlight);
                        break;

                }
            }

        }

        // On Escape, Start, UICancel or Quit, each pause submenu backs out to pauseMenu and the
        // main pause screen returns to play. expoTimeOut has no case here and is left through
        // Demo_WakeUp.
        switch (UIState)
        {
            case UIStates.inGame:

                if (rewiredPlayer.GetButtonDown("Start"))
                {
                    ChangeUIState(UIStates.pauseMenu);

                }
                else if (rewiredPlayer.GetButtonDown("Quit") || Input.GetKeyDown(KeyCode.Escape))
                {
                    // Quit or Escape first leaves zoom when zoomed, and only an unzoomed press
                    // opens pause. Back likewise resets zoom before it can undo.
                    if (cameraMaster.usingZoom)
                    {
                        CameraMaster.Instance.ResetZoom();
                    }
                    else
                    {
                        ChangeUIState(UIStates.pauseMenu);
                    }
                }
                else if (rewiredPlayer.GetButtonDown("Back"))
                {
                    if (cameraMaster.usingZoom)
                    {
                        CameraMaster.Instance.ResetZoom();
                    }
                    else
                    { //undo
                        LoadRestorePoint();
                    }
                }

                break;
            case UIStates.pauseMenu:

                if (Input.GetKeyDown(KeyCode.Escape) || rewiredPlayer.GetButtonDown("Start") || rewiredPlayer.GetButtonDown("UICancel") || rewiredPlayer.GetButtonDown("Quit"))
                {
                    ChangeUIState(UIStates.inGame);

                }
                break;

            case UIStates.pauseSettings:
                if (Input.GetKeyDown(KeyCode.Escape) || rewiredPlayer.GetButtonDown("Start") || rewiredPlayer.GetButtonDown("UICancel") || rewiredPlayer.GetButtonDown("Quit"))
                {
                    //check if dropdown is hidden

                    if (resolutionDropdown.transform.childCount == 4 && qualityDropdown.transform.childCount == 4 && languageDropdown.transform.childCount == 4)
                    {

                        // An expanded dropdown adds its list as an extra child, so four children
                        // on each means all three are closed. While one is open, the cancel press
                        // does not leave settings.
                        ChangeUIState(UIStates.pauseMenu);
                    }


                }
                break;

            case UIStates.pauseColorBlind:
                if (Input.GetKeyDown(KeyCode.Escape) || rewiredPlayer.GetButtonDown("Start") || rewiredPlayer.GetButtonDown("UICancel") || rewiredPlayer.GetButtonDown("Quit"))
                {
                    ChangeUIState(UIStates.pauseMenu);

                }
                break;

            case UIStates.pauseControls:
                if (Input.GetKeyDown(KeyCode.Escape) || rewiredPlayer.GetButtonDown("Start") || rewiredPlayer.GetButtonDown("UICancel") || rewiredPlayer.GetButtonDown("Quit"))
                {
                    ChangeUIState(UIStates.pauseMenu);
                }
                break;
            case UIStates.pauseRestartCheckpoint:
                if (Input.GetKeyDown(KeyCode.Escape) || rewiredPlayer.GetButtonDown("Start") || rewiredPlayer.GetButtonDown("UICancel") || rewiredPlayer.GetButtonDown("Quit"))
                {
                    ChangeUIState(UIStates.pauseMenu);
                }
                break;
            case UIStates.pauseQuitToMenu:
                if (Input.GetKeyDown(KeyCode.Escape) || rewiredPlayer.GetButtonDown("Start") || rewiredPlayer.GetButtonDown("UICancel") || rewiredPlayer.GetButtonDown("Quit"))
                {
                    ChangeUIState(UIStates.pauseMenu);

                }
                break;

            case UIStates.pauseQuitGame:
                if (Input.GetKeyDown(KeyCode.Escape) || rewiredPlayer.GetButtonDown("Start") || rewiredPlayer.GetButtonDown("UICancel") || rewiredPlayer.GetButtonDown("Quit"))
                {
                    ChangeUIState(UIStates.pauseMenu);

                }
                break;


        }



        //for Expo mode
        if (gameManager.GameMode == GameManager.GameModes.Exhibitor)
        {
            // Counts scaled time and only in Exhibitor mode. The inner check means ChangeUIState
            // is called once rather than every frame after the limit.
            expoModeTimeOutTimer += Time.deltaTime;

            if (expoModeTimeOutTimer > expoModeTimeOut)
            {
                if (UIState != UIStates.expoTimeOut)
                {
                    ChangeUIState(UIStates.expoTimeOut);
                }
            }
        }

        // Message handling runs only with a non-empty queue. UISubmit is read on release, not on
        // press.
        if (messages.Count > 0)
        {
            if (rewiredPlayer.GetButtonUp("UISubmit"))
            {
                SkipButtonPressed();
            }

            //check if we have a delay getting to this queue in the message
            appearDelayTimer += Time.deltaTime;
            // E.g. an appearDelay of 1.5 shows the head about 1.5 s after it reaches index 0,
            // while a delay of 0 shows it on the next frame.
            if (appearDelayTimer > messages[0].appearDelay)
            {
                //this means we have reached the delay and should clear the popup
                if (appearDelaySetOnce)
                {

                    appearDelaySetOnce = false;
                    ClearCurrentMessage();
                    ShowMessage();
                }

                //slowly introduce dialogue after popping up
                //typewriting text anim
                if (typing)
                {
                    if (Time.time > typingStartTime)
                    {
                        // Called on every frame of the reveal, not once.
                        currentMessage.StartSoundEffect();
                        wordRevealTimeElapsed += Time.deltaTime;
                        // Reveals 25 characters per second, rounded: 0.4 s shows 10 characters,
                        // and a 40-character line is full 1.6 s after the 0.3 s lead-in. Once the
                        // count passes the text length, it is capped and typing ends.
                        int visibleChars = Mathf.RoundToInt(wordRevealTimeElapsed * 25);
                        if (visibleChars > messageCharacterCount)
                        {
                            typing = false;
                            visibleChars = messageCharacterCount;
                        }
                        chatText.maxVisibleCharacters = visibleChars;
                    }
                    else
                    {
                        // Keeps the text hidden during the lead-in.
                        chatText.maxVisibleCharacters = 0;
                    }

                }


                //Check to see if the message is set to take itself off the screen
                if (currentMessage.dismissAfterTime)
                {
                    // A dismissAfterTime message marks itself dismissed once popUpTime passes,
                    // then still waits out its dismissDelay.
                    if (Time.time > popUpTime)
                    {
                        currentMessage.dismiss = true;
                    }
                }

                // dismissDelayTimer counts from the first frame that dismiss is seen, e.g. a
                // dismissDelay of 0.5 ends the message about 0.5 s after a skip press.
                if (currentMessage.dismiss)
                {
                    dismissDelayTimer += Time.deltaTime;
                    if (dismissDelayTimer > currentMessage.dismissDelay)
                    {
                        MessageEndActions();
                    }

                }

            }

        }

        // While GameManager raises SwitchQuality, both dropdowns are reset to the stored values
        // every frame.
        if (gameManager.SwitchQuality)
        {
            resolutionDropdown.value = gameManager.Resolution;
            resolutionDropdown.RefreshShownValue();
            qualityDropdown.value = gameManager.Quality;
            qualityDropdown.RefreshShownValue();
        }
    }

    /// <summary>
    /// Selects only when the cursor is not in use, so mouse users get no forced selection.
    /// </summary>
    private void HighlightUI(float delay, Selectable selectable)
    {
        if (!InputHelper.Instance.UsingCursor)
            StartCoroutine(HighlightUICoroutine(delay, selectable));
    }
    /// <summary>
    /// WaitForSecondsRealtime lets the delay pass even when the time scale is zero. Select does
    /// nothing if the object is already the EventSystem's selection, so OnSelect(null) is called to
    /// apply the selected look anyway.
    /// </summary>
    IEnumerator HighlightUICoroutine(float delay, Selectable selectable)
    {
        yield return new WaitForSecondsRealtime(delay);
        selectable.Select();
        selectable.OnSelect(null);
    }

    /// Load menu from in game
    public void FadeAndLoadMainMenu()
    {
        // Starts the fades, unpauses and sets the MainMenu flag on demoPopUp. No scene is loaded
        // in this method.
        InputHelper.Instance.FadeAnimator.SetTrigger("FadeOutQuick");
        GameManager.Instance.Pause = false;
        demoPopUp.SetTrigger("QuickFadeOut");
        demoPopUp.SetBool("MainMenu", true);
    }

    /// <summary>
    /// Saves level and achievement data before the fade, then quits 1.5 s later through Invoke by
    /// method name, so renaming Quit silently breaks the call. Invoke counts scaled time.
    /// </summary>
    public void FadeAndQuitGame()
    {

        LevelManager.Instance.SaveData();
        AchievementManager.Instance.SaveAchievementData();
        InputHelper.Instance.FadeAnimator.SetTrigger("FadeOutQuick");
        GameManager.Instance.Pause = false;
        Invoke("Quit", 1.5f);
    }
    void Quit()
    {
        Application.Quit();
    }

    /// <summary>
    /// Does the same fade and unpause as the main-menu path, but raises RestartCheckpoint on
    /// demoPopUp.
    /// </summary>
    public void FadeAndRestartCheckpoint()
    {
        InputHelper.Instance.FadeAnimator.SetTrigger("FadeOutQuick");
        GameManager.Instance.Pause = false;

        demoPopUp.SetTrigger("QuickFadeOut");
        demoPopUp.SetBool("RestartCheckpoint", true);
    }

    //for demo only triggered from animator
    public void Demo_NoPressed()
    {
        demoPopUp.SetBool("MainMenu", true);
    }

    public void Demo_YesPressed()
    {
        demoPopUp.SetBool("NextLevel", true);
    }
    /// <summary>
    /// Restarts the idle count in any state, and returns to play only when the time-out screen is
    /// up.
    /// </summary>
    public void Demo_WakeUp()
    {
        expoModeTimeOutTimer = 0;

        if (UIState == UIStates.expoTimeOut)
        {
            ChangeUIState(UIStates.inGame);
        }
    }

    /// Settings

    Resolution[] resolutions;

    /// <summary>
    /// Settings widgets, filled in Start and written back by the handlers below.
    /// </summary>
    [Header("Pause Settings")]
    [SerializeField] private TMP_Dropdown resolutionDropdown;
    [SerializeField] private TMP_Dropdown qualityDropdown;

    [SerializeField] private TMP_Dropdown languageDropdown;

    /// <summary>
    /// Refreshed for the current language by SetQuality.
    /// </summary>
    [SerializeField] private StringReplace qualityText;

    [SerializeField] private Toggle FullScreenToggle;
    [SerializeField] private Slider MusicSlider, SoundFXSlider, VoicesSlider, CursorSlider, CameraShake;
    [SerializeField] private Toggle DialogueToggle, InvertToggle;

    /// <summary>
    /// The layer 1 weight of both animators follows the camera shake slider. ShakeTestAnim also
    /// plays the preview.
    /// </summary>
    [SerializeField] private Animator ShakeAnim, ShakeTestAnim;

    //buttons to highlight

    [Header("Button Highlights")]
    [SerializeField] private Selectable pauseMenu_Highlight;
    /// <summary>
    /// Buttons selected on entering each menu. ChangeUIState picks a From variant by the submenu
    /// that pauseMenu was reached from.
    /// </summary>
    [SerializeField] private Selectable pauseMenu_FromSettings_Highlight;
    [SerializeField] private Selectable pauseMenu_FromQuitToMenu_Highlight;
    [SerializeField] private Selectable pauseMenu_FromRestart_Highlight;
    [SerializeField] private Selectable pauseMenu_FromControls_Highlight;
    [SerializeField] private Selectable pauseMenu_FromColor_Highlight;
    [SerializeField] private Selectable pauseMenu_FromQuitGame_Highlight;
    [SerializeField] private Selectable settingsMenu_Highlight;
    [SerializeField] private Selectable pauseQuitMenu_Highlight;
    [SerializeField] private Selectable pauseRestart_Highlight;
    [SerializeField] private Selectable pauseControls_Highlight;
    [SerializeField] private Selectable pauseColor_Highlight;
    [SerializeField] private Selectable pauseQuitGame_Highlight;

    //Rewired
    private float allowableInputTime; //to clear input for one frame after exiting pause menu
    /// <summary>
    /// Rewired player 0, fetched in Start. All controller input in Update is read from it.
    /// </summary>
    private Rewired.Player rewiredPlayer;

    /// <summary>
    /// Time.time before which SkipButtonPressed ignores presses.
    /// </summary>
    private float nextAllowableSkipTime;

    /// <summary>
    /// Unscaled time before which the music preview will not replay.
    /// </summary>
    private float nextTestMusicTime;

    /// <summary>
    /// Affects only later AddMessage calls; chat lines already queued stay.
    /// </summary>
    public void AllowDialogue()
    {
        gameManager.Dialogue = DialogueToggle.isOn;
    }


    /// <summary>
    /// Writes the volume on every change but previews it only without the cursor, so dragging with
    /// the mouse plays nothing, while stepping with a controller plays a sound on each step.
    /// </summary>
    public void UpdateSoundFXVolume()
    {
        AudioManager.Instance.SoundFXVolume = SoundFXSlider.value;
        if (InputHelper.Instance.UsingCursor == false)
        {
            PlayTestSound();
        }
    }

    /// <summary>
    /// The 0.1 s guard after level load silences changes made during startup, such as a slider
    /// change raised when Start assigns its stored value.
    /// </summary>
    public void PlayTestSound()
    {
        if (Time.timeSinceLevelLoad > .1f)
        {
            AudioManager.Instance.PlaySoundEffect("event:/SFX/UI/Undo");
        }
    }

    public void UpdateMusicVolume()
    {
        AudioManager.Instance.MusicVolume = MusicSlider.value;
        if (InputHelper.Instance.UsingCursor == false)
        {
            PlayMusicTestSound();
        }
    }

    /// <summary>
    /// Limited to once per 1.2 s of unscaled time, so rapid slider steps do not stack music
    /// previews.
    /// </summary>
    public void PlayMusicTestSound()
    {
        if (Time.timeSinceLevelLoad > .1f && Time.unscaledTime > nextTestMusicTime)
        {
            nextTestMusicTime = Time.unscaledTime + 1.2f;
            AudioManager.Instance.PlaySoundEffect("event:/Music/Test");
        }
    }

    public void UpdateVoiceVolume()
    {
        AudioManager.Instance.VoicesVolume = VoicesSlider.value;
        if (InputHelper.Instance.UsingCursor == false)
        {
            PlayVoiceTestSound();
        }
    }

    /// <summary>
    /// Unlike the music preview, this has no rate limit, only the 0.1 s startup guard.
    /// </summary>
    public void PlayVoiceTestSound()
    {
        if (Time.timeSinceLevelLoad > .1f)
        {
            AudioManager.Instance.PlaySoundEffect("event:/SFX/Voices/Test");
        }
    }

    public void UpdateCursorSpeed()
    {
        gameManager.CursorSpeed = CursorSlider.value;
    }

    /// <summary>
    /// Works as a toggle: from play it opens pauseMenu, and from any other state, submenus and the
    /// time-out included, it returns straight to play.
    /// </summary>
    public void PausePressed()
    {

        if (UIState == UIStates.inGame)
        {
            ChangeUIState(UIStates.pauseMenu);
        }
        else
        {
            ChangeUIState(UIStates.inGame);
        }

    }

    /// <summary>
    /// The 0.5 s guard after load and the cursor check keep Start's slider assignment and mouse
    /// drags from firing the test shake. The weight and the stored value still update in every
    /// case.
    /// </summary>
    public void UpdateCameraShake()
    {
        ShakeAnim.SetLayerWeight(1, CameraShake.value);
        ShakeTestAnim.SetLayerWeight(1, CameraShake.value);
        gameManager.CameraShake = CameraShake.value;

        if (Time.timeSinceLevelLoad > .5f)
        {
            if (!InputHelper.Instance.UsingCursor)
            {
                ShakeTestAnim.SetTrigger("Test");
            }
        }
    }

    public void ToggleInvert()
    {
        gameManager.Invert = InvertToggle.isOn;
    }

    /// <summary>
    /// Plays the preview unconditionally, unlike UpdateCameraShake.
    /// </summary>
    public void TestShake()
    {
        ShakeTestAnim.SetTrigger("Test");
    }

    public void ToggleFullScreen()
    {
        gameManager.FullScreen = FullScreenToggle.isOn;
    }
    /// <summary>
    /// The index refers to the resolutions cache built in Start. It is stored only in
    /// pauseSettings, so the assignment Start makes while in inGame is not written back.
    /// </summary>
    public void SetResolution(int resolutionIndex)
    {
        if (UIState == UIStates.pauseSettings)
        {
            gameManager.Resolution = resolutionIndex;
        }

    }

    /// <summary>
    /// Stores the index only in pauseSettings, like SetResolution, but refreshes qualityText in
    /// every state.
    /// </summary>
    public void SetQuality(int qualityIndex)
    {
        if (UIState == UIStates.pauseSettings)
        {
            gameManager.Quality = qualityIndex;
        }

        qualityText.SwitchText(LanguageManager.Instance.currentLanguage);
    }

    /// <summary>
    /// The index matches the order of LanguageManager.Languages, as listed in the dropdown built in
    /// Start.
    /// </summary>
    public void SwitchLanguage(int language)
    {
        LanguageManager.Instance.SwitchLanguage(language);
    }
}
