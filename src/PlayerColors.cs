using UnityEngine;
using Sirenix.OdinInspector;

/// <summary>
/// Controls a player's colors, tweens towards set and highlight colors when relevant
/// </summary>
public class PlayerColors : MonoBehaviour
{
    //--------------------------------------------------
    // -OBJECTS
    /// This character's current profile index
    private int activeProfile;

    /// This character's current profile info
    public int ActiveProfile
    {
        // Keeping global profile tracking up to date
        get { return activeProfile; }
        set
        {
            // Out-of-range values wrap around. With 4 profiles, 4 becomes 0 and -1 becomes 3.
            // colorProfiles must not be empty, or CurrentProfile throws at index 0.
            if (value >= colorProfiles.Length)
                activeProfile = 0;
            else if (value < 0)
                activeProfile = colorProfiles.Length - 1;
            else
                activeProfile = value;

            //Change out color material
            if (playerEditorMaterial != null)
            {
                // Every assignment, including the one in Awake, retints the editor material and
                // may restyle the chat UI, not just the stored index.
                playerEditorMaterial.SetColor("_Tint", CurrentProfile.player);
                if (CurrentProfile.texture != null)
                    playerEditorMaterial.SetTexture("_MainTex", CurrentProfile.texture);
            }

            //Change message colors if this character has sent a message
            if (CameraUI.Instance != null && CameraUI.Instance.messages.Count > 0 && CameraUI.Instance.messages[0].player == playerNumber)
            {
                CameraUI.Instance.nameText.color = CurrentProfile.GUI;
                if (CurrentProfile.profilePic != null) //no def profile pics atm
                    CameraUI.Instance.chatSprite.sprite = CurrentProfile.profilePic;
            }

            // Store the profile index to the player prefs
            PlayerPrefs.SetInt(PlayerPrefKey, activeProfile);
        }
    }

    public ColorProfile CurrentProfile
    {
        get { return colorProfiles[ActiveProfile]; }
    }

    /// marked as a fold out after the member variables to specify when to appear in inspector
    [FoldoutGroup("Manual Connections")]
    [OnValueChanged("UpdateMaterials")]
    public Material playerEditorMaterial;

    [FoldoutGroup("Manual Connections")]
    [OnValueChanged("UpdateMaterials")]
    public Material primaryEditorMaterial;

    [FoldoutGroup("Manual Connections")]
    [OnValueChanged("UpdateMaterials")]
    public Material accentEditorMaterial;

    [FoldoutGroup("Manual Connections")]
    [OnValueChanged("UpdateMaterials")]
    public Material tertiaryEditorMaterial;

    /// A list of profiles that this character will cycle through
    public ColorProfile[] colorProfiles;

    //--------------------------------------------------
    // -TESTING
    public bool UpdateColors;

    /// Percentage to highlight the color of this character.
    [Range(0, 1)]
    public float Highlight;

    //--------------------------------------------------
    // -HOOKUPS
    public Animator anim;

    private int playerNumber;
    // Formed from the sibling index, so it holds before Awake (a level's ColorManager hands over
    // the chosen profiles first).
    private string PlayerPrefKey => "Player" + transform.GetSiblingIndex() + "_Colors";

    #region MEMBER FUNCTIONS

    /// <summary>
    /// Do initialization stuff like connect up to the player prefs that store the kept track profile index.
    /// </summary>
    private void Awake()
    {
        // Figure out which player number you are...
        playerNumber = transform.GetSiblingIndex();

        // Retrieve the previously stored profile index and activate it.
        // If nothing exists yet set it as 0.
        ActiveProfile = PlayerPrefs.GetInt(PlayerPrefKey, 0);
    }

    #endregion

    #region Inner Classes

    /// <summary>
    /// A set of colors for retrieving
    /// </summary>
    [System.Serializable]
    public class ColorProfile
    {
        [OnValueChanged("UpdateMaterials")]
        public Color editor;
        [OnValueChanged("UpdateMaterials")]
        public Color player;
        [OnValueChanged("UpdateMaterials")]
        public Color primary;
        [OnValueChanged("UpdateMaterials")]
        public Color accent;
        [OnValueChanged("UpdateMaterials")]
        public Color tertiary;
        [OnValueChanged("UpdateMaterials")]
        public Color GUI;
        public Texture texture;
        public Sprite profilePic;
    }

    #endregion
}
