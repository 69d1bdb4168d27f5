/*
 * After a delay, plays a voice clip and queues a UI message once, but only at checkpoint 0 or 1.
 * The object then deactivates itself, and at later checkpoints it does so at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlaySound : MonoBehaviour
{
    [SerializeField]
    private float waitTime = 4f;
    [FMODUnity.EventRef]
    [SerializeField]
    private string voiceClip;
    [SerializeField]
    private UIMessage uiMessage;

    private void Start()
    {
        //Disable it if the player is past the first checkpoint
        if (GameManager.Instance.CurrentCheckpoint == 0 || GameManager.Instance.CurrentCheckpoint == 1)
            StartCoroutine(PlaySoundEffect());
        else
            gameObject.SetActive(false);
    }

    private IEnumerator PlaySoundEffect()
    {
        yield return new WaitForSeconds(waitTime);
        // An empty clip path skips the sound, but the message and the deactivation still happen.
        if (voiceClip != "")
        {
            AudioManager.Instance.PlaySoundEffect(voiceClip);
        }
        if (uiMessage != null)
        {
            uiMessage.AddToMessageList();
        }
        gameObject.SetActive(false);
    }
}
