// Stand-in for UnityEngine.PlayerPrefs: kept in playerprefs.json under Application.persistentDataPath, written on every change.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, object> prefs;
        static string loadedFrom;

        static PlayerPrefs() { Engine.Resetters.Add(() => prefs = null); }

        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");

        static Dictionary<string, object> Prefs
        {
            get
            {
                if (prefs != null && loadedFrom == FilePath) return prefs;
                loadedFrom = FilePath;
                prefs = new Dictionary<string, object>();
                if (!File.Exists(FilePath)) return prefs;
                using var doc = JsonDocument.Parse(File.ReadAllText(FilePath));
                foreach (var p in doc.RootElement.EnumerateObject())
                {
                    var v = p.Value.EnumerateObject().GetEnumerator();
                    v.MoveNext();
                    prefs[p.Name] = v.Current.Value.GetString();
                }
                return prefs;
            }
        }

        public static string GetString(string key, string defaultValue = "") => Prefs.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static bool HasKey(string key) => Prefs.ContainsKey(key);

        public static void SetString(string key, string value) => Set(key, value);

        /// <summary>
        /// Every change rewrites the whole file at once, whereas Unity keeps changes in memory
        /// until Save is called or the application quits.
        /// </summary>
        static void Set(string key, object value)
        {
            Prefs[key] = value;
            Save();
        }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            using var stream = File.Create(FilePath);
            using var w = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true });
            w.WriteStartObject();
            foreach (var p in Prefs)
            {
                w.WriteStartObject(p.Key);
                w.WriteString("string", (string)p.Value);
                w.WriteEndObject();
            }
            w.WriteEndObject();
        }
    }
}
