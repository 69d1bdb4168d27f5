/*
 * Ends the gold sequence: finding the gold unlocks achievement 11 with its popup, and the first
 * ToggleFade call fades out, waits 1.5 s, resets GameManager to world 1, level 1, checkpoint 0 and
 * loads scene build index 1.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using DG.Tweening;
using Rewired;
using System.Collections.Generic;
using System.Collections;
using Sirenix.OdinInspector;

public class Gold : MonoBehaviour
{
    private bool fadeTriggered = false;
    private bool goldFound = false;
    
    public void FoundGold()
    {
        if(!goldFound)
        {
            // The unlocked check stops a repeat find from starting another unlock.
            if(!AchievementManager.Instance.AchievementUnlocked(11))
            {
                AchievementManager.Instance.UnlockAchievement(11, true, 0f, true);
            }
        }
    }

    public void ToggleFade()
    {
        // The flag makes later calls no-ops, so only one fade and one scene load happen.
        if(!fadeTriggered)
        {
            fadeTriggered = true;
            InputHelper.Instance.FadeAnimator.SetTrigger("FadeOut");
            StartCoroutine(WaitAndLoadMenu());
        }
    }

    System.Collections.IEnumerator WaitAndLoadMenu()
    {
        yield return new WaitForSeconds(1.5f);
        LoadCredits();
    }

    void LoadCredits()
    {
        // The level, world and checkpoint are reset before loading so the new scene starts from
        // the first checkpoint.
        GameManager.Instance.loadedLevel = 1;
        GameManager.Instance.loadedWorld = 1;
        GameManager.Instance.CurrentCheckpoint = 0;
        SceneManager.LoadScene(1);
    }
}
