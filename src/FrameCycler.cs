/*
 * Flips an Image through a sprite array at a fixed hold time, wrapping back to the first sprite,
 * by having each coroutine run start the next one while the object is active in the hierarchy.
 * With three sprites it shows 0, 1, 2, 0 and so on, and at least one sprite is required.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FrameCycler : MonoBehaviour
{
    private int index;
    public float frameHoldTime = 0.03f;
    public Sprite[] sprites;
    public Image target;

    void Start()
    {
        index = 0;
        target.sprite = sprites[0];
        StartCoroutine(CycleImages());
    }

    IEnumerator CycleImages()
    {
        target.sprite = sprites[index];
        index += 1;

        // Wrap after advancing, so index is always a valid slot for the next run.
        if (index >= sprites.Length)
        {
            index = 0;
        }
        yield return new WaitForSeconds(frameHoldTime);
        if(this.gameObject.activeInHierarchy)
        {
            StartCoroutine(CycleImages());
        }
    }


}
