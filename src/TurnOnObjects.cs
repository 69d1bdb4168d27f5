/*
 * Turns on the objects in gameObjects one at a time, in array order. It first waits startDelay
 * seconds, then waits interval before each object, so the first object appears after startDelay
 * plus interval.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TurnOnObjects : MonoBehaviour
{
    public GameObject[] gameObjects;
    public float interval;
    public float startDelay;

    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(PerformActions());
    }

    private IEnumerator PerformActions()
    {
        yield return new WaitForSeconds(startDelay);
        for (int i = 0; i < gameObjects.Length; i++)
        {
            yield return new WaitForSeconds(interval);
            gameObjects[i].SetActive(true);
        }
    }
}
