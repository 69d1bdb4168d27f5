using UnityEngine;

public class TutorialMessage : MonoBehaviour
{
    public void Dismiss()
    {
        // Needs an Animator on this object; without one this call throws.
        GetComponent<Animator>().SetBool("Dismiss", true);
    }
}
