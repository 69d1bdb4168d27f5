/*
 * Shows one of two buttons at the end of play. If the coins collected are fewer than the first
 * level of WorldList[1] requires, only the main menu button is shown and selected; otherwise only
 * continue is. LoadMenu and LoadBonusContent both fade out, wait one second, then load a scene
 * asynchronously. The bonus path first records world 2, level 1 as last opened and loaded, saves,
 * and stops the current song.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class WinScreen : MonoBehaviour
{
    public Button mainMenuButton;
    public Button continueButton;

    AsyncOperation ao;

    private void Start()
    {
        if (LevelManager.Instance.CollectablesFound < LevelManager.Instance.WorldList[1].LevelList[0].coinsRequired)
        {
            mainMenuButton.gameObject.SetActive(true);
            continueButton.gameObject.SetActive(false);
            // OnSelect applies the selected visual state right away, as well as making the button
            // the current selection.
            mainMenuButton.Select();
            mainMenuButton.OnSelect(null);
        }
        else
        {
            mainMenuButton.gameObject.SetActive(false);
            continueButton.gameObject.SetActive(true);
            continueButton.Select();
            continueButton.OnSelect(null);
        }
    }

    public void LoadMenu()
    {
        StartCoroutine(LoadMenuActions("LevelManager"));
    }

    public void LoadBonusContent()
    {
        LevelManager.Instance.CurrentLevel.CheckpointReached = -1;
        LevelManager.Instance.LastWorldOpened = 2;
        LevelManager.Instance.LastLevelOpened = 1;
        GameManager.Instance.loadedWorld = 2;
        GameManager.Instance.loadedLevel = 1;
        // The fields above are set first so that the save records the new world and level.
        LevelManager.Instance.SaveData();

        AudioManager.Instance.StopCurrentSong(true);

        StartCoroutine(LoadMenuActions("Level2_1"));
    }

    IEnumerator LoadMenuActions(string sceneName)
    {
        InputHelper.Instance.FadeAnimator.SetTrigger("FadeOut");
        yield return new WaitForSeconds(1f);
        ao = SceneManager.LoadSceneAsync(sceneName);
        // With activation held off, Unity stops loading progress at 0.9; the loop then allows
        // activation, so the scene switches as soon as it is ready.
        ao.allowSceneActivation = false;
        while (!ao.isDone)
        {
            if (ao.progress >= 0.9f)
            {
                ao.allowSceneActivation = true;
            }
            yield return null;
        }

    }

}
