/*
 * Shows and hides scene objects to match the active input method read from the game manager. The
 * method chosen has its Show list activated and its Hide list deactivated, and the lists of the
 * other methods are left untouched. The switch runs on Start and OnEnable, then in Update whenever
 * the manager's InputMethod differs from its InputMethodDelta. While the game is paused, the
 * switch can be held back until it is unpaused.
 */
using UnityEngine;

public class InputSwap : MonoBehaviour
{
    [SerializeField]
    private bool updateOnPause = false;

    [SerializeField]
    private GameObject[] mouseShow;
    [SerializeField]
    private GameObject[] mouseHide;
    [SerializeField]
    private GameObject[] keyboardShow;
    [SerializeField]
    private GameObject[] keyboardHide;
    [SerializeField]
    private GameObject[] touchShow;
    [SerializeField]
    private GameObject[] touchHide;
    [SerializeField]
    private GameObject[] gamepadShow;
    [SerializeField]
    private GameObject[] gamepadHide;

    GameManager gameManager;

    /// <summary>
    /// Set when a change arrives during pause with updateOnPause off. Update reads and clears it on
    /// the first unpaused frame.
    /// </summary>
    bool switchAfterPause;

    private void Start()
    {
        gameManager = GameManager.Instance;
        SwitchForInput(gameManager.InputMethod);
        switchAfterPause = false;
    }

    /// <summary>
    /// OnEnable can run before Start, so the manager is fetched here if it is still unset. The null
    /// check skips the switch when no instance exists yet.
    /// </summary>
    private void OnEnable()
    {
        if(gameManager == null)
        {
            gameManager = GameManager.Instance;
        }

        if(gameManager != null)
        {
            SwitchForInput(gameManager.InputMethod);
        }
    }

    private void Update()
    {
        // A mismatch between InputMethod and InputMethodDelta is treated as an input change this
        // frame.
        if(gameManager.InputMethod != gameManager.InputMethodDelta)
        {
            //Only switch after pause if that's what you want it to do, altherwise, switch right now:

            if (updateOnPause)
            {
                SwitchForInput(gameManager.InputMethod);
            }
            else
            {
                //Don't switch if paused:

                if (gameManager.Pause)
                {
                    switchAfterPause = true;                    
                }
                else
                {
                    SwitchForInput(gameManager.InputMethod);
                }
                
            }

        }

        // This is checked every frame, so a deferred switch fires once on the first frame with
        // Pause false, and then the flag is reset.
        if(!gameManager.Pause && switchAfterPause)
        {
            SwitchForInput(gameManager.InputMethod);
            switchAfterPause = false;
        }
    }

    /// <summary>
    /// Each case touches only its own two arrays, and null entries are skipped. An enum value with
    /// no case changes nothing. Show runs before Hide, so an object listed in both ends up
    /// inactive.
    /// </summary>
    private void SwitchForInput(GameManager.InputMethods targetMethod)
    {
        int length = 0;

        switch (targetMethod)
        {
            case GameManager.InputMethods.Gamepad:

                length = gamepadShow.Length;
                for (int i = 0; i < length; i++)
                {
                    if(gamepadShow[i] != null)
                        gamepadShow[i].SetActive(true);
                }

                length = gamepadHide.Length;
                for (int i = 0; i < length; i++)
                {
                    if (gamepadHide[i] != null)
                        gamepadHide[i].SetActive(false);
                }

            break;
            case GameManager.InputMethods.Keyboard:

                length = keyboardShow.Length;
                for (int i = 0; i < length; i++)
                {
                    if (keyboardShow[i] != null)
                        keyboardShow[i].SetActive(true);
                }
                
                length = keyboardHide.Length;
                for (int i = 0; i < length; i++)
                {
                    if (keyboardHide[i] != null)
                        keyboardHide[i].SetActive(false);
                }
                
            break;
            case GameManager.InputMethods.Mouse:

                length = mouseShow.Length;
                for (int i = 0; i < length; i++)
                {
                    if (mouseShow[i] != null)
                        mouseShow[i].SetActive(true);
                }

                length = mouseHide.Length;
                for (int i = 0; i < length; i++)
                {
                    if (mouseHide[i] != null)
                        mouseHide[i].SetActive(false);
                }

            break;
            case GameManager.InputMethods.Touch:

                length = touchShow.Length;
                for (int i = 0; i < length; i++)
                {
                    if (touchShow[i] != null)
                        touchShow[i].SetActive(true);
                }

                length = touchHide.Length;
                for (int i = 0; i < length; i++)
                {
                    if (touchHide[i] != null)
                        touchHide[i].SetActive(false);
                }

            break;
        }
    }
}
