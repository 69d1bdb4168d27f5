/*
 * Drives a floor button owned by a player number through four states, each of which sets Animator
 * flags and the activated flag. SwitchButtonState is the entry point for state changes: it honours
 * one-way locking and the always-on setting, calls ButtonActivation to notify the multi-button
 * event and play sounds, and schedules delayed release. Update blends the off colours toward the
 * owner's colour profile using Animator-driven weights. It darkens the result with a fade that
 * ToggleSelected restarts whenever the active player starts or stops matching the owner. Update
 * also finishes any pending release.
 */
using FMODUnity;
using Sirenix.OdinInspector;
using UnityEngine;
public class GroundButton : MonoBehaviour
{
    /// <summary>
    /// activeRelease keeps the button active until releaseDelay has passed, after which Update
    /// drops it to highlighted.
    /// </summary>
    public enum ButtonStates
    {
        inactive,
        highlighted,
        active,
        activeRelease,
    }


    /// <summary>
    /// Owner number, which also indexes ColorManager's player colour profiles. Update treats 0 as
    /// shared, selected whenever any player is active.
    /// </summary>
    [Range(0f, 3f)]
    [PropertyOrder(0)]
    public int player = 1;
    /// <summary>
    /// Once active, a one-way button ignores every further state request.
    /// </summary>
    [PropertyOrder(1)]
    public bool oneWay;
    /// <summary>
    /// Time.time at which a pending activeRelease turns into highlighted.
    /// </summary>
    float releaseDelayTime;
    [SerializeField]
    [Range(0f, 4f)]
    [PropertyOrder(2)]
    [Tooltip("Gives a small delay in stepping off a button")]
    float releaseDelay;
    [PropertyOrder(3)]
    [Required]
    public Checkpoint myCheckpoint;
    [PropertyOrder(4)]    
    public MultiGroundButtonEvent multiGroundButtonEvent;
    /// <summary>
    /// Length in seconds of the selection darkening fade.
    /// </summary>
    float lerpTime = 0.2f;
   
    [SerializeField]
    [FoldoutGroup("Advanced Settings", Order = 12)]
    Animator anim;
    /// <summary>
    /// Animator-driven weight: 0 keeps the off colours and 1 gives the full player colours.
    /// </summary>
    [FoldoutGroup("Animator Controlled", Order = 11)]
    public float highlightedColor;
    /// <summary>
    /// Animator-driven weight that pulls the accent colour toward the main colour.
    /// </summary>
    [FoldoutGroup("Animator Controlled")]
    [Range(0f, 1f)]
    public float activeColor;
    [Header("Advanced Settings")]
    [FoldoutGroup("In Game State", Order = 10)]
    public ButtonStates currentState;
    [FoldoutGroup("In Game State")]
    public bool active;
    [FoldoutGroup("Advanced Settings")]
    public GroundButtonCheckpoint buttonCheckpoint;
    [FoldoutGroup("Advanced Settings")]
    public GroundButtonMoveable buttonMoveable;
    [FoldoutGroup("Advanced Settings")]
    public GroundButtonDoor buttonDoor;

    /// <summary>
    /// Counts frames in a row with nothing to blend; colours are reapplied only while it is 0.
    /// </summary>
    int reachedLerpCounter;
    bool selected, previousFrameSelected, useSelectedLerp;
    float currentLerpTime, startLerp, targetLerp, currentLerp;

    [FoldoutGroup("Advanced Settings")]
    public WaypointGlobals myWaypointGlobals;
    [FoldoutGroup("Advanced Settings")]
    public ChangeVertexColors[] mainColor, accentColor, tertiaryColor;    
    /// <summary>
    /// Copied from GameManager in Awake. When set, the button stays highlighted in full colour and
    /// skips the fades.
    /// </summary>
    bool buttonsAlwaysOn;

    [EventRef]
    public string onSound;
    [EventRef]
    public string offSound;

