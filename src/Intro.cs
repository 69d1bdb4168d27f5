/*
 * Drives the intro scene: the door button fires the Open trigger on the master animator, and
 * skipping fades out, waits one second, resets GameManager to world 1, level 1, checkpoint 0 and
 * loads Level1_1. ProgressMusic plays the swell sound once and raises the current song's music
 * layer to 1 through AudioManager.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using DG.Tweening;
using Rewired;
using System.Collections.Generic;
using System.Collections;
using Sirenix.OdinInspector;

public class Intro : MonoBehaviour
{
    [SerializeField, FMODUnity.EventRef] string swellSound;
    private bool swellPlayed = false;
    public Animator masterAnimator;

    public void DoorButtonPressed()
    {
        masterAnimator.SetTrigger("Open");
    }

    void ToggleFade()
    {
        InputHelper.Instance.FadeAnimator.SetTrigger("FadeOut");
    }

    void LoadLevel()
    {
        GameManager.Instance.loadedLevel = 1;
        GameManager.Instance.loadedWorld = 1;
        GameManager.Instance.CurrentCheckpoint = 0;
        SceneManager.LoadScene("Level1_1");
    }

    public void SkipScene()
    {
        StartCoroutine(Skip());
    }

    IEnumerator Skip()
    {
        ToggleFade();
        // One second lets the fade play before the scene changes.
        yield return new WaitForSeconds(1);
        LoadLevel();
    }

    void ProgressMusic()
    {
        // The flag limits the swell and the layer change to the first call.
        if(!swellPlayed)
        {
            AudioManager.Instance.PlaySoundEffect(swellSound);
            AudioManager.Instance.MusicLayer = 1;
            swellPlayed = true;
        }
    }
}
