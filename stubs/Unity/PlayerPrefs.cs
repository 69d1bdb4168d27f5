// Stand-in for Unity (UnityEngine): PlayerPrefs, kept in memory and in one file under persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public class PlayerPrefs
    {
        class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
        }

        static Store store = new Store();

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        /// <summary>Reads the file of the current persistentDataPath, if there is one.</summary>
        internal static void Load()
        {
            store = File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) : new Store();
        }

        /// <summary>
        /// Each SetInt or SetFloat writes the whole store to disk at once here. Unity writes only
        /// on PlayerPrefs.Save or when the application quits.
        /// </summary>
        static void Save()
        {
            if (Application.persistentDataPath != "")
                File.WriteAllText(FilePath, JsonSerializer.Serialize(store));
        }

        public static bool HasKey(string key) { return store.ints.ContainsKey(key) || store.floats.ContainsKey(key); }

        public static int GetInt(string key) { return GetInt(key, 0); }

        public static int GetInt(string key, int defaultValue)
        {
            return store.ints.TryGetValue(key, out int value) ? value : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue)
        {
            return store.floats.TryGetValue(key, out float value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            store.floats.Remove(key);
            store.ints[key] = value;
            Save();
        }

        public static void SetFloat(string key, float value)
        {
            store.ints.Remove(key);
            store.floats[key] = value;
            Save();
        }
    }
}
