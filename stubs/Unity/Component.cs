// Stand-in for Unity (UnityEngine): Component, Behaviour and MonoBehaviour with coroutines and Invoke.
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        [EngineState] internal GameObject m_GameObject;
        [EngineState] internal bool m_Awoken, m_Started, m_Enabled = true;
        [EngineState] internal int m_Order;

        public GameObject gameObject { get { return m_GameObject; } }

        public Transform transform { get { return m_GameObject.transform; } }

        public override string name { get { return m_GameObject.name; } set { m_GameObject.name = value; } }

        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }

        public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }

        internal void ResetEngineState(GameObject owner)
        {
            m_GameObject = owner;
            m_Awoken = m_Started = false;
            m_Destroyed = false;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value)
                    return;
                m_Enabled = value;
                if (m_Awoken && gameObject.activeInHierarchy && !m_Destroyed)
                    PlayerLoop.Send(this, value ? "OnEnable" : "OnDisable", null);
            }
        }
    }

    /// <summary>
    /// Unlike Unity, only these coroutine and Invoke members exist here: there is no StartCoroutine
    /// by method name, no InvokeRepeating and no CancelInvoke.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.Log("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            return PlayerLoop.StartCoroutine(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
                routine.Stop();
        }

        public void StopCoroutine(IEnumerator routine)
        {
            PlayerLoop.StopCoroutine(this, routine);
        }

        public void Invoke(string methodName, float time)
        {
            PlayerLoop.Invoke(this, methodName, time);
        }
    }
}
