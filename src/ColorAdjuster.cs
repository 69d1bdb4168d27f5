/*
 * Mirrors a gradient shader's colour and lighting properties as inspector fields and keeps them in
 * step with a chosen Material through Odin's OnValueChanged hooks. Picking a material pulls its
 * current values into the fields; editing any colour or setting pushes every field back to the
 * material. Both directions cover the same fifteen shader properties, so a property added to one
 * method needs adding to the other with the same shader name. With no material assigned both
 * directions do nothing and the fields keep their own values.
 */
using UnityEngine;
using Sirenix.OdinInspector;


[System.Serializable]
public class ColorAdjuster
{
    /// <summary>
    /// Assigning a material runs UpdateVariables, so the fields show what the material holds
    /// instead of overwriting it.
    /// </summary>
    [HideLabel, OnValueChanged("UpdateVariables")]
    public Material material;

    [OnValueChanged("TransferMaterial")]
    public Material transferDataFromThisMaterial;

    //Horizontal alignment makes serializing weird -- use editor script to show pretty!
    [HorizontalGroup("TOP", 0, Width=.2f, Title ="       Main                   Left               Front           Right", LabelWidth= 0.1f)]
    [OnValueChanged("UpdateMaterial")]
    public Color topColor;

    [HorizontalGroup("BOTTOM", 0, Width = .2f, LabelWidth = 0.1f)]
    [OnValueChanged("UpdateMaterial")]
    public Color bottomColor;

    [HorizontalGroup("TOP", 0, Width = .125f)]
    [OnValueChanged("UpdateMaterial")]
    public Color leftTopColor;

    [HorizontalGroup("BOTTOM", 0, Width = .125f)]
    [OnValueChanged("UpdateMaterial")]
    public Color leftBottomColor;

    [HorizontalGroup("TOP", 0, Width = .125f)]
    [OnValueChanged("UpdateMaterial")]
    public Color frontTopColor;

    [HorizontalGroup("BOTTOM", 0, Width = .125f)]
    [OnValueChanged("UpdateMaterial")]
    public Color frontBottomColor;
        
    [HorizontalGroup("TOP", 0, Width = .125f)]
    [OnValueChanged("UpdateMaterial")]
    public Color rightTopColor;
    
    [HorizontalGroup("BOTTOM", 0, Width = .125f)]
    [OnValueChanged("UpdateMaterial")]
    public Color rightBottomColor;

    /// <summary>
    /// Gradient start and height are written to _GradientYStartPos and _GradientHeight.
    /// </summary>
    [FoldoutGroup("Settings")]
    [OnValueChanged("UpdateMaterial")]
    public float gradientStartY = -10;

    [FoldoutGroup("Settings")]
    [OnValueChanged("UpdateMaterial")]
    public float gradientHeight = 60;


    [FoldoutGroup("Settings")]
    [OnValueChanged("UpdateMaterial")]
    public Color lightColor = Color.white;

    [FoldoutGroup("Settings")]
    [OnValueChanged("UpdateMaterial")]
    public Color ambientColor = Color.grey;

    [FoldoutGroup("Settings")]
    [OnValueChanged("UpdateMaterial")]
    public Color lightMapColor = Color.grey;

    /// <summary>
    /// The Range attributes only bound the inspector sliders; values read back from a material in
    /// UpdateVariables are taken as they are.
    /// </summary>
    [FoldoutGroup("Settings")]
    [Range(0, 1.5f), OnValueChanged("UpdateMaterial")]
    public float lightMapPower = 0.5f;

    [FoldoutGroup("Settings")]
    [Range(0, 1), OnValueChanged("UpdateMaterial")]
    public float ambientPower = 0;



    private void UpdateVariables()
    {
        if (material != null)
        {
            // Shader property names here must match those written in UpdateMaterial, or an edit
            // would write to a property this never reads.
            topColor = material.GetColor("_TopColor");
            bottomColor = material.GetColor("_BottomColor");
            frontTopColor = material.GetColor("_FrontTopColor");
            frontBottomColor = material.GetColor("_FrontBottomColor");
            leftTopColor = material.GetColor("_LeftTopColor");
            leftBottomColor = material.GetColor("_LeftBottomColor");
            rightTopColor = material.GetColor("_RightTopColor");
            rightBottomColor = material.GetColor("_RightBottomColor");
            gradientStartY = material.GetFloat("_GradientYStartPos");
            gradientHeight = material.GetFloat("_GradientHeight");
            lightColor = material.GetColor("_LightTint");

            lightMapColor = material.GetColor("_LightmapColor");
            lightMapPower = material.GetFloat("_LightmapPower");

            ambientColor = material.GetColor("_AmbientColor");
            ambientPower = material.GetFloat("_AmbientPower");
        }
    }

    /// <summary>
    /// Public, and writes every property on each call, so editing one field also rewrites all the
    /// others from their current field values.
    /// </summary>
    public void UpdateMaterial()
    {
        if (material != null)
        {
            material.SetColor("_TopColor", topColor);
            material.SetColor("_BottomColor", bottomColor);
            material.SetColor("_FrontTopColor", frontTopColor);
            material.SetColor("_FrontBottomColor", frontBottomColor);
            material.SetColor("_LeftTopColor", leftTopColor);
            material.SetColor("_LeftBottomColor", leftBottomColor);
            material.SetColor("_RightTopColor", rightTopColor);
            material.SetColor("_RightBottomColor", rightBottomColor);
            material.SetFloat("_GradientYStartPos", gradientStartY);
            material.SetFloat("_GradientHeight", gradientHeight);
            material.SetColor("_LightTint", lightColor);

            material.SetColor("_LightmapColor", lightMapColor);
            material.SetFloat("_LightmapPower", lightMapPower);


            material.SetColor("_AmbientColor", ambientColor);
            material.SetFloat("_AmbientPower", ambientPower);
        }
    }

}
