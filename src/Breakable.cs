using UnityEngine;
using Sirenix.OdinInspector;
using FMODUnity;

public class Breakable : MonoBehaviour
{
    #region Collectables
    // Checks for skippable collectables
    public bool hasCollectable;
    /// <summary>
    /// ID indexes the level's collectablesFound, limited to slots 0 to 2.
    /// </summary>
    [ShowIf("hasCollectable", true), Indent(1), Range(0,2)]
    public int ID;
    #endregion

    #region Assets
    // Stores the game objects to change visibility between
    public GameObject normalObject;
    public GameObject smashedObject;
    #endregion

    #region State
    // Stores the state of the rock
    private bool broken;
    #endregion

    #region Hidden
    #region Sounds
    [EventRef]
    [SerializeField]
    string smashSound;
    [EventRef]
    [SerializeField]
    string shinySound;
    #endregion

    // The particles for the item breaking
    [SerializeField]
    GameObject particles;
    #endregion

    #region Achievement Attributes
    [Header("Achievement Attributes")]
    [SerializeField]
    bool triggersAchievement;
    [ShowIf("triggersAchievement", true), Indent(1), SerializeField]
    AchievementTypes achievement = AchievementTypes.NearSighted;
    /// <summary>
    /// Passed as the unlock delay; the tooltip's "any player" meaning is not read anywhere in this
    /// class.
    /// </summary>
    [ShowIf("triggersAchievement", true), Indent(1), Tooltip("Use 0 for any player")]
    [SerializeField]
    float collectionDelay;
    #endregion

    #region Action
    /**
     * Used to actually get the variable, but also destroys the broken rock to look 
     * like it just smashed apart.
     */
    public bool Broken
    {
        get
        {
            return broken;
        }
        set
        {
            // Setting false only clears the flag and does not restore the visuals; setting true
            // again reruns the sound, effects and collectable check.
            if (value)
            {
                // If the player is trying to find achievements
                if (triggersAchievement && !AchievementManager.Instance.AchievementUnlocked((int) achievement))
                {
                    AchievementManager.Instance.UnlockAchievement((int) achievement, true, collectionDelay, true);
                }

                // Play the sound of smashing
                AudioManager.Instance.PlaySoundEffect(smashSound);

                // Disable the collider
                GetComponent<Collider>().enabled = false;

                // Hide the normal object
                normalObject.SetActive(false);

                // Show the smashed object
                smashedObject.SetActive(true);

                // If an item was inside it
                if (hasCollectable)
                {
                    // Get the current level
                    LevelManager.Level currentLevel = LevelManager.Instance.CurrentLevel;
                    // If there is room for another collectable (preventing crashes)
                    if (currentLevel.collectablesFound.Length > ID)
                    {
                        // If it isn't already been found
                        if (currentLevel.collectablesFound[ID] == false)
                        {
                            // Flag the item as found
                            currentLevel.collectablesFound[ID] = true;
                            // Add it to the visual counter
                            LevelManager.Instance.IncrementCollectableCount();
                            // Update the saves
                            LevelManager.Instance.SaveData();
                            // Play a victory sound
                            AudioManager.Instance.PlaySoundEffect(shinySound);
                            // Update the visuals for the player
                            CameraUI.Instance.UpdateCollectables();

                            // Display something to the player to look for
                            particles.SetActive(true);
                        }
                    }
                    else
                    {
                        Debug.Log("Not a valid ID on breakable");
                    }
                }
            }
            broken = value;
        }
    }
    #endregion

    private void Start()
    {
        // Get the material from the normal model
        var itemMaterials = normalObject.transform.GetChild(0).GetComponent<MeshRenderer>().sharedMaterials;

        // Give every piece of the smashed object the material of the normal model
        foreach (Transform pieceTransform in smashedObject.transform)
        {
            if (pieceTransform.GetComponent<MeshRenderer>() != null)
            {
                // Shared materials are assigned, so the pieces use the same material assets
                // instead of per-renderer copies.
                pieceTransform.GetComponent<MeshRenderer>().sharedMaterials = itemMaterials;
            }
        }
    }
}
