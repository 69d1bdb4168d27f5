/*
 * Starts the Animator's "Cycle" state at a random normalized time.
 */
using UnityEngine;

public class RandomizeStartFrame : MonoBehaviour
{
    private void Start()
    {
        GetComponent<Animator>().Play("Cycle", -1, Random.Range(0f, 1f));
    }
}