    public virtual void Awake()
    {
        // Replaces any serialized Animator with the one on this object.
        anim = GetComponent<Animator>();

        currentState = ButtonStates.inactive;
        active = false;
        buttonsAlwaysOn = GameManager.Instance.ButtonsAlwaysOn;        
        // Registers this button with its multi-button event.
        if (multiGroundButtonEvent)
        {
            multiGroundButtonEvent.AddGroundButton(this);            
        }
        reachedLerpCounter = 0;
        useSelectedLerp = true;
        currentLerp = 0f;
    }
    void Start()
    {
        // Always-on buttons start highlighted in full player colours; all others start in the off
        // colours.
        if (buttonsAlwaysOn)
        {
            SwitchButtonState(ButtonStates.highlighted, false);            
            ApplyMainColor(ColorManager.Instance.playerColors[player].CurrentProfile.primary);
            ApplyAccentColor(ColorManager.Instance.playerColors[player].CurrentProfile.accent);
            ApplyTertiaryColor(ColorManager.Instance.playerColors[player].CurrentProfile.tertiary);
        }
        else
        {
            ApplyMainColor(ColorManager.Instance.ButtonMainOff);
            ApplyAccentColor(ColorManager.Instance.ButtonAccentOff);
            ApplyTertiaryColor(ColorManager.Instance.ButtonTertiaryOff);
        }
    }

    public virtual void Update()
    {       
        // Advances the fade, clamped at lerpTime so perc stops at 1. For example, a fade from 0 to
        // 0.15 gives perc 0.5 and currentLerp 0.075 after 0.1 s.
        if (useSelectedLerp)
        {            
            currentLerpTime += Time.deltaTime;

            if (currentLerpTime > lerpTime)
            {
                currentLerpTime = lerpTime;
            }           
            
            reachedLerpCounter = 0;
            // lerp!
            float perc = currentLerpTime / lerpTime;
            currentLerp = Mathf.Lerp(startLerp, targetLerp, perc);
        }
        else if(highlightedColor > 0f && highlightedColor < 1f)
        {
            // Animator weights still mid-blend keep the colour pass running.
            reachedLerpCounter = 0;
        }
        else if (highlightedColor == 1f)
        {
            if(activeColor > 0f && activeColor < 1f)
            {
                reachedLerpCounter = 0;
            }
            else
            {
                reachedLerpCounter++;
            }
        }
        else
        {
            reachedLerpCounter++;
        }

        // Recomputes the colours. The off colours are blended toward the player's by
        // highlightedColor, the accent is pulled toward main by activeColor, and all three are
        // darkened by currentLerp. For example, highlightedColor 1, activeColor 0 and currentLerp
        // 0.15 give the player's colours moved 15% toward black. Player 0 and always-on buttons
        // skip this pass.
        if (reachedLerpCounter < 1 &&player>0 &&!buttonsAlwaysOn)
        {
            Color main = Color.Lerp(ColorManager.Instance.ButtonMainOff, ColorManager.Instance.playerColors[player].CurrentProfile.primary, highlightedColor);
            Color accent = Color.Lerp(ColorManager.Instance.ButtonAccentOff, ColorManager.Instance.playerColors[player].CurrentProfile.accent, highlightedColor);
            Color tertiary = Color.Lerp(ColorManager.Instance.ButtonTertiaryOff, ColorManager.Instance.playerColors[player].CurrentProfile.tertiary, highlightedColor);

            accent = Color.Lerp(accent, main, activeColor);

            main = Color.Lerp(main, Color.black, currentLerp);
            accent = Color.Lerp(accent, Color.black, currentLerp);
            tertiary = Color.Lerp(tertiary, Color.black, currentLerp);
            ApplyMainColor(main);
            ApplyAccentColor(accent);
            ApplyTertiaryColor(tertiary);

            ApplyHighlightedColor();
        }


        // Inactive buttons skip release timing and selection tracking.
        if (currentState != ButtonStates.inactive)
        {
            if (currentState == ButtonStates.activeRelease)
            {
                // Finishes a delayed release. For example, releaseDelay 0.5 set at t=10 switches
                // to highlighted at t≥10.5, which also calls ButtonActivation(false).
                if (Time.time >= releaseDelayTime)
                {
                    SwitchButtonState(ButtonStates.highlighted,false);
                }
            }
            // A player 0 button counts as selected whenever some player is active.
            if (player == 0)
            {
                if (PlayerManager.Instance.activePlayer == 0)
                {
                    selected = false;
                }
                else
                {
                    selected = true;
                }
            }
            else if (PlayerManager.Instance.activePlayer == player)
            {
                selected = true;
            }
            else
            {
                selected = false;
            }
            
            // Only a change in selection restarts the fade.
            if (previousFrameSelected != selected)
            {
                ToggleSelected();
            }
            previousFrameSelected = selected;
        }
    }    

