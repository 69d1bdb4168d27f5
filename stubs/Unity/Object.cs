// Stand-in for Unity (UnityEngine): Object, with destroyed objects equal to null, Destroy and Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string m_Name = "";
        internal bool m_Destroyed;

        public virtual string name { get { return m_Name; } set { m_Name = value; } }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNull(x), yNull = IsNull(y);
            if (xNull || yNull)
                return xNull && yNull;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) { return !(x == y); }

        public static implicit operator bool(Object exists) { return !IsNull(exists); }

        public override bool Equals(object other) { return other is Object o ? this == o : other == null && IsNull(this); }

        public override int GetHashCode() { return base.GetHashCode(); }

        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }

        /// <summary>Takes effect at the end of the frame, as in Unity.</summary>
        public static void Destroy(Object obj)
        {
            if (!IsNull(obj))
                PlayerLoop.QueueDestroy(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (!IsNull(obj))
                PlayerLoop.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // A child object is skipped without a message; Unity warns that this works only for
            // root objects.
            if (go != null && go.transform.parent == null)
                go.m_DontDestroyOnLoad = true;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Instantiate(original, null, true);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            if (IsNull(original))
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            // Other objects get a shallow copy that keeps the same name; Unity copies serialized
            // fields deeply and appends (Clone).
            if (source == null)
                return (T)original.MemberwiseCloneInternal();

            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CloneTree(source, map);
            copy.name = source.name + "(Clone)";
            foreach (var pair in new List<KeyValuePair<object, object>>(map))
            {
                if (pair.Value is Component c && !(c is Transform))
                    CopyFields(pair.Key, c, map);
            }

            Transform from = source.transform, to = copy.transform;
            if (parent == null)
            {
                to.SetParentSilently(null);
                to.localPosition = from.position;
                to.localRotation = from.rotation;
                to.localScale = from.lossyScale;
            }
            else
            {
                to.SetParentSilently(parent);
                if (worldPositionStays)
                {
                    to.position = from.position;
                    to.rotation = from.rotation;
                }
            }
            if (copy.activeInHierarchy)
                PlayerLoop.Activate(copy);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
        {
            var copy = new GameObject(source.name, source.transform.GetType());
            copy.m_ActiveSelf = source.m_ActiveSelf;
            copy.tag = source.tag;
            copy.layer = source.layer;
            map[source] = copy;
            Transform st = source.transform, ct = copy.transform;
            map[st] = ct;
            ct.CopyLocalFrom(st);
            foreach (Component c in source.m_Components)
            {
                if (c is Transform)
                    continue;
                var clone = (Component)c.MemberwiseCloneInternal();
                clone.ResetEngineState(copy);
                copy.m_Components.Add(clone);
                PlayerLoop.Register(clone);
                map[c] = clone;
            }
            for (int i = 0; i < st.childCount; i++)
            {
                GameObject child = CloneTree(st.GetChild(i).gameObject, map);
                child.transform.SetParentSilently(ct);
                child.transform.CopyLocalFrom(st.GetChild(i));
            }
            return copy;
        }

        internal object MemberwiseCloneInternal() { return MemberwiseClone(); }

        const BindingFlags InstanceFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>Fields of the copy: references into the copied tree point at the copies; lists, arrays,
        /// dictionaries and [Serializable] class values are copied; other references are kept.</summary>
        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(InstanceFields))
                {
                    if (f.IsDefined(typeof(EngineStateAttribute), false))
                        continue;
                    // Every field is copied, serialized or not; Unity copies only serialized
                    // fields and leaves the rest at their initial values.
                    f.SetValue(to, CloneValue(f.GetValue(from), map));
                }
            }
        }

        internal static object CloneValue(object value, Dictionary<object, object> map)
        {
            if (value == null)
                return null;
            if (map.TryGetValue(value, out object mapped))
                return mapped;
            Type t = value.GetType();
            if (value is Object || value is string || t.IsPrimitive || t.IsEnum || value is Delegate)
                return value;
            if (value is Array array)
            {
                var copy = (Array)array.Clone();
                map[value] = copy;
                for (int i = 0; i < copy.Length; i++)
                    copy.SetValue(CloneValue(array.GetValue(i), map), i);
                return copy;
            }
            if (t.IsGenericType && (value is IList || value is IDictionary))
            {
                object copy = Activator.CreateInstance(t);
                map[value] = copy;
                if (value is IDictionary dict)
                {
                    foreach (DictionaryEntry e in dict)
                        ((IDictionary)copy).Add(CloneValue(e.Key, map), CloneValue(e.Value, map));
                }
                else
                {
                    foreach (object item in (IList)value)
                        ((IList)copy).Add(CloneValue(item, map));
                }
                return copy;
            }
            if (t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly)
            {
                object copy = CloneShallow(value);
                if (!t.IsValueType)
                    map[value] = copy;
                for (Type b = t; b != null && b != typeof(object) && b != typeof(ValueType); b = b.BaseType)
                {
                    foreach (FieldInfo f in b.GetFields(InstanceFields))
                        f.SetValue(copy, CloneValue(f.GetValue(value), map));
                }
                return copy;
            }
            return value;
        }

        static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        static object CloneShallow(object value) { return memberwiseClone.Invoke(value, null); }
    }

    /// <summary>Marks a field that belongs to the stand-in's own bookkeeping and is not copied by Instantiate.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    internal sealed class EngineStateAttribute : Attribute { }
}
