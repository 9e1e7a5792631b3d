// Stand-in for UnityEngine's PlayerPrefs (kept in memory, read lazily from and saved to a JSON file under Application.persistentDataPath).
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        public const string FileName = "PlayerPrefs.json";

        private class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        private static readonly JsonSerializerOptions s_options = new JsonSerializerOptions
        {
            WriteIndented = true,
            NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals,
        };

        private static Store s_store;

        /// <summary>
        /// Unity keeps prefs in the platform's own store, such as the registry on Windows or a
        /// plist on macOS, not in a JSON file under persistentDataPath.
        /// </summary>
        private static string FilePath => Path.Combine(Application.persistentDataPath, FileName);

        private static Store Data
        {
            get
            {
                if (s_store == null)
                {
                    s_store = File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath), s_options) : new Store();
                }
                return s_store;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) => Data.ints.TryGetValue(key, out int v) ? v : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Data.floats.TryGetValue(key, out float v) ? v : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Data.strings.TryGetValue(key, out string v) ? v : defaultValue;

        public static void SetInt(string key, int value)
        {
            DeleteKey(key);
            Data.ints[key] = value;
        }

        public static void SetFloat(string key, float value)
        {
            DeleteKey(key);
            Data.floats[key] = value;
        }

        public static void DeleteKey(string key)
        {
            Data.ints.Remove(key);
            Data.floats.Remove(key);
            Data.strings.Remove(key);
        }

        /// <summary>Writes the keys to persistentDataPath/PlayerPrefs.json (nothing to write if they were never touched).</summary>
        public static void Save()
        {
            // Here only an explicit Save writes the file, whereas Unity also writes the prefs on
            // its own when the application quits.
            if (s_store == null)
            {
                return;
            }
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(s_store, s_options));
        }

        /// <summary>Host extra: forgets the unsaved in-memory keys; the next access reads the file again.</summary>
        public static void ResetMemory() { s_store = null; }
    }
}
