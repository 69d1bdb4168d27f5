using UnityEngine;
using System.Collections.Generic;
using Sirenix.OdinInspector;

/// <summary>
/// Base class for objects that move between integer positions over time, with blockers, actions,
/// audio and camera effects.
/// </summary>
public class Moveable : MonoBehaviour
{
    [System.Serializable]
    public class MoveableAction
    {
        public Waypoint waypoint;
        [ShowIf("waypoint", true), Indent(1)]
        public bool linkActive;
        [ShowIf("waypoint", true), Indent(1)]
        public bool offMeshLink;
        [ShowIf("waypoint", true)]
        public Waypoint linkWaypoint;
        public GameObject gameObject;
        [ShowIf("gameObject", true), Indent(1)]
        public bool turnOnOrOff;
        [ShowIf("gameObject", true), Indent(2)]
        public bool activeState;

        /// <summary>
        /// Applies this action to the waypoint link and object; a link waypoint is paired with it
        /// both ways.
        /// </summary>
        public void PerformAction()
        {
            if (waypoint != null)
            {
                waypoint.linkActive = linkActive;
                waypoint.offMeshLink = offMeshLink;

                if (linkWaypoint != null)
                {
                    linkWaypoint.linkActive = linkActive;
                    linkWaypoint.offMeshLink = offMeshLink;

                    waypoint.linkedWaypoint = linkWaypoint;
                    linkWaypoint.linkedWaypoint = waypoint;
                }
            }

            if (gameObject != null && turnOnOrOff)
            {
                gameObject.SetActive(activeState);
            }
        }
    }

    public enum MoveableTypes {
        Spinner,
        Mover,
        WeightedPlatform,
        Sled
    }

    [HeaderAttribute("Global Move Settings")]
    public MoveableTypes moveableType;
    public AnimationCurve lerpAdjuster; // Use this to set a custom curve allow lerping more/less
    public float moveSpeed = 1f;
    public bool canTriggerLerp = true; // Use this to stop lerping until onoff method sets it true
    [ReadOnly]
    public float lerpTime;
    float currentLerpTime;
    [HideInInspector]
    public float lerpPercent;
    bool useLerp = false;
    [HideInInspector]
    public bool forward;

    [Header("Blockers")]
    [Range(0f, 1f)]
    public float blockersUpTime = .1f;
    [Range(0f, 1f)]
    public float blockersDownTime = .8f;
	public GameObject[] blockers; // Invisible Objects to Blockers mosaic when opening up

	bool blockersUpTriggered;
	bool blockersDownTriggered;

    public List<int> playersOnPlatform;

    public int currentMoveablePosition;
    public int currentTargetMoveablePosition;
    public int targetMoveablePosition;
    int startMoveablePosition;

    [Header("Audio")]
    public bool triggersEnvAudio;
    public bool triggersEnvSimpleAudio; // One shots using newer FMOD Simple Audio API
    [FMODUnity.EventRef]
    public string audioClip;
    FMOD.Studio.EventInstance audioEvent;
    bool audioPlaying;
    public bool audioUsesButtonSwitch; // Audio plays back and forth depending on direction of moveable
    public bool hitWall = true; // This will add wall hit param to the sound to play alternate end sound effect

    [Header("Animation")]
    [SerializeField]
    bool autoMove;
    [SerializeField, ShowIf("autoMove", true), Indent(1), Range(0f, 10f)]
    float autoMoveInterval = 1f;
    [SerializeField, ShowIf("autoMove", true), Indent(1)]
    bool pingPong;
    bool previousDirection;
    float nextMoveTime;
    [Range(0, 2)]
    public int triggersCamShake;
    public bool triggersCamImpact;
    public Animator animator;

    [Header("Moveable Actions")]
    public MoveableAction[] StartActions;
    public MoveableAction[] InMotionActions;
    public MoveableAction[] EndActions;

    [Header("Visual Settings")]
    public ChangeVertexColors[] changeVertexColors;

