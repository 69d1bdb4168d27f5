/*
 * Inspector-editable set of standard-shader values (colour, metallic, smoothness, and the
 * specular-highlight and reflection toggles) tied to one material. UpdateVariables copies the
 * material's current values into the fields when a material is assigned, and UpdateMaterial writes
 * the fields back. ColorManager.GetColors calls UpdateMaterial to apply the stored values at
 * runtime. Each property except the colour is read or written only if the material's shader has
 * it.
 */
using UnityEngine;
using Sirenix.OdinInspector;
using System;

[Serializable]
public class StandardShaderAdjuster
{
    [HideLabel]
    [OnValueChanged("UpdateVariables")]
    public Material material;

    [OnValueChanged("TransferMaterial")]
    public Material transferDataFromThisMaterial;

    [OnValueChanged("UpdateMaterial")]
    public Color color = new Color(1, 1, 1, 1);

    [FoldoutGroup("Settings")]
    [Range(0, 1)]
    [OnValueChanged("UpdateMaterial")]
    public float metallic = 0.5f;

    [FoldoutGroup("Settings")]
    [Range(0, 1)]
    [OnValueChanged("UpdateMaterial")]
    public float smoothness = 0.5f;

    [FoldoutGroup("Settings")]
    [OnValueChanged("UpdateMaterial")]
    public bool specularHighlights = true;

    [FoldoutGroup("Settings")]
    [OnValueChanged("UpdateMaterial")]
    public bool reflections = true;

    /// <summary>
    /// Runs when a material is assigned so the fields start from that material's values instead of
    /// overwriting them with defaults.
    /// </summary>
    void UpdateVariables()
    {
        if (material != null)
        {
            if (material.HasProperty("_Color"))
                color = material.GetColor("_Color");

            if (material.HasProperty("_Metallic"))
                metallic = material.GetFloat("_Metallic");

            if (material.HasProperty("_Glossiness"))
                smoothness = material.GetFloat("_Glossiness");

            if (material.HasProperty("_SpecularHighlights"))
            {
                // The shader stores the toggles as floats; exactly 0 reads as off and any other
                // value as on.
                if (material.GetFloat("_SpecularHighlights") == 0)
                    this.specularHighlights = false;
                else
                    this.specularHighlights = true;
            }

            if (material.HasProperty("_GlossyReflections"))
            {
                if (material.GetFloat("_GlossyReflections") == 0)
                    this.reflections = false;
                else
                    this.reflections = true;
            }
        }
    }

    /// <summary>
    /// Does nothing without a material; the two toggles are written back as 1.0 or 0.0, matching
    /// how UpdateVariables reads them.
    /// </summary>
    public void UpdateMaterial()
    {
        if (material != null)
        {
            material.SetColor("_Color", color);

            if (material.HasProperty("_Metallic"))
                material.SetFloat("_Metallic", metallic);

            if (material.HasProperty("_Glossiness"))
                material.SetFloat("_Glossiness", smoothness);

            if (material.HasProperty("_SpecularHighlights"))
            {
                if (specularHighlights)
                    material.SetFloat("_SpecularHighlights", 1.0f);
                else
                    material.SetFloat("_SpecularHighlights", 0.0f);
            }

            if (material.HasProperty("_GlossyReflections"))
            {
                if (reflections)
                    material.SetFloat("_GlossyReflections", 1.0f);
                else
                    material.SetFloat("_GlossyReflections", 0.0f);
            }
        }
    }
}
