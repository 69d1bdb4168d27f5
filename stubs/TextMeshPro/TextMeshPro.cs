// Stand-in for TextMeshPro (TMPro): text components, font assets, font styles and the dropdown, stored values.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    [Flags]
    public enum FontStyles
    {
        Normal = 0,
        Bold = 1,
        Underline = 4,
    }

    public abstract class TMP_Asset : ScriptableObject
    {
    }

    public class TMP_FontAsset : TMP_Asset
    {
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        string m_Text = "";
        Material m_FontMaterial;

        public override Color color { get { return base.color; } set { base.color = value; } }

        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }

        public TMP_FontAsset font { get; set; }

        public virtual Material fontMaterial { get { return m_FontMaterial; } set { m_FontMaterial = value; } }

        public float fontSize { get; set; } = 36f;

        public float fontSizeMax { get; set; } = 72f;

        public FontStyles fontStyle { get; set; }

        public int maxVisibleCharacters { get; set; } = 99999;
    }

    public class TextMeshPro : TMP_Text
    {
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TMP_Dropdown : Selectable
    {
        readonly List<string> m_Options = new List<string>();
        int m_Value;

        // Host-side: the option strings, in order (a host may also add the options a scene would hold).
        public List<string> options { get { return m_Options; } }

        // As in TextMeshPro: ignored while there are no options, otherwise clamped to an option's index.
        public int value
        {
            get { return m_Value; }
            set
            {
                if (m_Options.Count == 0)
                    return;
                m_Value = Math.Clamp(value, 0, m_Options.Count - 1);
            }
        }

        public void AddOptions(List<string> options)
        {
            if (options != null)
                m_Options.AddRange(options);
        }

        public void ClearOptions()
        {
            m_Options.Clear();
            m_Value = 0;
        }

        // The caption is not drawn.
        public void RefreshShownValue() { }
    }
}
