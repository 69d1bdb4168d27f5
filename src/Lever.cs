/*
 * A one-shot lever waypoint that switches its LeverControlled targets on. Awake registers it with
 * its checkpoint and gives each target a back reference. ActivateTile works once until ResetLever
 * clears activated, re-enables the collider and turns every target off again.
 */
using UnityEngine;

public class Lever : Waypoint
{
    [Header("Lever Settings")]
    public CapsuleCollider capCol;

    public LeverControlled[] leverControlled;
    [FMODUnity.EventRef, SerializeField]
    private string soundEffect;
    public Checkpoint myCheckpoint;

    public bool RestorePointReset;

    public override void Awake()
    {
        base.Awake();

        myCheckpoint.levers.Add(this);

        foreach(LeverControlled lc in leverControlled)
        {
            lc.myLever = this;
        }
    }

    public override void ActivateTile(bool activate)
    {
        // Later calls are ignored until ResetLever, and the collider is disabled so the lever
        // can't be used again.
        if (!activated)
        {
            activated = activate;
            capCol.enabled = false;

            if (activate)
            {
                // Within the first 0.5 s after the level loads, the pull is restored silently:
                // there is no camera move or sound, and the Pull animation jumps to its end.
                if (Time.timeSinceLevelLoad > 0.5f)
                {
                    if (activatedAnimator != null)
                    {
                        activatedAnimator.SetBool("Activate", activate);
                    }

                    CameraMaster.Instance.PanZoomRelease(true, 3f);
                    AudioManager.Instance.PlaySoundEffect(soundEffect);
                }
                else
                {
                    // A lever with no animator has no pose to snap; its targets are still switched.
                    if (activatedAnimator != null)
                    {
                        activatedAnimator.SetBool("Activate", activate);
                        activatedAnimator.Play("Pull", 0, 1);
                    }
                }
            }

            foreach(LeverControlled lc in leverControlled)
            {
                // The same time test picks delayed steps for a live pull and immediate ones during
                // the restore window.
                if (Time.timeSinceLevelLoad > 0.5f)
                {
                    lc.Activate(false, true);
                }
                else
                {
                    lc.Activate(true, true);
                }
            }         
        }
    }

    public void ResetLever()
    {
        activated = false;
        capCol.enabled = true;

        if (activatedAnimator != null)
        {
            activatedAnimator.SetBool("Activate", false);
        }
        
        foreach (LeverControlled lc in leverControlled)
        {
            lc.Activate(false, false);
        }

        RestorePointReset = false;
    }
}
