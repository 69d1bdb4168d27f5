// Stand-in for Unity (UnityEngine.UI): UI graphics and selectables, stored values; selection goes through the EventSystem.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        Color m_Color = Color.white;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }

        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
    }

    public class Text : MaskableGraphic
    {
        string m_Text = "";

        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }

        public Font font { get; set; }

        public int fontSize { get; set; } = 14;

        public int resizeTextMaxSize { get; set; } = 40;
    }

    public struct Navigation
    {
        public enum Mode
        {
            Explicit = 4,
        }

        public Mode mode { get; set; }
        public Selectable selectOnUp { get; set; }
        public Selectable selectOnDown { get; set; }
    }

    public class Selectable : UIBehaviour, ISelectHandler, IDeselectHandler
    {
        bool m_Interactable = true;

        /// <summary>
        /// Defaults to mode 0, which this stub's Mode leaves unnamed, with no neighbours. Unity's
        /// selectables start in Automatic navigation.
        /// </summary>
        public Navigation navigation { get; set; }

        // As in Unity, a selectable made non-interactable while selected is deselected.
        public bool interactable
        {
            get { return m_Interactable; }
            set
            {
                if (m_Interactable == value)
                    return;
                m_Interactable = value;
                EventSystem es = EventSystem.current;
                if (!value && es != null && es.currentSelectedGameObject == gameObject)
                    es.SetSelectedGameObject(null);
            }
        }

        // No selection transitions are drawn.
        public virtual void OnSelect(BaseEventData eventData) { }

        public virtual void OnDeselect(BaseEventData eventData) { }

        public virtual void Select()
        {
            EventSystem es = EventSystem.current;
            if (es == null || es.alreadySelecting)
                return;
            es.SetSelectedGameObject(gameObject);
        }
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }
    }

    public class Toggle : Selectable
    {
        public bool isOn { get; set; }
    }

    public class Slider : Selectable
    {
        float m_Value;

        /// <summary>
        /// Stored as given. Unity's Slider clamps to its minimum and maximum and raises
        /// onValueChanged, and neither happens here.
        /// </summary>
        public virtual float value { get { return m_Value; } set { m_Value = value; } }
    }

    public class Scrollbar : Selectable
    {
        public float value { get; set; }
    }
}