    /// <summary>
    /// Blocks movement while the lerp is between blockersUpTime and blockersDownTime.
    /// </summary>
    public bool SafeToMove
    {
        get
        {
            if (useLerp)
            {
                if (lerpPercent > blockersUpTime && lerpPercent < blockersDownTime)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            else
            {
                return true;
            }
        }
    }
    
    public virtual void Start()
    {
        useLerp = false;
        // Begins with the lerp already counted as finished.
        currentLerpTime = moveSpeed;
        lerpTime = moveSpeed;
        lerpPercent = 0.0f;

        if (autoMove)
        {
            nextMoveTime = autoMoveInterval;
        }

        foreach (GameObject go in blockers) // Turn off blockers
        {
            go.SetActive(false);
        }
    }

    /// <summary>
    /// Shifts every position counter by offset from the starting position and makes that the new
    /// start.
    /// </summary>
    public virtual void ApplyOffset(int offset)
    {
        currentMoveablePosition = startMoveablePosition + offset;
        currentTargetMoveablePosition = currentMoveablePosition;
        startMoveablePosition = currentMoveablePosition;
        targetMoveablePosition = currentMoveablePosition;
    }

    // Update is called once per frame
    public virtual void Update ()
    {
        if (useLerp)
        {
            //step 1 increment lerp timer and check it is outside of the lerp time
            currentLerpTime += Time.deltaTime;            
            //step 2 if the lerp time is shorter than the progress along the timer, clamp the timer to the end of lerp time, else calculate percentage
            if (currentLerpTime > lerpTime) // If done moving
            {
                currentLerpTime = lerpTime;
                currentMoveablePosition = currentTargetMoveablePosition; // Set current Equal to target. 
                // This should only be changed when the moveable reaches either end of the lerp
                useLerp = false; // Stop lerping.  Allows lerps over a period of time instead of immediate action (icicle example where it breaks from the weight of player and waits a second to start falling)
                lerpPercent = 1.0f; // Set lerpPercent to one just to be safe. 
                // A reversal's extra half second ends with its move; subclasses set their own time
                // for each move in StartLerp.
                lerpTime = moveSpeed;
                if (triggersCamShake > 0)
                {
                    CameraMaster.Instance.Shake = 0;
                }

                // Any steps queued during this lerp start the next lerp straight away.
                if (currentMoveablePosition != targetMoveablePosition) // This handles start of lerp to the end of lerp.  Player approaches, lerp over time, hits bottom, immediately starts back to start position. 
                {
                    StartLerp(false, false);
                }

                if (autoMove)
                {
                    nextMoveTime = Time.time + autoMoveInterval;
                }
            }
            else //calculate the lerp percentage
            {
                lerpPercent = (currentLerpTime / lerpTime);
                // The curve reshapes linear progress, so later checks use the curved value.
                lerpPercent = lerpAdjuster.Evaluate(lerpPercent);    
            }

            //step 3 activate blockers at required percentage
            if (lerpPercent > blockersUpTime && blockersUpTriggered == false)
            {
                foreach (GameObject go in blockers) // Turn on Blockers
                {
                    go.SetActive(true);
                }
                blockersUpTriggered = true;
            }

            if (lerpPercent > blockersDownTime && blockersDownTriggered == false)
            {
                foreach (GameObject go in blockers) // Turn off Blockers
                {
                    go.SetActive(false);
                }
                blockersDownTriggered = true;

                if (triggersCamImpact)
                {
                    CameraMaster.Instance.Impact();
                }

                // Reaching the start position runs StartActions; any other target runs EndActions.
                if (targetMoveablePosition == startMoveablePosition)
                {
                    TriggerActions(StartActions);
                }
                else
                {
                    TriggerActions(EndActions);
                }

                StopSoundEffect();
            }

            LerpActions();
        }
        else
        {
            if (autoMove)
            {
                if (Time.time > nextMoveTime)
                {
                    if (pingPong)
                    {
                        if (previousDirection)
                        {
                            // Ping-pong flips direction each time; without it the moveable keeps
                            // stepping forward.
                            SetTargetPosition(false, false);
                        }
                        else
                        {
                            SetTargetPosition(true, false);
                        }
                    }
                    else
                    {
                        SetTargetPosition(true, false);
                    }
                }
            }
        }
    }

    //step 4 do any specific lerp things with overriden methods
    protected virtual void LerpActions()
    {

    }

    public virtual void AddPlayer(int player, bool reset)
    {
        if (!playersOnPlatform.Contains(player))
        {
            playersOnPlatform.Add(player);
        }
    }

    public virtual void RemovePlayer(int player, bool reset)
    {
        if (playersOnPlatform.Contains(player))
        {
            playersOnPlatform.Remove(player);
        }
    }

    //step 7 set lerping off/on
    public virtual void SetTargetPosition(bool moveForward, bool reset)
    {
        bool directionChanged = false;

        if (forward != moveForward)
        {
            directionChanged = true;
            forward = moveForward;
        }

        if (forward)
        {
            targetMoveablePosition++;
        }
        else
        {
            targetMoveablePosition--;
        }

        if (!useLerp)
        {
            StartLerp(false, reset);
        }
        else
        {
            if (directionChanged)
            {
                StartLerp(true, reset);
            }
        }

        previousDirection = moveForward;
    }

    /// <summary>
    /// Does nothing while canTriggerLerp is false.
    /// </summary>
    public virtual void StartLerp(bool moveStopped, bool reset)
    {
        //step 8 use on/off method to allow movement of lerp once moveSpeed has landed and lerped up
        if (canTriggerLerp)
        {
            if (moveStopped)
            {
                if (audioPlaying && audioUsesButtonSwitch)
                {
                    if (forward)
                    {
                        audioEvent.setParameterByName("Button", 0);
                    }
                    else
                    {
                        audioEvent.setParameterByName("Button", 1);
                    }
                }

                // A reversal mid-move adds half a second and keeps the blockers up.
                lerpTime += 0.5f;

                foreach (GameObject go in blockers) // It's very like multiple moveable blocks getting stomped then chaining back and forth.  It is more fun if they get to finish!  
                {
                    go.SetActive(true);
                }
            }
            else
            {
                blockersUpTriggered = false;
            }

            TriggerActions(InMotionActions);

            // Weighted platforms play no sound and do not advance currentTargetMoveablePosition
            // here.
            if (moveableType != MoveableTypes.WeightedPlatform)
            {
                StartSoundEffect();

                if (forward)
                {
                    currentTargetMoveablePosition++;
                }
                else
                {
                    currentTargetMoveablePosition--;
                }
            }

            if (triggersCamShake > 0)
            {
                CameraMaster.Instance.Shake = 1;
            }

            blockersDownTriggered = false;
            currentLerpTime = 0;
            lerpPercent = 0.0f; // Restore to start
            useLerp = true;
        }
    }

    public virtual void StartSoundEffect()
    {
        if (AudioManager.Instance.allowFMODCalls && audioClip != "" && !audioPlaying)
        {
            // Only one event instance at a time; audioPlaying stops a second one.
            audioPlaying = true;
            audioEvent = FMODUnity.RuntimeManager.CreateInstance(audioClip);

            if (audioUsesButtonSwitch)
            {
                if (!forward)
                {
                    audioEvent.setParameterByName("Button", 1);
                }
            }

            audioEvent.start();
        }
    }

    void StopSoundEffect()
    {
        if (AudioManager.Instance.allowFMODCalls && audioClip != "" && audioPlaying)
        {

            // With hitWall, the End parameter lets the event finish itself; otherwise it fades
            // out.
            if (hitWall)
            {
                audioEvent.setParameterByName("End", 1);
            }
            else
            {
                audioEvent.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
            }
            
            audioPlaying = false;
            audioEvent.release();
        }
    }

    void OnDestroy()
    {
        if (AudioManager.Instance.allowFMODCalls && audioClip != "" && audioEvent.isValid())
        {
            audioEvent.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
            audioEvent.release();
        }
    }

    void TriggerActions(MoveableAction[] actions)
    {
        int actionCount = actions.Length;
        for (int i = 0; i < actionCount; i++)
        {
            if (actions[i] != null)
            {
                actions[i].PerformAction();
            }
        }
    }
}
