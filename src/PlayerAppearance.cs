using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Controls player highlighting via new shader
/// </summary>
public class PlayerAppearance : MonoBehaviour
{
    #region MEMBER VARIABLES
    //Shows which character is selected
    public Material playerMaterial;
    private string colorName = "_Color";

    public Color targetColor = new Color(.9f, .9f, 0.9f, 1);

    [HideInInspector]
    public bool selected = false;

    //used to change character's settings on select and deselect
    [SerializeField]
    private Animator playerAnim;

    [SerializeField]
    private Animator colorAnim;

    private bool inGame = false;
    #endregion

    #region MEMBER FUNCTIONS

    /// <summary>
    /// Resets player appereance, just reset highlighting at moment
    /// </summary>
    public void ResetPlayerAppearance()
    {
        selected = false;

        // Rebind returns the colour animator to its default state before the selection and colour
        // are set again.
        colorAnim.Rebind();

        if(GameManager.Instance.useCharacterHighlighting)
        {
            if(GameManager.Instance.GameState == GameManager.GameStates.InGame)
            {
                // inGame makes Update reapply targetColor every frame. Outside the game it stays
                // false and the material is left plain white.
                inGame = true;
                ToggleSelectionHighlight(false);
                playerMaterial.SetColor(colorName, targetColor);
            }
            else
            {
                inGame = false;
                playerMaterial.SetColor(colorName, new Color(1, 1, 1, 1));
            }
        }
    }

    /// <summary>
    /// Set up the player's materials so that only one player shows clothes. Ex. when player 1 is active, delete clothes for players 2 and 3, only leaving player 1's clothing.
    /// </summary>
    /// <param name="pNum">Player number, 1, 2 or 3</param>
    public void SetUpPlayer(int pNum)
    {
        // Children are collected here and destroyed after the loop, because destroying them while
        // enumerating the transform would change the child list during iteration.
        List<GameObject> objectsToDestroy = new List<GameObject>();
        // Loop through the player's child objects.
        foreach (Transform child in transform.GetChild(0))
        {
            // If the child is not the armature, eyes or shadow.
            if (child.name != "Armature" && child.name != "Eyes" && child.name != "Shadow")
            {
                // If its player 1 and not the number 1.
                if (child.name.Contains("_1"))
                {
                    if (pNum != 1)
                        objectsToDestroy.Add(child.gameObject);
                }
                // If its player 2 and not the number 2.
                else if (child.name.Contains("_2"))
                {
                    if (pNum != 2)
                        objectsToDestroy.Add(child.gameObject);
                }
                // If its player 3 and not the number 3.
                else if (child.name.Contains("_3"))
                {
                    if (pNum != 3)
                        objectsToDestroy.Add(child.gameObject);
                }
                else
                {
                    // Switch the material.
                    child.GetComponent<SkinnedMeshRenderer>().material = playerMaterial;
                }
            }
        }

        // Destroy the objects from the list.
        while (objectsToDestroy.Count != 0)
        {
            GameObject removeObj = objectsToDestroy[0];
            objectsToDestroy.Remove(removeObj);
            // DestroyImmediate removes them at once, so later code in the same frame no longer
            // finds the other players' clothes.
            DestroyImmediate(removeObj);
        }
    }

    //Set the player color on update
    private void Update()
    {
        if (inGame)
        {
            // Any other change to _Color on this material is overwritten each frame while inGame
            // is true.
            playerMaterial.SetColor(colorName, targetColor);
        }
    }
    #endregion

    /// <summary>
    /// Toggle the selection highlight on the player's animators
    /// </summary>
    public void ToggleSelectionHighlight(bool isSelected)
    {
        selected = isSelected;
        playerAnim.SetBool("Selected", selected);

        // playerAnim always gets the flag. colorAnim gets it only when highlighting is enabled.
        if(GameManager.Instance.useCharacterHighlighting)
            colorAnim.SetBool("Selected", selected);
    }

    /// <summary>
    /// Toggle fake lighting by polling the anim bool
    /// </summary>
    /// <param name="toDarkness"> to dark or not to dark? thats the question</param>
    public void ToggleFakeLighting(bool toDarkness)
    {
        if(GameManager.Instance.useCharacterFakeLighting)
            colorAnim.SetBool("Darken", toDarkness);
    }
}
