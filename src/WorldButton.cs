using UnityEngine;
using UnityEngine.UI;

/**
 * This script stores some details about this World that the player can click on.
 */
public class WorldButton : MonoBehaviour
    {
    // The world number of this object
    public int unlocked;
    // Text object that stores the name of this world
    public Text WorldText;
}
