using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SplashScreen : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(SplashScreenActions());
    }

    /// <summary>
    /// Load the next scene
    /// </summary>
    private IEnumerator SplashScreenActions()
    {
        // Three seconds on the splash, then one second for the fade, then build index 1 loads.
        yield return new WaitForSeconds(3f);
        InputHelper.Instance.FadeAnimator.SetTrigger("FadeOut");
        yield return new WaitForSeconds(1f);
        SceneManager.LoadScene(1);
    }
}
