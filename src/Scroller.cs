/*
 * On enable, copies GameManager's Invert flag into the Animator bool "Invert".
 */
using UnityEngine;

public class Scroller : MonoBehaviour
{
    private void OnEnable()
    {
        GetComponent<Animator>().SetBool("Invert", GameManager.Instance.Invert);
    }
}
