/*
 * Applies a lever's result to game objects, waypoint links and animators. Activate starts one
 * coroutine per target. Each waits its delay unless immediate, then applies the change only if
 * there is no lever or the lever's activated state equals the requested one, so a reset during the
 * wait cancels a pending turn-on. Turning off waits 15% of the delay.
 */
using System.Collections;
using UnityEngine;
using Sirenix.OdinInspector;

public class LeverControlled : MonoBehaviour
{
    [System.Serializable]
    public class ControlledAnimator
    {
        public Animator animator;
        [FMODUnity.EventRef]
        public string soundEffect;
        /// <summary>
        /// Seconds before the animator is switched on; switching off waits 0.15 of it, which is
        /// 0.225 s for the default 1.5.
        /// </summary>
        public float delay = 1.5f;
    }

    [HideInInspector]
    public Lever myLever;

    [InfoBox("If you want to turn on game objects after the lever is pulled, do it here.", InfoMessageType.Info)]
    public GameObject[] enableObjects;
    [InfoBox("If you want to activate off mesh links when the lever is pulled, drag your waypoints into here.", InfoMessageType.Info)]
    public Waypoint[] enableLinks;
    /// <summary>
    /// Shared by every object and link; animators use their own delay.
    /// </summary>
    [Tooltip("If you want the enabled links to be delayed"), Range(0f, 8f)]
    public float enableDelay;
    [InfoBox("Add any animators into this list and create a new bool parameter in the animator list.", InfoMessageType.Info)]
    public ControlledAnimator[] controlledAnimators;

    public void Activate(bool immediate, bool on)
    {
        foreach(GameObject go in enableObjects)
        {
            StartCoroutine(EnableGameObject(go, immediate, on));
        }

        foreach(Waypoint w in enableLinks)
        {
            StartCoroutine(EnableLink(w, immediate, on));
        }

        foreach (ControlledAnimator controlledAnimator in controlledAnimators)
        {
            StartCoroutine(SetBool(controlledAnimator, immediate, on));
        }
    }

    IEnumerator EnableGameObject(GameObject target, bool immediate, bool on)
    {
        float timeToDelayBy = enableDelay;

        if (!on)
        {
            // An enableDelay of 2 s gives 0.3 s when turning off.
            timeToDelayBy *= 0.15f;
        }

        if (!immediate)
        {
            yield return new WaitForSeconds(timeToDelayBy);
        }

        bool pullOrPushed = false;

        if (myLever == null)
        {
            pullOrPushed = true;
        }
        else if (on == myLever.activated)
        {
            pullOrPushed = true;
        }

        if (pullOrPushed)
        {
            target.SetActive(on);
        }
    }

    IEnumerator EnableLink(Waypoint waypoint, bool immediate, bool on)
    {
        float timeToDelayBy = enableDelay;

        if (!on)
        {
            timeToDelayBy *= 0.15f;
        }

        if (!immediate)
        {
            yield return new WaitForSeconds(timeToDelayBy);
        }

        bool pullOrPushed = false;

        if (myLever == null)
        {
            pullOrPushed = true;
        }
        else if (on == myLever.activated)
        {
            pullOrPushed = true;
        }

        if (pullOrPushed)
        {
            waypoint.linkActive = on;
        }
    }

    IEnumerator SetBool(ControlledAnimator controlledAnimator, bool immediate, bool on)
    {
        float timeToDelayBy = controlledAnimator.delay;

        if (!on)
        {
            timeToDelayBy *= 0.15f;
        }

        // Only the delayed path checks the lever state and plays a sound.
        if (!immediate)
        {
            yield return new WaitForSeconds(timeToDelayBy);

            bool pullOrPushed = false;

            if (myLever == null)
            {
                pullOrPushed = true;
            }
            else if (on == myLever.activated)
            {
                pullOrPushed = true;
            }

            if (pullOrPushed)
            {
                controlledAnimator.animator.SetBool("Activate", on);

                // Sound plays only when switching on and an event is set.
                if (controlledAnimator.soundEffect != "" && on == true)
                {
                    AudioManager.Instance.PlaySoundEffect(controlledAnimator.soundEffect);
                }
            }
        }
        else
        {
            controlledAnimator.animator.SetBool("Activate", on);
            // Normalized time 1 jumps the Activate state to its end, so the animator shows the
            // finished pose at once.
            controlledAnimator.animator.Play("Activate", 0, 1);
        }
    }
}
