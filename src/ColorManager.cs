/*
 * Keeps each player's colour profile across scene loads and paints it onto registered
 * vertex-coloured items, while also pushing level colours to the sky material and the shader
 * adjusters. Awake takes over state from any earlier instance, makes this object the shared
 * Instance, applies material and sky settings, and decides whether unselected items fade. Start
 * repaints every item once. Update then repaints only items whose player raises UpdateColors,
 * unless a forced repaint is in effect. NextColorProfile and LoadColorProfile change a player's
 * ActiveProfile index, which the repaint reads through that player's CurrentProfile.
 */
using UnityEngine;
using System;
using Sirenix.OdinInspector;
using System.Collections.Generic;

public class ColorManager : MonoBehaviour
{
    [HideInInspector]
    public static ColorManager Instance;

    public enum ColorOptions
    {
        Primary,
        Accent,
        Tertiary
    }

    public PlayerColors[] playerColors;

    [OnValueChanged("PreviewColors")]
    public bool previewButtonsOff;

    [Header("Current Level Settings")]
    [OnValueChanged("UpdateSkyLighting")]
    public Color skyTop;

    [OnValueChanged("UpdateSkyLighting")]
    public Color skyBottom;

    [Range(-1.0f, 1.0f)]
    [OnValueChanged("UpdateSkyLighting")]
    public float skyRamp;

    public ColorAdjuster[] colorAdjusters;

    public StandardShaderAdjuster[] standardShaderAdjusters;

    [Header("Current Button Settings - Off")]
    [OnValueChanged("PreviewColors")]
    public Color ButtonMainOff;
    [OnValueChanged("PreviewColors")]
    public Color ButtonAccentOff;
    [OnValueChanged("PreviewColors")]
    public Color ButtonTertiaryOff;

    [FoldoutGroup("Manual Connections")]
    public Material runeMaterial;
    [FoldoutGroup("Manual Connections")]
    public Material skyMaterial;
    [FoldoutGroup("Manual Connections")]
    public Material simpleColorMaterial;
    public List<ChangeVertexColors> ChangeColorItems;

    bool useFade;

    bool loadedNewScene = true;

    /// <summary>
    /// Writes the three inspector sky values into the sky shader: the top colour goes to _Color2,
    /// the bottom colour to _Color1, and the ramp to _Position. Nothing happens while no sky
    /// material is assigned.
    /// </summary>
    void UpdateSkyLighting()
    {
        if (skyMaterial != null)
        {
            skyMaterial.SetColor("_Color2", skyTop);
            skyMaterial.SetColor("_Color1", skyBottom);
            skyMaterial.SetFloat("_Position", skyRamp);
        }
    }

    void Awake()
    {
        // When a scene brings its own ColorManager, the new one adopts the old one's state before
        // replacing it, so player choices survive the scene load.
        if (Instance != null)
        {
            // Reads the old instance's array at the same index, so the old playerColors must be at
            // least as long as this one's.
            for(int i = 0; i < playerColors.Length; i++)
            {
                playerColors[i].ActiveProfile = Instance.playerColors[i].ActiveProfile;
            }

            // The count is read once before the loop so the copy is bounded by the old list's
            // size; null entries, left by items destroyed with the previous scene, are dropped.
            int cachedCount = Instance.ChangeColorItems.Count;
            for (int i = 0; i < cachedCount; i++)
            {
                if (Instance.ChangeColorItems[i] != null)
                {
                    ChangeColorItems.Add(Instance.ChangeColorItems[i]);
                }
            }

            // Destroys the old GameObject only after its data has been copied, since that object
            // is the source of the copy.
            Destroy(Instance.gameObject);
        }

        Instance = this;

        DontDestroyOnLoad(gameObject);

        GetColors();

        UpdateSkyLighting();

        //Using character highlighting
        if (GameManager.Instance.useCharacterHighlighting == false)
        {
            // Fading is on only when character highlighting is enabled and buttons are not set to
            // always on; every other combination keeps full colour.
            useFade = false;
        }
        else
        {
            if (GameManager.Instance.ButtonsAlwaysOn)
            {
                useFade = false;
            }
            else
            {
                useFade = true;
            }
        }


    }

    void Start()
    {
        UpdateVertexColors(true);
    }

    void Update()
    {
        //Update every frame for switching colors
        UpdateVertexColors(false);
    }

