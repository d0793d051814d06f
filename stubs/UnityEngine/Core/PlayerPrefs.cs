// Stand-in for UnityEngine's PlayerPrefs (engine, not rebuilt): typed key/values kept in playerprefs.txt under persistentDataPath.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private const string FileName = "playerprefs.txt";

        private static readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        private static string _loadedFrom;

        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var value) && value is int found ? found : defaultValue;

        public static float GetFloat(string key, float defaultValue = 0f) => Values.TryGetValue(key, out var value) && value is float found ? found : defaultValue;

        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out var value) && value is string found ? found : defaultValue;

        public static void SetInt(string key, int value) => Values[key] = value;

        public static void SetFloat(string key, float value) => Values[key] = value;

        public static void SetString(string key, string value) => Values[key] = value ?? string.Empty;

        public static bool HasKey(string key) => Values.ContainsKey(key);

        public static void DeleteKey(string key) => Values.Remove(key);

        // One line per key: type letter, key and value, tab separated and escaped.
        public static void Save()
        {
            var text = new StringBuilder();
            foreach (var pair in Values)
            {
                string type = pair.Value is int ? "i" : pair.Value is float ? "f" : "s";
                string value = pair.Value is float number ? number.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
                text.Append(type).Append('\t').Append(Uri.EscapeDataString(pair.Key)).Append('\t').Append(Uri.EscapeDataString(value)).Append('\n');
            }
            // Only Save writes the file in this stub. Unity also writes preferences when the
            // application quits, whereas here values set without a later Save are lost when the
            // program ends. They are also lost when persistentDataPath changes, because the Values
            // getter then reloads from the new folder.
            File.WriteAllText(Path.Combine(_loadedFrom, FileName), text.ToString());
        }

        internal static void Forget()
        {
            _loadedFrom = null;
        }

        // Read lazily, and again when persistentDataPath has changed.
        private static Dictionary<string, object> Values
        {
            get
            {
                var folder = Application.persistentDataPath;
                if (folder == _loadedFrom) return _values;
                _values.Clear();
                _loadedFrom = folder;
                var path = Path.Combine(folder, FileName);
                if (!File.Exists(path)) return _values;
                foreach (var line in File.ReadAllLines(path))
                {
                    var parts = line.Split('\t');
                    if (parts.Length != 3) continue;
                    var key = Uri.UnescapeDataString(parts[1]);
                    var value = Uri.UnescapeDataString(parts[2]);
                    if (parts[0] == "i" && int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var integer)) _values[key] = integer;
                    else if (parts[0] == "f" && float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var number)) _values[key] = number;
                    else if (parts[0] == "s") _values[key] = value;
                }
                return _values;
            }
        }
    }
}
