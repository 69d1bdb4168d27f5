using UnityEngine;

/// <summary>
/// Handle sliding to the next menu.
/// </summary>
public class SlideToNext : MonoBehaviour
{
    public MainMenuManager mainMenuManager;
    public Animator canvasAnimator;

    public MainMenuManager.MenuStates defaultState;
    public MainMenuManager.MenuStates targetState;
    public string animationClipName;

    public bool forward = false;

    private bool useTouch = false;
    private float xStart;
    private float slidePercent = 0;
    private float previousPercent;

    [SerializeField] private bool blockForLegal = false;

    /// <summary>
    /// Starting to drag the slider.
    /// </summary>
    public void StartDrag()
    {
        // Until the legal agreement is accepted, all three drag handlers return early and the menu
        // cannot be slid.
        if (blockForLegal && !mainMenuManager.HasAgreed)
            return;

        canvasAnimator.SetBool("Dragging", true);

        if (Input.touchCount > 0)
        {
            useTouch = true;
            // Touch or mouse is chosen once at drag start, and Dragging keeps reading that same
            // source.
            xStart = Input.GetTouch(0).position.x;
        }
        else
        {
            useTouch = false;
            xStart = Input.mousePosition.x;
        }

        slidePercent = 0;
        previousPercent = 0;
    }

    /// <summary>
    /// In the middle of dragging with the mouse or touch up still to be determined.
    /// </summary>
    public void Dragging()
    {
        if (blockForLegal && !mainMenuManager.HasAgreed)
            return;

        previousPercent = slidePercent;

        if (useTouch)
        {
            // The distance is divided by screen width, so a drag across the whole screen is 1. On
            // a 1920-wide screen, 480 px gives 0.25. forward counts leftward movement.
            if (forward)
                slidePercent = (xStart - Input.GetTouch(0).position.x) / Screen.width;
            else
                slidePercent = (Input.GetTouch(0).position.x - xStart) / Screen.width;
        }
        else
        {
            if (forward)
                slidePercent = (xStart - Input.mousePosition.x) / Screen.width;
            else
                slidePercent = (Input.mousePosition.x - xStart) / Screen.width;
        }

        // Clamp the value for safety.
        if (slidePercent <= 0.0f)
            slidePercent = 0.0f;

        if (slidePercent >= 1.0f)
            slidePercent = 1.0f;

        // Drag the UI during input manually so no matter how fast the user is the menu stays in line with the drag.
        canvasAnimator.SetFloat("Speed", 0);
        canvasAnimator.Play(animationClipName, 0, slidePercent);
    }

    /// <summary>
    /// Ending the drag and determining which full menu to switch to if successful.
    /// </summary>
    public void EndDrag()
    {
        if (blockForLegal && !mainMenuManager.HasAgreed)
            return;

        canvasAnimator.SetBool("Dragging", false);

        // If the last drag movement was toward the target menu.
        if (previousPercent < slidePercent)
        {
            mainMenuManager.SwitchMenuState(targetState);
        }
        else
        {
            mainMenuManager.SwitchMenuState(defaultState);
            // Speed -1 plays the clip backwards from the current frame.
            canvasAnimator.SetFloat("Speed", -1);
        }
    }
}
