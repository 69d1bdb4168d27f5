/*
 * GroundButtonEvent holds one delayed action: it plays an animator, highlights the buttons of an
 * active checkpoint, or activates a lever, and can undo that action. MultiGroundButtonEvent
 * registers itself with its checkpoint and collects ground buttons. Once every non-null button is
 * active, it fires once. Firing clears the checkpoint's restore points and disables undo. Within
 * half a second of level load it runs every action at once. Otherwise Update runs the actions in
 * turn, each after its own countdown.
 */
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;
using UnityEngine.UI;

[System.Serializable]
public class GroundButtonEvent
{
    /// <summary>
    /// Marks the action whose countdown is running; the inspector shows it only while true.
    /// </summary>
    [ShowIf("active")]
    [ReadOnly]
    public bool active;
    public float waitBeforeAction;
    /// <summary>
    /// The inspector bar spans 0 to 12 seconds, with colours taken from the two methods below.
    /// </summary>
    [ProgressBar(0, 12, 0.15f, 0.47f, 0.74f, ColorMember = "GetActionColor", BackgroundColorMember = "GetBGActionColor")]
    [Indent]
    public float currentWaitBeforeAction;
    [Indent]
    public AvailableActions action;
    [ShowIf("action", AvailableActions.TriggerAnimator)]
    [Indent]
    public Animator anim;
    [ShowIf("action", AvailableActions.HighlightCheckpointButtons)]
    [Indent]
    public Checkpoint checkpoint;
    [ShowIf("action", AvailableActions.LeverControlledAction)]
    [Indent]
    public LeverControlled leverControlled;

    private Color GetActionColor()
    {
        switch (action)
        {
            case AvailableActions.TriggerAnimator:
                return Color.green;
            case AvailableActions.HighlightCheckpointButtons:
                return Color.magenta;
            default:
                return Color.grey;
        }
    }

    private Color GetBGActionColor()
    {
        switch (action)
        {
            case AvailableActions.TriggerAnimator:
                return Color.Lerp(Color.green, Color.black, 0.5f);
            case AvailableActions.HighlightCheckpointButtons:
                return Color.Lerp(Color.magenta, Color.black, 0.5f);
            default:
                return Color.black;
        }
    }

    public enum AvailableActions
    {
        TriggerAnimator,
        HighlightCheckpointButtons,
        LeverControlledAction,
    }

    /// <summary>
    /// When immediate is true, the animator jumps to the end of "Activate" on layer 0; the bool is
    /// then set so that it stays active. Checkpoint buttons are highlighted only while the
    /// checkpoint is active.
    /// </summary>
    public void PerformAction(bool immediate)
    {
        switch (action)
        {
            case AvailableActions.TriggerAnimator:
                if (anim)
                {
                    if (immediate)
                        anim.Play("Activate", 0, 1);

                    anim.SetBool("Activate", true);

                }
                break;
            case AvailableActions.HighlightCheckpointButtons:
                if (checkpoint && checkpoint.checkpointState == Checkpoint.CheckpointStates.active)
                    checkpoint.SwitchCheckpointButtonStates(GroundButton.ButtonStates.highlighted);
                break;
            case AvailableActions.LeverControlledAction:
                if(leverControlled!= null)                
                    leverControlled.Activate(immediate, true);
                break;
        }

    }

    /// <summary>
    /// Refills the countdown and reverses the action: it clears the animator bool, sets the buttons
    /// of an active checkpoint to inactive, or deactivates the lever.
    /// </summary>
    public void Reset()
    {
        currentWaitBeforeAction = waitBeforeAction;
        switch (action)
        {
            case AvailableActions.TriggerAnimator:
                if (anim)
                {
                    anim.SetBool("Activate", false);
                }
                break;
            case AvailableActions.HighlightCheckpointButtons:
                if (checkpoint && checkpoint.checkpointState == Checkpoint.CheckpointStates.active)
                    checkpoint.SwitchCheckpointButtonStates(GroundButton.ButtonStates.inactive);
                break;
            case AvailableActions.LeverControlledAction:
                if (leverControlled != null)
                    leverControlled.Activate(false, false);
                break;
        }

        active = false;
    }

}

public class MultiGroundButtonEvent : MonoBehaviour
{
    public GroundButtonEvent[] Actions;

    private int currentAction = 0;
    private bool triggered;
    public bool Triggered
    {
        get { return triggered; }
    }
    public bool RestorePointReset;
    [SerializeField, Required]
    private Checkpoint myCheckpoint;
    [SerializeField]
    private bool complete = false;
    private List<GroundButton> groundButtons;


    void Awake()
    {
        // The list is created on first use, so each event on the checkpoint adds itself to one
        // shared list.
        if (myCheckpoint.multiGroundButtonEvents == null)
            myCheckpoint.multiGroundButtonEvents = new List<MultiGroundButtonEvent>();
        myCheckpoint.multiGroundButtonEvents.Add(this);

        for(int i = 0; i < Actions.Length; i++)
        {
            // Countdowns start full; Update counts them down.
            Actions[i].currentWaitBeforeAction = Actions[i].waitBeforeAction;
        }
    }

    public void AddGroundButton(GroundButton button)
    {
        if (groundButtons == null)
            groundButtons = new List<GroundButton>();

        groundButtons.Add(button);
    }

    public void CheckButtons()
    {
        bool activate = true;
        // Null buttons are skipped and count as active, so an empty list also passes the check.
        for (int i = 0; i < groundButtons.Count; i++)
        {
            if (groundButtons[i] != null && !groundButtons[i].active)
                activate = false;
        }


        if (activate)
            TriggerEvent();
    }


    public void TriggerEvent()
    {
        // triggered is never cleared in this class, so the event fires at most once.
        if (!triggered)
        {
            CheckpointManager.Instance.CurrentCheckpoint.restorePoints = new List<Checkpoint.RestorePoint>();
            CameraUI.Instance.undoButton.interactable = false;
            triggered = true;

            // Within the first 0.5 seconds after level load, every action runs instantly in array
            // order. complete is then set, so Update does nothing further.
            if(Time.timeSinceLevelLoad < 0.5f)
            {
                for(int i = 0; i < Actions.Length; i++)
                {
                    Actions[i].PerformAction(true);
                }

                complete = true;
            }
            else
            {
                // Only the first action is marked active here; Update moves on to the next one as
                // each finishes.
                if(Actions.Length > 0)
                    Actions[0].active = true;

                for(int i = 0; i < groundButtons.Count; i++)
                {
                    if(groundButtons[i] != null)
                    {
                        groundButtons[i].oneWay = true;
                    }
                }
            }
           
        }
    }

    void Update()
    {
        if (triggered && !complete)
        {
            if (currentAction < Actions.Length)
            {
                // Each countdown starts only when its action becomes current, so waits of 1 and 2
                // fire at about 1 and 3 seconds after triggering. Once the last action has fired,
                // currentAction equals the array length and nothing more runs.
                Actions[currentAction].currentWaitBeforeAction -= Time.deltaTime;

                if (Actions[currentAction].currentWaitBeforeAction <= 0)
                {
                    Actions[currentAction].PerformAction(false);
                    Actions[currentAction].active = false;
                    currentAction++;

                    if (currentAction < Actions.Length)
                        Actions[currentAction].active = true;
                }
            }
            
        }
    }

   
}
