// Stand-in for Odin Inspector (Sirenix.OdinInspector, Sirenix.Utilities): attributes only; they shape an editor inspector, which is not rebuilt.
using System;

namespace Sirenix.OdinInspector
{
    public enum ButtonSizes
    {
        Medium = 22,
    }

    public enum InfoMessageType
    {
        Info = 1,
    }

    public class ButtonAttribute : Attribute
    {
        public ButtonAttribute() { }
        public ButtonAttribute(ButtonSizes size) { }
    }

    public class EnumToggleButtonsAttribute : Attribute
    {
        public EnumToggleButtonsAttribute() { }
    }

    public abstract class PropertyGroupAttribute : Attribute
    {
        public float Order;

        /// <summary>
        /// The group id is not stored, unlike Odin, which keeps it as GroupID.
        /// </summary>
        public PropertyGroupAttribute(string groupId, float order) { Order = order; }
    }

    public class FoldoutGroupAttribute : PropertyGroupAttribute
    {
        public FoldoutGroupAttribute(string groupName, float order = 0) : base(groupName, order) { }
    }

    public class HorizontalGroupAttribute : PropertyGroupAttribute
    {
        public float LabelWidth;
        public string Title;
        public float Width;

        public HorizontalGroupAttribute(string group, float width = 0, int marginLeft = 0, int marginRight = 0, float order = 0)
            : base(group, order)
        {
            Width = width;
        }

        public HorizontalGroupAttribute(float width = 0, int marginLeft = 0, int marginRight = 0, float order = 0)
            : this("", width, marginLeft, marginRight, order)
        {
        }
    }

    public class HideLabelAttribute : Attribute
    {
        public HideLabelAttribute() { }
    }

    public class IndentAttribute : Attribute
    {
        public IndentAttribute(int indentLevel = 1) { }
    }

    public class InfoBoxAttribute : Attribute
    {
        public InfoBoxAttribute(string message, InfoMessageType infoMessageType = InfoMessageType.Info, string visibleIfMemberName = null) { }
    }

    public class MinMaxSliderAttribute : Attribute
    {
        public MinMaxSliderAttribute(float minValue, float maxValue, bool showFields = false) { }
    }

    public class OnValueChangedAttribute : Attribute
    {
        public OnValueChangedAttribute(string methodName, bool includeChildren = false) { }
    }

    public class ProgressBarAttribute : Attribute
    {
        public float R;
        public float G;
        public float B;
        public string ColorMember;
        public string BackgroundColorMember;

        /// <summary>
        /// Min and max are dropped here; Odin keeps them as Min and Max.
        /// </summary>
        public ProgressBarAttribute(double min, double max, float r = 0.15f, float g = 0.47f, float b = 0.74f)
        {
            R = r;
            G = g;
            B = b;
        }
    }

    public class PropertyOrderAttribute : Attribute
    {
        public PropertyOrderAttribute(float order) { }
    }

    public class ReadOnlyAttribute : Attribute
    {
        public ReadOnlyAttribute() { }
    }

    public class RequiredAttribute : Attribute
    {
        public RequiredAttribute() { }
    }

    public class ShowIfAttribute : Attribute
    {
        public ShowIfAttribute(string memberName, bool animate = true) { }
        public ShowIfAttribute(string memberName, object optionalValue, bool animate = true) { }
    }
}

namespace Sirenix.Utilities
{
    // A namespace is only seen from another assembly when it holds a type; an internal one is enough.
    internal static class NamespaceMarker
    {
    }
}
