// Stand-in for Unity (UnityEngine): GameObject, its components, activation, tags and messages.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal bool m_DontDestroyOnLoad;

        public GameObject(string name) : this(name, typeof(Transform)) { }

        internal GameObject(string name, Type transformType)
        {
            this.name = name;
            var t = (Transform)Activator.CreateInstance(transformType, true);
            t.m_GameObject = this;
            m_Components.Add(t);
            PlayerLoop.Register(this);
        }

        public Transform transform { get { return (Transform)m_Components[0]; } }

        /// <summary>
        /// Any string is accepted; Unity throws when a tag that is not defined is set.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        /// <summary>Host-side: the physics layer (0 to 31).</summary>
        public int layer { get; set; }

        public bool activeSelf { get { return m_ActiveSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    if (!t.gameObject.m_ActiveSelf)
                        return false;
                }
                return !m_Destroyed;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value || m_Destroyed)
                return;
            bool parentActive = transform.parent == null || transform.parent.gameObject.activeInHierarchy;
            m_ActiveSelf = value;
            if (!parentActive)
                return;
            if (value)
                PlayerLoop.Activate(this);
            else
                PlayerLoop.Deactivate(this);
        }

        /// <summary>Host-side: adds a component; on an active object it wakes at once.</summary>
        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        /// <summary>Host-side: adds a component of the given type.</summary>
        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(RectTransform) && !(transform is RectTransform))
                return transform.ReplaceWithRectTransform();
            var c = (Component)Activator.CreateInstance(componentType, true);
            c.m_GameObject = this;
            PlayerLoop.CreateSerializedDefaults(c);
            m_Components.Add(c);
            PlayerLoop.Register(c);
            if (activeInHierarchy)
                PlayerLoop.Wake(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_Components)
            {
                if (c is T found)
                    return found;
            }
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in m_Components)
            {
                if (c is T found)
                    list.Add(found);
            }
            return list.ToArray();
        }

        /// <summary>
        /// A tag that is not defined gives null here; Unity throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject go in PlayerLoop.GameObjects())
            {
                if (go.tag == tag && go.activeInHierarchy)
                    return go;
            }
            return null;
        }

        /// <summary>Host-side: calls the named method on every script of an active object that has one,
        /// the way an animation event or Unity's SendMessage does.</summary>
        public void SendMessage(string methodName, object value = null)
        {
            if (activeInHierarchy && !SendMessageQuietly(methodName, value))
                Debug.Log("SendMessage " + methodName + " has no receiver on " + name);
        }

        internal bool SendMessageQuietly(string methodName, object value)
        {
            bool received = false;
            foreach (Component c in m_Components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.m_Destroyed)
                    received |= PlayerLoop.Send(mb, methodName, value);
            }
            return received;
        }
    }
}
