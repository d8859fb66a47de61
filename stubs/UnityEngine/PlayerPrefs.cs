// Stand-in for the Unity engine (UnityEngine.PlayerPrefs): values in memory; Save writes them to Engine.PlayerPrefsPath and the first use after a Reset reads that file back.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        static bool loaded;

        public static int GetInt(string key, int defaultValue = 0)
        {
            object v;
            return Values().TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
        }

        public static string GetString(string key)
        {
            object v;
            return Values().TryGetValue(key, out v) && v is string ? (string)v : "";
        }

        public static void SetInt(string key, int value)
        {
            Values()[key] = value;
        }

        public static void SetString(string key, string value)
        {
            Values()[key] = value ?? "";
        }

        public static bool HasKey(string key)
        {
            return Values().ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            Values().Remove(key);
        }

        // One line per key: type letter (i, s), key and value, tab-separated, with \ escapes.
        public static void Save()
        {
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, object> pair in Values())
            {
                string type = pair.Value is int ? "i" : "s";
                string value = pair.Value is int ? ((int)pair.Value).ToString(CultureInfo.InvariantCulture) : (string)pair.Value;
                sb.Append(type).Append('\t').Append(Escape(pair.Key)).Append('\t').Append(Escape(value)).Append('\n');
            }
            string dir = Path.GetDirectoryName(Engine.PlayerPrefsPath);
            if (!string.IsNullOrEmpty(dir))
            {
                Directory.CreateDirectory(dir);
            }
            File.WriteAllText(Engine.PlayerPrefsPath, sb.ToString());
        }

        // Forgets the values in memory; the next use reads the file again.
        internal static void Clear()
        {
            values.Clear();
            loaded = false;
        }

        static Dictionary<string, object> Values()
        {
            if (loaded)
            {
                return values;
            }
            loaded = true;
            string path = Engine.PlayerPrefsPath;
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                return values;
            }
            foreach (string line in File.ReadAllLines(path))
            {
                string[] parts = line.Split('\t');
                if (parts.Length != 3)
                {
                    continue;
                }
                string key = Unescape(parts[1]);
                string value = Unescape(parts[2]);
                int i;
                if (parts[0] == "i" && int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
                {
                    values[key] = i;
                }
                else if (parts[0] == "s")
                {
                    values[key] = value;
                }
            }
            return values;
        }

        static string Escape(string s)
        {
            return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        }

        static string Unescape(string s)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '\\' && i + 1 < s.Length)
                {
                    char n = s[++i];
                    sb.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
                }
                else
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }
    }
}
