/*
 * Turns a Moveable into a sled that launches when a player steps on. Adding a player at start
 * position 0 sets the target position, plays the voice clip and sets the player animator's Sled
 * flag. LerpActions then drives the sled's SledTime along the lerp and clears the player's Sled
 * flag near the end.
 */
using System.Collections.Generic;
using UnityEngine;

public class MoveableSled : Moveable
{
    [Header("Sled Stuff")]
    public Transform lookTarget;
    private Animator playerAnim;
    
    [FMODUnity.EventRef]
    [SerializeField]
    private string voiceClip;
    
    public override void Start()
    {
        base.Start();

        currentMoveablePosition = 0;
        currentTargetMoveablePosition = 0;

    }

    public override void AddPlayer(int player, bool reset)
    {
        // A player already on the platform is ignored, so each player is listed once.
        if (playersOnPlatform.Count == 0 || !playersOnPlatform.Contains(player))
        {
            playersOnPlatform.Add(player);

            // The sled launches only when this is not a reset, the target is position 0, and the
            // player's path list is empty. Setting canTriggerLerp to false afterwards blocks the
            // reset return in RemovePlayer.
            if (!reset && targetMoveablePosition == 0 && PlayerManager.Instance.player[player].thePath.Count == 0)
            {
                playerAnim = PlayerManager.Instance.player[player].anim;
                playerAnim.SetBool("Sled", true);
                SetTargetPosition(true, false);
                lerpTime = moveSpeed;
                canTriggerLerp = false;
                
                if(voiceClip != "")
                {
                    AudioManager.Instance.PlaySoundEffect(voiceClip);
                }

            }

        }
    }

    public override void RemovePlayer(int player, bool reset)
    {
        if (playersOnPlatform.Contains(player))
        {
            playersOnPlatform.Remove(player);

            // On reset, a sled at target 1 whose canTriggerLerp is still set is sent back. Its
            // lerpTime becomes moveSpeed × 0.2, so a moveSpeed of 5 gives 1.
            if (reset && targetMoveablePosition == 1 && canTriggerLerp)
            {

                SetTargetPosition(false, false);
                lerpTime = moveSpeed * 0.2f;
            }
        }
    }

    protected override void LerpActions()
    {
        animator.SetFloat("SledTime", Mathf.Lerp(currentMoveablePosition, currentTargetMoveablePosition, lerpPercent));
        // Past 90% of the lerp the player's Sled flag is cleared. The reference is then dropped,
        // so this happens only once per launch.
        if (playerAnim != null && lerpPercent > 0.9f)
        {
            playerAnim.SetBool("Sled", false);
            playerAnim = null;
        }
    }
}
