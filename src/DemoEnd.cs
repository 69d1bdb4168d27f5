using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Returns to the main menu after a timeout or a button press, whichever comes first.
/// </summary>
public class DemoEnd : MonoBehaviour
{
    public float waitForFade = 15f;
    bool buttonPressed;
    AsyncOperation ao;
    void Start()
    {
        StartCoroutine(WaitAndLoadMainMenu());
    }

    public void LoadMenu()
    {
        if (!buttonPressed)
            StartCoroutine(LoadMainMenu());
    }

    IEnumerator WaitAndLoadMainMenu()
    {
        yield return new WaitForSeconds(waitForFade);
        // buttonPressed is set inside LoadMainMenu, so an earlier press stops the timed load (or a
        // second press) from running it a second time.
        if (!buttonPressed)
            StartCoroutine(LoadMainMenu());
    }

    IEnumerator LoadMainMenu()
    {
        buttonPressed = true;

        InputHelper.Instance.FadeAnimator.SetTrigger("FadeOut");
        AudioManager.Instance.StopCurrentSong(true);
        // Two seconds lets the fade-out and song stop play before the scene changes.
        yield return new WaitForSeconds(2f);
        GameManager.Instance.ResetExpoMode();
        SceneManager.LoadScene(1);
    }
}
