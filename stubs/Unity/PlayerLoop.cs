// Stand-in for Unity (UnityEngine): the engine's frame loop, script messages, coroutines, Invoke and destroys.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Order of a frame: time, pending Starts, Update, coroutines and Invokes, trigger overlaps, LateUpdate,
    /// then end-of-frame destroys and scene loads.
    /// </summary>
    internal static class PlayerLoop
    {
        static readonly List<GameObject> gameObjects = new List<GameObject>();
        static readonly List<Component> components = new List<Component>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<InvokeCall> invokes = new List<InvokeCall>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static int order;

        class InvokeCall
        {
            public MonoBehaviour target;
            public string method;
            public float time;
        }

        internal static void Register(GameObject go) { gameObjects.Add(go); }

        internal static void Register(Component c)
        {
            c.m_Order = ++order;
            components.Add(c);
        }

        internal static List<GameObject> GameObjects()
        {
            gameObjects.RemoveAll(go => go.m_Destroyed);
            return new List<GameObject>(gameObjects);
        }

        internal static List<T> Live<T>() where T : Component
        {
            var list = new List<T>();
            foreach (Component c in components)
            {
                if (c is T t && !c.m_Destroyed)
                    list.Add(t);
            }
            return list;
        }

        /// <summary>One frame of the player, advanced by the given unscaled seconds.</summary>
        internal static void Step(float deltaTime)
        {
            Time.Advance(deltaTime);
            Rewired.ReInput.NextFrame();
            RunStarts();
            // Update and LateUpdate run in the order the components were registered; Unity fixes
            // no order between scripts unless one is set through script execution order.
            foreach (MonoBehaviour mb in Running())
                Call(mb, "Update");
            RunCoroutines();
            RunInvokes();
            // No FixedUpdate message is sent, and trigger overlaps are checked once per frame
            // after Update and coroutines. Unity runs FixedUpdate and its physics callbacks at a
            // fixed timestep, zero or more times per frame, before Update.
            Physics.UpdateTriggers();
            foreach (MonoBehaviour mb in Running())
                Call(mb, "LateUpdate");
            Input.EndFrame();
            FlushDestroys();
            SceneManager.EndFrame();
        }

        static List<MonoBehaviour> Running()
        {
            var list = new List<MonoBehaviour>();
            foreach (Component c in components.ToArray())
            {
                if (c is MonoBehaviour mb && mb.m_Started && IsRunning(mb))
                    list.Add(mb);
            }
            return list;
        }

        static bool IsRunning(Behaviour b)
        {
            return !b.m_Destroyed && b.m_Enabled && b.m_Awoken && b.gameObject.activeInHierarchy;
        }

        internal static void RunStarts()
        {
            bool any = true;
            while (any)
            {
                any = false;
                foreach (Component c in components.ToArray())
                {
                    if (c is MonoBehaviour mb && !mb.m_Started && IsRunning(mb))
                    {
                        mb.m_Started = true;
                        any = true;
                        Call(mb, "Start");
                    }
                }
            }
        }

        /// <summary>Awake once, then OnEnable, for a component on an active object.</summary>
        internal static void Wake(Component c)
        {
            if (c.m_Destroyed || !c.gameObject.activeInHierarchy)
                return;
            if (!c.m_Awoken)
            {
                c.m_Awoken = true;
                if (c is MonoBehaviour mb)
                    Call(mb, "Awake");
            }
            if (c is MonoBehaviour b && b.m_Enabled && !c.m_Destroyed && c.gameObject.activeInHierarchy)
                Call(b, "OnEnable");
        }

        /// <summary>A tree that has just become active: parents before children, in child order.</summary>
        internal static void Activate(GameObject go)
        {
            if (!go.activeInHierarchy)
                return;
            foreach (Component c in go.m_Components.ToArray())
                Wake(c);
            foreach (Transform child in go.transform)
            {
                if (child.gameObject.m_ActiveSelf)
                    Activate(child.gameObject);
            }
        }

        /// <summary>A tree that has just become inactive: OnDisable, and its coroutines end.</summary>
        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
                Disable(c);
            foreach (Transform child in go.transform)
            {
                if (child.gameObject.m_ActiveSelf)
                    Deactivate(child.gameObject);
            }
        }

        static void Disable(Component c)
        {
            if (c is MonoBehaviour mb && mb.m_Awoken && mb.m_Enabled)
                Call(mb, "OnDisable");
            StopCoroutines(c);
        }

        static void StopCoroutines(Component owner)
        {
            coroutines.ForEach(co => { if (co.owner == owner) co.Stop(); });
        }

        internal static bool Send(Behaviour b, string method, object value)
        {
            MethodInfo m = FindMessage(b.GetType(), method);
            if (m == null)
                return false;
            Invoke(b, m, value);
            return true;
        }

        static void Call(MonoBehaviour mb, string method) { Send(mb, method, null); }

        static void Invoke(Behaviour b, MethodInfo m, object value)
        {
            try
            {
                object[] args = m.GetParameters().Length == 0 ? null : new[] { value };
                object result = m.Invoke(b, args);
                if (result is IEnumerator routine && b is MonoBehaviour mb)
                    mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                LogException(e.InnerException);
            }
        }

        internal static void LogException(Exception e)
        {
            // Exceptions thrown by script messages are written to standard error here. Unity
            // reports them to its own log, as Debug.LogException does, and goes on with the frame.
            Console.Error.WriteLine(e);
        }

        static MethodInfo FindMessage(Type type, string name)
        {
            if (messages.TryGetValue((type, name), out MethodInfo found))
                return found;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(flags))
                {
                    if (m.Name == name && m.GetParameters().Length <= 1)
                    {
                        found = m;
                        break;
                    }
                }
                if (found != null)
                    break;
            }
            messages[(type, name)] = found;
            return found;
        }

        #region Serialized defaults

        /// <summary>Null serialized fields of list, array, string or [Serializable] class type are created
        /// empty, as Unity's serializer does.</summary>
        internal static void CreateSerializedDefaults(object target, int depth = 0)
        {
            // Nested serializable classes get defaults only to depth 7 here. Unity's serializer
            // goes on until its depth limit of 10.
            if (depth > 7)
                return;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = target.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(flags))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true))
                        || f.IsDefined(typeof(EngineStateAttribute), false) || f.GetValue(target) != null)
                        continue;
                    object value = NewSerializedValue(f.FieldType);
                    if (value == null)
                        continue;
                    f.SetValue(target, value);
                    if (!(value is string) && !(value is IEnumerable))
                        CreateSerializedDefaults(value, depth + 1);
                }
            }
        }

        static object NewSerializedValue(Type type)
        {
            if (type == typeof(string))
                return "";
            if (type.IsArray)
                return Array.CreateInstance(type.GetElementType(), 0);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                return Activator.CreateInstance(type);
            if (type.IsClass && !type.IsAbstract && !typeof(Object).IsAssignableFrom(type) && !typeof(Delegate).IsAssignableFrom(type)
                && type.IsDefined(typeof(SerializableAttribute), false) && type.GetConstructor(Type.EmptyTypes) != null)
                return Activator.CreateInstance(type);
            return null;
        }

        #endregion

        #region Coroutines and Invoke

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine(owner, routine);
            coroutines.Add(co);
            co.Resume();
            return co;
        }

        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.owner == owner && co.root == routine)
                    co.Stop();
            }
        }

        static void RunCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (!co.done && co.startFrame < Time.frameCount && co.Ready())
                    co.Resume();
            }
            coroutines.RemoveAll(co => co.done);
        }

        internal static void Invoke(MonoBehaviour target, string method, float delay)
        {
            invokes.Add(new InvokeCall { target = target, method = method, time = Time.time + delay });
        }

        static void RunInvokes()
        {
            foreach (InvokeCall call in invokes.ToArray())
            {
                if (call.target.m_Destroyed)
                    invokes.Remove(call);
                else if (Time.time >= call.time)
                {
                    invokes.Remove(call);
                    Call(call.target, call.method);
                }
            }
        }

        #endregion

        #region Destroy

        internal static void QueueDestroy(Object obj)
        {
            if (!destroyQueue.Contains(obj))
                destroyQueue.Add(obj);
        }

        static void FlushDestroys()
        {
            while (destroyQueue.Count > 0)
            {
                Object obj = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                DestroyNow(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed)
                return;
            if (obj is GameObject go)
            {
                bool active = go.activeInHierarchy;
                DestroyTree(go, active);
                go.transform.SetParentSilently(null);
            }
            else if (obj is Component c)
            {
                if (c is Transform)
                    throw new InvalidOperationException("Destroying the transform component is not permitted.");
                DestroyComponent(c, c.gameObject.activeInHierarchy);
                c.gameObject.m_Components.Remove(c);
            }
            else
                obj.m_Destroyed = true;
        }

        static void DestroyTree(GameObject go, bool active)
        {
            foreach (Transform child in go.transform)
                DestroyTree(child.gameObject, active && child.gameObject.m_ActiveSelf);
            foreach (Component c in go.m_Components.ToArray())
                DestroyComponent(c, active);
            go.m_Destroyed = true;
        }

        static void DestroyComponent(Component c, bool active)
        {
            if (active)
                Disable(c);
            else
                StopCoroutines(c);
            if (c.m_Awoken && c is MonoBehaviour mb)
                Call(mb, "OnDestroy");
            c.m_Destroyed = true;
            components.Remove(c);
        }

        #endregion

        /// <summary>Host-side reset: every object is destroyed at once and the engine's state cleared.</summary>
        internal static void Reset()
        {
            foreach (GameObject go in GameObjects())
            {
                if (go.transform.parent == null)
                    DestroyNow(go);
            }
            gameObjects.Clear();
            components.Clear();
            destroyQueue.Clear();
            coroutines.Clear();
            invokes.Clear();
        }
    }
}
