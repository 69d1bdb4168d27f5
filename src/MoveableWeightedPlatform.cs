/*
 * Moves a platform between indexed points in myTargets, in step with a partner platform. Whenever
 * a player is added or removed, TriggerPlatformMove compares the player counts on both platforms.
 * It then writes target indices 0, 1 or 2 into this platform and its partner, and starts a lerp on
 * each. StartLerp records the start point, the duration and the wall flag, and tells the gears how
 * many indices to move. Each LerpActions frame moves the platform, advances the gears and rescales
 * the rope pieces to the new distance.
 */
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;

public class MoveableWeightedPlatform : Moveable
{
    public Transform platform;
    private Vector3 startPos;
    public Transform ropeHeight;
    public Transform[] ropeGeo;
    public int startingPosition;
    public List<MoveableTarget> myTargets;
    [Header("Weighted Platform Specific")]
    public Transform sign;
    public MoveableWeightedPlatform weightedPlatformPartner;

    [SerializeField]
    private Gear[] gears;

    /// <summary>
    /// Each rope piece's local z scale is set to the platform-to-ropeHeight distance minus one, so
    /// a distance of 5 gives a scale of 4. Nothing happens without a ropeHeight, and null pieces
    /// are skipped.
    /// </summary>
    void CalculateRopeHeight()
    {
        if(ropeHeight != null)
        {
            for(int i = 0; i < ropeGeo.Length; i++)
            {
                if(ropeGeo[i] != null)                
                    ropeGeo[i].localScale = new Vector3(1, 1, Vector3.Distance(platform.position, ropeHeight.position) - 1);                
            }
        }
    }

    public override void Start()
    {
        base.Start();
        // All three position fields start at startingPosition, so the first count comparison
        // measures against it; myTargets must have an entry at that index or the lookup below
        // throws.
        currentMoveablePosition = startingPosition;
        currentTargetMoveablePosition = startingPosition;
        targetMoveablePosition = startingPosition;
        startPos = myTargets[startingPosition].transform.position;
        platform.position = startPos;

        if (sign != null)
        {
            // The sign is only hidden here, when the start index is not 2; it is never switched on
            // in this method.
            if (startingPosition != 2)
                sign.gameObject.SetActive(false);

            if (animator != null)
            {
                animator.SetInteger("Position", startingPosition);

                if (startingPosition != 2)
                {
                    // Any start other than 2 plays "InAir" from a random normalized time, so
                    // several such platforms don't animate in step.
                    animator.Play("InAir", -1, Random.Range(0.0f, 1.0f));
                }
            }
        }

        CalculateRopeHeight();
    }

    public override void AddPlayer(int player, bool reset)
    {
        base.AddPlayer(player, reset);
        // Adding and removing players both re-run the same count comparison.
        TriggerPlatformMove(reset);
    }

    public override void RemovePlayer(int player, bool reset)
    {
        base.RemovePlayer(player, reset);
        TriggerPlatformMove(reset);
    }

