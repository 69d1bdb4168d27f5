// Stand-in for Unity (UnityEngine): JsonUtility over the public and [SerializeField] fields of [Serializable] types.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj) { return Write(obj, obj.GetType()).ToJsonString(); }

        /// <summary>Malformed text throws ArgumentException, as Unity does.</summary>
        public static T FromJson<T>(string json)
        {
            try
            {
                return (T)Read(JsonNode.Parse(json), typeof(T));
            }
            catch (Exception e) when (e is JsonException || e is InvalidOperationException || e is FormatException)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
        }

        static IEnumerable<FieldInfo> Fields(Type t)
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                // Readonly fields pass this filter, but Unity does not serialize them.
                if (!f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)))
                    yield return f;
            }
        }

        static JsonNode Write(object value, Type type)
        {
            // A null field of class type is written as null; Unity writes a default instance of
            // that class instead.
            if (value == null)
                return type == typeof(string) ? JsonValue.Create("") : null;
            if (type.IsEnum)
                return JsonValue.Create(Convert.ToInt64(value));
            if (type.IsPrimitive || type == typeof(string))
                return JsonSerializer.SerializeToNode(value, value.GetType());
            if (value is IList list)
            {
                var array = new JsonArray();
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                foreach (object item in list)
                    array.Add(Write(item, element));
                return array;
            }
            var obj = new JsonObject();
            foreach (FieldInfo f in Fields(type))
                obj[f.Name] = Write(f.GetValue(value), f.FieldType);
            return obj;
        }

        static object Read(JsonNode node, Type type)
        {
            if (node == null)
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type.IsEnum)
                return Enum.ToObject(type, node.GetValue<long>());
            if (type == typeof(bool))
                return node.GetValue<bool>();
            if (type == typeof(string))
                return node.GetValue<string>();
            if (type.IsPrimitive)
                return Convert.ChangeType(node.GetValue<double>(), type, CultureInfo.InvariantCulture);
            if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
            {
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                var items = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
                foreach (JsonNode item in node.AsArray())
                    items.Add(Read(item, element));
                if (!type.IsArray)
                    return items;
                Array array = Array.CreateInstance(element, items.Count);
                items.CopyTo(array, 0);
                return array;
            }
            object result = Activator.CreateInstance(type);
            JsonObject obj = node.AsObject();
            foreach (FieldInfo f in Fields(type))
            {
                if (obj.TryGetPropertyValue(f.Name, out JsonNode field))
                    f.SetValue(result, Read(field, f.FieldType));
            }
            return result;
        }
    }
}
