/*
 * Sends this amulet's player number to the main menu manager when pressed and plays the Animator's
 * "Pressed" trigger.
 */
using UnityEngine;

public class AmuletGlow : MonoBehaviour
{
    [SerializeField] private MainMenuManager mainMenuManager = null;
    [Range(1, 3)] [SerializeField] private int Player = 1;

    Animator anim;
    void Start(){
        anim = GetComponent<Animator>();
    }

    public void ButtonPressed() {
        mainMenuManager.AmuletPressed(Player);
        anim.SetTrigger("Pressed");
    }

    /// <summary>
    /// Plays the same press animation but does not notify the menu manager.
    /// </summary>
    public void Unlock() {
        anim.SetTrigger("Pressed");
    }
}