    /// <summary>
    /// A forced repaint paints every item whatever its player's UpdateColors flag says. It is
    /// forced on the Start call, while the colour-blind pause screen is open, and during the first
    /// 2 seconds after a level loads.
    /// </summary>
    void UpdateVertexColors(bool forceUpdate)
    {
        if (forceUpdate == false)
        {
            if (CameraUI.Instance != null && CameraUI.Instance.UIState == CameraUI.UIStates.pauseColorBlind)
            {
                forceUpdate = true;
            }
            if (forceUpdate == false)
            {
                if (Time.timeSinceLevelLoad < 2.0f)
                {
                    forceUpdate = true;
                }
            }
        }

        for (int i = 0; i < ChangeColorItems.Count; i++)
        {
            // Player is used as an index into playerColors, so each item's Player must be a valid
            // index there.
            PlayerColors player = Instance.playerColors[ChangeColorItems[i].Player];

            if (player.UpdateColors || forceUpdate)
            {

                if (ChangeColorItems[i].MatchColor == ColorOptions.Primary)
                {
                    //Fade all main buttons (or not)
                    if (ChangeColorItems[i].FadeWhenUnselected && useFade)
                    {
                        // Blends toward black by (1 - Highlight) * MaxFade; with Highlight 0.25
                        // and MaxFade 0.8 the blend is 0.6, so the button shows 60% of the way to
                        // black. A fully highlighted player (Highlight 1) shows the pure profile
                        // colour.
                        ChangeColorItems[i].SetColor(Color.Lerp(player.CurrentProfile.primary, Color.black, (1.0f - player.Highlight) * ChangeColorItems[i].MaxFade));
                    }
                    else
                    {
                        ChangeColorItems[i].SetColor(player.CurrentProfile.primary);
                    }
                }
                else if (ChangeColorItems[i].MatchColor == ColorOptions.Accent)
                {
                    //Fade all accent buttons (or not)
                    if (ChangeColorItems[i].FadeWhenUnselected && useFade)
                    {
                        ChangeColorItems[i].SetColor(Color.Lerp(player.CurrentProfile.accent, Color.black, (1.0f - player.Highlight) * ChangeColorItems[i].MaxFade));
                    }
                    else
                    {
                        ChangeColorItems[i].SetColor(player.CurrentProfile.accent);
                    }
                }
                else if (ChangeColorItems[i].MatchColor == ColorOptions.Tertiary)
                {
                    //Fade all strokes (or not)
                    if (ChangeColorItems[i].FadeWhenUnselected && useFade)
                    {
                        ChangeColorItems[i].SetColor(Color.Lerp(player.CurrentProfile.tertiary, Color.black, (1.0f - player.Highlight) * ChangeColorItems[i].MaxFade));
                    }
                    else
                    {
                        ChangeColorItems[i].SetColor(player.CurrentProfile.tertiary);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Pushes the inspector values held by every ColorAdjuster and StandardShaderAdjuster into
    /// their materials.
    /// </summary>
    public void GetColors()
    {
        for (int i = 0; i < colorAdjusters.Length; i++)
        {
            colorAdjusters[i].UpdateMaterial();
        }
        for (int i = 0; i < standardShaderAdjusters.Length; i++)
        {
            standardShaderAdjusters[i].UpdateMaterial();
        }
    }

    public void NextColorProfile(int pnum)
    {
        PlayerColors pc = Instance.playerColors[pnum];

        // Steps to the next profile and wraps to the first; with 3 profiles, index 2 becomes 3 and
        // is reset to 0.
        pc.ActiveProfile++;
        if (pc.ActiveProfile >= pc.colorProfiles.Length)
            pc.ActiveProfile = 0;

        // Refreshes the player's editor material right away so the new tint and texture show
        // without waiting for a repaint.
        pc.playerEditorMaterial.SetColor("_Tint", pc.CurrentProfile.player);
        pc.playerEditorMaterial.SetTexture("_Diffuse", pc.CurrentProfile.texture);

        //UI Messages
        if (CameraUI.Instance != null)
        {
            // Only the first queued message is checked; the name text is recoloured only when that
            // message belongs to this player.
            if (CameraUI.Instance.messages.Count > 0)
            {
                if (CameraUI.Instance.messages[0].player == pnum)
                {
                    //Update name text
                    CameraUI.Instance.nameText.color = pc.CurrentProfile.GUI;
                }
            }
        }

    }

    /// <summary>
    /// Sets the index directly, with no wrap or range check and no material refresh, unlike
    /// NextColorProfile.
    /// </summary>
    public void LoadColorProfile(int pnum, int index)
    {
        PlayerColors pc = Instance.playerColors[pnum];
        
        pc.ActiveProfile = index;
    }
}