    private void TriggerPlatformMove(bool reset)
    {
       // The branches run in order: both empty returns each platform to its own start; more
       // players here sends this to 2 and the partner to 0; fewer sends this to 0 and the partner
       // to 2; one each sends both to 1. Equal counts above one, such as 2 and 2, match no branch
       // and nothing moves.
       if(weightedPlatformPartner != null)
       {
            bool successful = false;
            if (playersOnPlatform.Count == 0 && weightedPlatformPartner.playersOnPlatform.Count == 0)
            {
                //check to adjust back to the starting position
                if (targetMoveablePosition != startingPosition || weightedPlatformPartner.targetMoveablePosition != weightedPlatformPartner.startingPosition)
                {
                    currentTargetMoveablePosition = startingPosition;
                    targetMoveablePosition = startingPosition;

                    weightedPlatformPartner.targetMoveablePosition = weightedPlatformPartner.startingPosition;
                    weightedPlatformPartner.currentTargetMoveablePosition = weightedPlatformPartner.startingPosition;

                    if(triggersEnvAudio && !reset)
                        AudioManager.Instance.RandomEnvLayer(4, 7);

                    successful = true;
                }   
            }
            else if (playersOnPlatform.Count > weightedPlatformPartner.playersOnPlatform.Count)
            {
                //check to make this platform go higher
                if (targetMoveablePosition != 2 || weightedPlatformPartner.targetMoveablePosition != 0)
                {
                    currentTargetMoveablePosition = 2;
                    targetMoveablePosition = 2;

                    weightedPlatformPartner.targetMoveablePosition = 0;
                    weightedPlatformPartner.currentTargetMoveablePosition = 0;

                    if (triggersEnvAudio && !reset)
                        AudioManager.Instance.RandomEnvLayer(4, 7);

                    successful = true;
                }
            }
            else if (playersOnPlatform.Count < weightedPlatformPartner.playersOnPlatform.Count)
            {
                //check to make this platform go lower
                if (targetMoveablePosition != 0 || weightedPlatformPartner.targetMoveablePosition != 2)
                {
                    currentTargetMoveablePosition = 0;
                    targetMoveablePosition = 0;

                    weightedPlatformPartner.targetMoveablePosition = 2;
                    weightedPlatformPartner.currentTargetMoveablePosition = 2;

                    if (triggersEnvAudio && !reset)
                        AudioManager.Instance.RandomEnvLayer(1, 4);

                    successful = true;
                }
            }
            else if (playersOnPlatform.Count == 1 && weightedPlatformPartner.playersOnPlatform.Count == 1)
            {
                //both platforms are matched with 1 player, bring them to the middle
                if (targetMoveablePosition != 1 || weightedPlatformPartner.targetMoveablePosition != 1)
                {
                    currentTargetMoveablePosition = 1;
                    targetMoveablePosition = 1;

                    weightedPlatformPartner.targetMoveablePosition = 1;
                    weightedPlatformPartner.currentTargetMoveablePosition = 1;

                    if (triggersEnvAudio && !reset)
                        AudioManager.Instance.RandomEnvLayer(4, 7);

                    successful = true;
                }
            }

            // Nothing lerps or counts toward the achievement unless a target actually changed.
            // Emptying both platforms starts the return but does not count as a use, nor does a
            // move made by undo (reset).
            if (successful)
            {
                if (!reset && (playersOnPlatform.Count > 0 || weightedPlatformPartner.playersOnPlatform.Count > 0))
                    AchievementManager.Instance.IncrementPlatformsUsed();

                // This platform starts the lerp for both platforms, so the partner's targets and
                // timing are set from this call.
                StartSoundEffect();
                StartLerp(true, reset);
                weightedPlatformPartner.StartLerp(true, reset);
            }
       }
       else
       {
            Debug.Log("Missing weighted platform partner!");
       }     
    }

    protected override void LerpActions()
    {
        base.LerpActions();

        // The platform moves from the startPos captured in StartLerp towards the current target's
        // position, so a retarget mid-move continues from wherever the platform stood.
        platform.position = Vector3.Lerp(startPos, myTargets[targetMoveablePosition].transform.position, lerpPercent);

        int _length = gears.Length;
        for (int i = 0; i < _length; i++)
        {
            if (gears[i] != null)
                gears[i].LerpActions(lerpPercent);
        }

        CalculateRopeHeight();
    }

    /// <summary>
    /// If the target index falls outside myTargets, the platform keeps its old start point and
    /// duration. The gears and the base class are still called, with canTriggerLerp false.
    /// </summary>
    public override void StartLerp(bool moveStopped, bool reset)
    {
        canTriggerLerp = true;
        if (animator != null)
            animator.SetInteger("Position", targetMoveablePosition);

        if (targetMoveablePosition > myTargets.Count - 1 || targetMoveablePosition < 0)
            canTriggerLerp = false;

        if (canTriggerLerp)
        {
            startPos = platform.position;
            hitWall = myTargets[targetMoveablePosition].HitsWall;
            // The duration is the distance times moveSpeed, for example 3 units at moveSpeed 0.5
            // gives 1.5, cut to 0.3 on reset.
            lerpTime = Vector3.Distance(startPos, myTargets[targetMoveablePosition].transform.position) * moveSpeed;
            
            if (reset)
                lerpTime *= 0.2f;        
        }

        int _length = gears.Length;
        for(int i = 0; i < _length; i++)
        {
            if (gears[i] != null)
                gears[i].StartLerp(canTriggerLerp, targetMoveablePosition - currentMoveablePosition);
        }
        base.StartLerp(moveStopped, reset);
    }

}
