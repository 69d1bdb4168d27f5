/*
 * Carries the settings for one on-screen message and reacts when it is shown or hidden. Setting
 * OnScreen activates or dismisses its tutorial panel and boost chain arrows, and AddToMessageList
 * hands the message to CameraUI. It also owns at most one FMOD event instance at a time, created
 * by StartSoundEffect and stopped and released by StopSoundEffect or on destroy, with every FMOD
 * call skipped when AudioManager disallows them.
 */
using FMOD.Studio;
using FMODUnity;
using Sirenix.OdinInspector;
using UnityEngine;


public class UIMessage : MonoBehaviour
{

    private bool onScreen;
    public MessageTypes messageType;
    /// <summary>
    /// Player number, shown in the inspector only for Chat messages.
    /// </summary>
    [ShowIf("messageType", MessageTypes.Chat)]
    [Range(1f, 3f)]
    public int player;
    public string messageKey;
    public TutorialMessage tutorialMessage;

    public BoostChainArrow[] boostChainArrows;

    public bool canMovePlayersOnClose = true;

    [EnumToggleButtons]
    public Players canSwitchPlayersWhileActive = Players.All;

    [EnumToggleButtons]
    public Players canSwitchPlayersOnClose = Players.All;

    public bool canMovePlayersWhileActive;

    [Range(0, 8)]
    public float appearDelay;

    [Tooltip("Turn this on if the message should only appear for a brief automated time")]
    public bool dismissAfterTime;
    [Tooltip("A condition that has to be met to continue")]
    public bool dismiss;
    [Range(0f,5f)]
    public float dismissDelay;

    public bool addedToMessageList;

    [EventRef]
    public string audioClip;
    [Header("Audio")]
    EventInstance audioEvent;
    bool audioPlaying;
    /// <summary>
    /// Showing activates the attached objects; hiding calls Dismiss on them instead of deactivating
    /// them, leaving the hiding to those components.
    /// </summary>
    public bool OnScreen
    {
        get { return onScreen; }
        set
        {
            onScreen = value;
            if (onScreen)
            {
                if (tutorialMessage)
                    tutorialMessage.gameObject.SetActive(true);
                foreach (BoostChainArrow b in boostChainArrows)
                {
                    b.gameObject.SetActive(true);
                }
            }
            else
            {
                if (tutorialMessage)
                    tutorialMessage.Dismiss();
                if (boostChainArrows != null)
                {
                    foreach (BoostChainArrow b in boostChainArrows)
                    {
                        b.Dismiss();
                    }
                }
            }
        }
    }

    public void AddToMessageList()
    {
        CameraUI.Instance.AddMessage(this);
    }

    public virtual void StartSoundEffect()
    {
        if (AudioManager.Instance.allowFMODCalls)
        {
            // The audioPlaying flag keeps repeated calls from creating a second instance and
            // losing the handle to the first.
            if (audioClip != "" && !audioPlaying)
            {
                audioPlaying = true;
                audioEvent = FMODUnity.RuntimeManager.CreateInstance(audioClip);
                audioEvent.start();
            }
        }
    }

    public void StopSoundEffect()
    {

        if (AudioManager.Instance.allowFMODCalls)
        {
            if (audioClip != "" && audioPlaying)
            {
                audioEvent.stop(STOP_MODE.IMMEDIATE);
                audioPlaying = false;
                audioEvent.release();
            }
        }
    }

    private void OnDestroy()
    {
        if (AudioManager.Instance.allowFMODCalls)
        {
            // Checks the handle's validity rather than audioPlaying, so an instance still alive
            // when the object is destroyed is stopped and released.
            if (audioClip != "" && audioEvent.isValid())
            {
                audioEvent.stop(STOP_MODE.IMMEDIATE);
                audioEvent.release();
            }
        }
    }

    /// <summary>
    /// The explicit values keep the meaning of the stored messageType numbers fixed.
    /// </summary>
    public enum MessageTypes
    {
        Chat = 0,
        Hint = 1,
        Collectable = 2,
        Tutorial = 4
    }
}
