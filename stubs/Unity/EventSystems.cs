// Stand-in for Unity (UnityEngine.EventSystems): the event system's selection and event data; no raycasters.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
    }

    public interface IEventSystemHandler
    {
    }

    public interface ISelectHandler : IEventSystemHandler
    {
        void OnSelect(BaseEventData eventData);
    }

    public interface IDeselectHandler : IEventSystemHandler
    {
        void OnDeselect(BaseEventData eventData);
    }

    public abstract class AbstractEventData
    {
    }

    public class BaseEventData : AbstractEventData
    {
        internal readonly EventSystem m_EventSystem;

        public BaseEventData(EventSystem eventSystem) { m_EventSystem = eventSystem; }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public Vector2 position { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }

    public class EventSystem : UIBehaviour
    {
        // Enabled event systems; the first is current, as in Unity.
        static readonly List<EventSystem> s_Systems = new List<EventSystem>();

        GameObject m_CurrentSelected;
        bool m_SelectionGuard;

        public static EventSystem current
        {
            get
            {
                s_Systems.RemoveAll(s => s == null);
                return s_Systems.Count > 0 ? s_Systems[0] : null;
            }
            set
            {
                int index = s_Systems.IndexOf(value);
                if (index >= 0)
                {
                    s_Systems.RemoveAt(index);
                    s_Systems.Insert(0, value);
                }
            }
        }

        public GameObject currentSelectedGameObject { get { return m_CurrentSelected; } }

        internal bool alreadySelecting { get { return m_SelectionGuard; } }

        void OnEnable()
        {
            if (!s_Systems.Contains(this))
                s_Systems.Add(this);
        }

        void OnDisable()
        {
            s_Systems.Remove(this);
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            if (m_SelectionGuard)
            {
                // Unity reports this with Debug.LogError; here it is a plain log message.
                Debug.Log("Attempting to select " + selected + " while already selecting an object.");
                return;
            }
            m_SelectionGuard = true;
            try
            {
                if (selected == m_CurrentSelected)
                    return;
                foreach (IDeselectHandler h in Handlers<IDeselectHandler>(m_CurrentSelected))
                    h.OnDeselect(new BaseEventData(this));
                m_CurrentSelected = selected;
                foreach (ISelectHandler h in Handlers<ISelectHandler>(m_CurrentSelected))
                    h.OnSelect(new BaseEventData(this));
            }
            finally
            {
                m_SelectionGuard = false;
            }
        }

        // The handlers an event reaches: those on an active object whose behaviour is enabled.
        static List<T> Handlers<T>(GameObject target) where T : class
        {
            var list = new List<T>();
            if (target == null || !target.activeInHierarchy)
                return list;
            foreach (T handler in target.GetComponents<T>())
            {
                if (!(handler is Behaviour b) || b.enabled)
                    list.Add(handler);
            }
            return list;
        }

        // No graphic raycaster is rebuilt, so nothing is found.
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults?.Clear();
        }
    }
}