    /// <summary>
    /// Restarts the darkening fade from its current value. The target is 0 when selected, 0.15 when
    /// not, and 0 when inactive, and the Animator is told the selection. Always-on buttons skip all
    /// of this.
    /// </summary>
    void ToggleSelected()
    {
        if (!buttonsAlwaysOn)
        {
            if (currentState != ButtonStates.inactive)
            {                
                anim.SetBool("Selected", selected);
                if (selected)
                {                    
                    targetLerp = 0f;
                }
                else
                {                    
                    targetLerp = 0.15f;
                }
            }
            else
            {               
                targetLerp = 0f;
            }
            
            currentLerpTime = 0f;
            startLerp = currentLerp;
            useSelectedLerp = true;
        }
    }

    #region Switch Button State
    /// <summary>
    /// Changes the state and applies its Animator flags and activation; reset is passed on to
    /// ButtonActivation.
    /// </summary>
    public void SwitchButtonState(ButtonStates targetState, bool reset = false)
    {
        // One-way lock: nothing changes once the button is active.
        if (oneWay && currentState == ButtonStates.active)
        {
            return;
        }
        ButtonStates previousState = currentState;
        currentState = targetState;
        // Always-on turns every request into highlighted, so in that mode ButtonActivation(true)
        // never runs from here.
        if (buttonsAlwaysOn)
        {
            currentState = ButtonStates.highlighted;
            targetState = ButtonStates.highlighted;
        }

        // When leaving inactive, sets the selection from the active player at once, stores it as
        // last frame's value too and applies it with ToggleSelected.
        if (previousState == ButtonStates.inactive)
        {
            if (PlayerManager.Instance.activePlayer == player)
            {
                selected = true;
                previousFrameSelected = true;
            }
            else
            {
                selected = false;
                previousFrameSelected = false;
            }
            ToggleSelected();
        }
        switch (targetState)
        {
            case ButtonStates.inactive:
                // Deactivates only if the button is currently active, so the off sound plays once
                // per deactivation.
                if (active)
                {
                    ButtonActivation(false, reset);
                }
                anim.SetBool("Awake", false);
                anim.SetBool("Activate", false);
                // currentState is already inactive here, so the fade heads back to 0.
                ToggleSelected();
                break;

            case ButtonStates.highlighted:
                if (active)
                {
                    ButtonActivation(false, reset);
                }
                anim.SetBool("Awake", true);
                anim.SetBool("Activate", false);
                break;


            case ButtonStates.active:
                // Runs even when the button is already active, so the multi-button check and the
                // on sound repeat.
                ButtonActivation(true, reset);
                anim.SetBool("Awake", true);
                anim.SetBool("Activate", true);
                break;

            case ButtonStates.activeRelease:
                // Only schedules the release. The activated flag and the Animator flags stay as
                // they are until Update switches to highlighted.
                releaseDelayTime = Time.time + releaseDelay;
                break;
        }
    }

    /// <summary>
    /// Sets the activated flag. On activation it asks the multi-button event to check its buttons
    /// and plays onSound; on deactivation it plays offSound. Each sound plays only when its event
    /// path is set.
    /// </summary>
    public virtual void ButtonActivation(bool activate, bool reset)
    {
        active = activate;
        if (activate)
        {
            if (multiGroundButtonEvent)
            {
                multiGroundButtonEvent.CheckButtons();
            }
            if (onSound != "")
            {
                AudioManager.Instance.PlaySoundEffect(onSound);
            }
        }
        else
        {
            if (offSound != "")
            {
                AudioManager.Instance.PlaySoundEffect(offSound);
            }
        }
    }

    void ApplyMainColor(Color main)
    {
        for (int i = 0; i < mainColor.Length; i++)
        {
            // Null entries in the colour arrays are skipped.
            if(mainColor[i] != null)
            {
                mainColor[i].SetColor(main);
            }            
        }
    }

    void ApplyAccentColor(Color accent)
    {
        for (int i = 0; i < accentColor.Length; i++)
        {
            if (accentColor[i] != null)
            {
                accentColor[i].SetColor(accent);
            }
        }
    }
    void ApplyTertiaryColor(Color tertiary)
    {
        for (int i = 0; i < tertiaryColor.Length; i++)
        {
            if (tertiaryColor[i] != null)
            {
                tertiaryColor[i].SetColor(tertiary);
            }
        }
    }

    /// <summary>
    /// Hook called after each colour pass in Update; it does nothing here.
    /// </summary>
    protected virtual void ApplyHighlightedColor() { }    
    #endregion
}
