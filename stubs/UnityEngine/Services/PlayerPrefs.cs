// Stand-in for UnityEngine.PlayerPrefs, written for this project (not Unity's code).
// Keys live in memory, loaded lazily from <Host.DataFolder>/PlayerPrefs.json; Save() writes that file,
// and so does Host.Quit(). Host.SetDataFolder / Host.ReloadPrefs drop unsaved values and read the file again.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityStandIn;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;

        static string FilePath => Path.Combine(Host.DataFolder, "PlayerPrefs.json");

        static Dictionary<string, object> Values => values ??= Load();

        public static void SetInt(string key, int value) => Values[key] = value;

        public static void SetFloat(string key, float value) => Values[key] = value;

        public static void SetString(string key, string value) => Values[key] = value ?? "";

        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;

        public static float GetFloat(string key, float defaultValue = 0f) => Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;

        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;

        public static bool HasKey(string key) => Values.ContainsKey(key);

        public static void DeleteKey(string key) => Values.Remove(key);

        public static void Save()
        {
            if (values == null)
            {
                return;
            }
            Directory.CreateDirectory(Host.DataFolder);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(values, Formatting.Indented));
        }

        internal static void Reload() => values = null;

        // The JSON token type keeps the kind: integers are ints, numbers with a point are floats.
        static Dictionary<string, object> Load()
        {
            Dictionary<string, object> result = new Dictionary<string, object>();
            if (!File.Exists(FilePath))
            {
                return result;
            }
            foreach (JProperty p in JObject.Parse(File.ReadAllText(FilePath)).Properties())
            {
                result[p.Name] = p.Value.Type == JTokenType.Integer ? (int)p.Value : p.Value.Type == JTokenType.Float ? (float)p.Value : (object)(string)p.Value;
            }
            return result;
        }
    }
}
