/*
 * Animates a collectable indicator. A collection in the first half second after load uses the
 * CollectedOnLoad state; otherwise the indicator shows, and Update hides it again after
 * visibleDuration seconds.
 */
using UnityEngine;

public class UI_Collectable : MonoBehaviour
{
    private Animator anim;
    private float invisibleTime;
    private bool visible;
    float visibleDuration = 3f;
    public bool Visible
    {
        set
        {
            visible = value;
            
            anim.SetBool("Visible", false);
        }
    }
    public bool Collected
    {
        set
        {
            if (anim == null)
            {
                anim = GetComponent<Animator>();
            }
            if (Time.timeSinceLevelLoad < 0.5f)
            {
                anim.SetBool("CollectedOnLoad", value);
            }
            else
            {
                // Example: a collection at Time.time 10 gives invisibleTime 13, so Update clears
                // Visible just after 13.
                invisibleTime = Time.time + visibleDuration;
                visible = true;
                anim.SetBool("Visible", true);
            }

            anim.SetBool("Collected", value);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (visible && Time.time > invisibleTime)
        {
            Visible = false;
        }
    }
}
