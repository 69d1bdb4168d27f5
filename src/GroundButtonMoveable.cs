/*
 * Lets a floor button drive a list of moveables and animators, each after its own delay. Awake
 * registers the button with its checkpoint and hands the button's player to every vertex-colour
 * component of the driven moveables. Start shifts each moveable by its start offset unless the
 * checkpoint is already complete. Each press or release calls the base activation and then a
 * coroutine that walks the list in order, so delays add up: on delays of 1 and 2 seconds act at 1
 * and 3 seconds. A switchedOn flag per entry pairs every on step with one off step.
 */
using UnityEngine;
using System.Collections;
using Sirenix.OdinInspector;

public class GroundButtonMoveable : GroundButton
{
    [System.Serializable]
    public class ControlledByGroundButton
    {
        public Moveable moveable;
        [ShowIf("moveable", true), Indent(1)]
        public bool moveDirection;
        [Tooltip("Use Activate parameter to control animator controlled moveables")]
        public Animator animator;
        /// <summary>
        /// Added to the moveable's position by ApplyOffset in Start.
        /// </summary>
        public int offsetOnStart;
        /// <summary>
        /// Waited before this entry and counted from when the previous entry acted, not from the
        /// press.
        /// </summary>
        public float onDelay;
        public float offDelay;
        // Set by the on step and cleared by the off step, so each on step is undone once
        [System.NonSerialized]
        public bool switchedOn;
    }

    [FoldoutGroup("Advanced Settings")]
    public GameObject buttonCircle;
    [FoldoutGroup("Advanced Settings")]
    public GameObject buttonSquare;
    [FoldoutGroup("Advanced Settings")]
    public GameObject buttonTriangle;
    [FoldoutGroup("Advanced Settings")]
    public MeshRenderer buttonFrame;

    [PropertyOrder(5)]
    public ControlledByGroundButton[] controlledByMe;

    public override void Awake()
    {
        base.Awake();

        myCheckpoint.moveableButtons.Add(this);
        UpdateMoveableColors();
    }

    private void Start()
    {
        // A completed checkpoint keeps its moveables where they are, without the start offset.
        if (myCheckpoint.checkpointState != Checkpoint.CheckpointStates.complete)
        {
            for (int i = 0; i < controlledByMe.Length; i++)
            {
                if (controlledByMe[i].moveable != null)
                {
                    controlledByMe[i].moveable.ApplyOffset(controlledByMe[i].offsetOnStart);
                }
            }
        }            
    }

    void UpdateMoveableColors()
    {
        foreach (ControlledByGroundButton controlledMoveable in controlledByMe)
        {
            if (controlledMoveable.moveable != null)
            {
                foreach(ChangeVertexColors changeVC in controlledMoveable.moveable.changeVertexColors)
                {
                    changeVC.Player = player;
                }
            }
        }
    }

    public override void ButtonActivation(bool activate, bool reset)
    {
        base.ButtonActivation(activate, reset);
        // The base call sets active first; the coroutine compares it with activate after each wait.
        StartCoroutine(ButtonActivationActions(activate, reset));
    }  

    IEnumerator ButtonActivationActions(bool activate, bool reset)
    {
        if (active && activate)
        {
            if (controlledByMe != null)
            {
                for (int i = 0; i < controlledByMe.Length; i++)
                {
                    yield return new WaitForSeconds(controlledByMe[i].onDelay);
                    // Acts only when the button state still matches the request after the wait, so
                    // a press released during its delay does nothing (nor does its release).
                    if (!active || controlledByMe[i].switchedOn)
                        continue;
                    controlledByMe[i].switchedOn = true;

                    if (controlledByMe[i].moveable != null)
                    {
                        controlledByMe[i].moveable.SetTargetPosition(controlledByMe[i].moveDirection, reset);
                    }

                    // Animators see the Activate bool set to true on press and false on release.
                    if (controlledByMe[i].animator != null)
                    {
                        controlledByMe[i].animator.SetBool("Activate", activate);
                    }
                }
            }
        }
        else if (!active && !activate)
        {
            if (controlledByMe != null)
            {
                for (int i = 0; i < controlledByMe.Length; i++)
                {
                    yield return new WaitForSeconds(controlledByMe[i].offDelay);
                    // Skips entries the press never switched on, and stops turning entries off
                    // once the button is pressed again during a wait.
                    if (active || !controlledByMe[i].switchedOn)
                        continue;
                    controlledByMe[i].switchedOn = false;

                    if (controlledByMe[i].moveable != null)
                    {
                        // Moves opposite to the press: with moveDirection true the release calls
                        // SetTargetPosition(false), taking the target one step back.
                        if (controlledByMe[i].moveDirection)
                        {
                            controlledByMe[i].moveable.SetTargetPosition(false, reset);
                        }
                        else
                        {
                            controlledByMe[i].moveable.SetTargetPosition(true, reset);
                        }
                    }

                    if (controlledByMe[i].animator != null)
                    {
                        controlledByMe[i].animator.SetBool("Activate", activate);
                    }
                }                
            }
        }
    }
}
