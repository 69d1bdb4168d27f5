/*
 * Pulses a UI element's scale when player 0 presses either of two Rewired actions. Each press
 * restarts a timer that runs for lerpTime seconds of unscaled time, and the animation curve maps
 * progress to a blend between normal scale and maxScale on x and y. Input is ignored while the
 * game is paused unless scaleWhenPaused is set.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Rewired;

public class ScaleWhenPressed : MonoBehaviour
{
    [SerializeField] private string actionName;
    [SerializeField] private string actionName_Alt;
    /// <summary>
    /// The default curve reaches full size at 10% of the time and falls back to zero, so the
    /// element ends at normal scale; with lerpTime 0.5 it peaks at 0.05 s.
    /// </summary>
    [SerializeField] private AnimationCurve animationCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.1f, 1), new Keyframe(1, 0));
    [SerializeField] private float maxScale = 1.1f;
    [SerializeField] private float lerpTime = 0.5f;

    private bool useLerp;
    private float currentLerpTime;

    private Rewired.Player rewiredPlayer;

    private RectTransform rect;

    [SerializeField] private bool scaleWhenPaused = false;

    GameManager gameManager;
    float lastUpdateTime;

    // Start is called before the first frame update
    protected void Start()
    {
        gameManager = GameManager.Instance;
        useLerp = false;
        currentLerpTime = 0;
        rewiredPlayer = Rewired.ReInput.players.GetPlayer(0);
        rect = GetComponent<RectTransform>();
    }

    // Update is called once per frame
    protected void Update()
    {
        if(!gameManager.Pause || scaleWhenPaused)
        { 
            // A press of either action restarts the pulse from the beginning, even mid-pulse.
            if (rewiredPlayer.GetButtonDown(actionName))
            {
                currentLerpTime = 0f;
                useLerp = true;
            }
            else if (rewiredPlayer.GetButtonDown(actionName_Alt))
            {
                currentLerpTime = 0f;
                useLerp = true;
            }

            if (useLerp)
            {
                // Unscaled frame time, as Time.deltaTime is 0 while paused.
                currentLerpTime += Time.unscaledTime - lastUpdateTime;
                if (currentLerpTime > lerpTime)
                {
                    currentLerpTime = lerpTime;
                    useLerp = false;
                }

                float perc = currentLerpTime / lerpTime;
                perc = animationCurve.Evaluate(perc);

                // z stays at 1, so only the on-screen width and height grow.
                rect.localScale = Vector3.Lerp(new Vector3(1, 1, 1), new Vector3(maxScale, maxScale, 1.0f), perc);
            }
        }
        // Recorded every frame, even when the block above is skipped, so the next timed step
        // measures one frame of unscaled time rather than the whole gap.
        lastUpdateTime = Time.unscaledTime;
    }
}
