// Stand-in for Unity's PlayerPrefs (not the real engine): int/float/string settings kept in a text file under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Each key holds one value of one type (int, float or string); Get with another type gives the default,
    /// as in Unity. Values are read lazily from "PlayerPrefs.txt" in Application.persistentDataPath on first use
    /// and written there by Save() (folder created if missing). Engine.Reset drops the in-memory values without
    /// saving, so the next access reads the (possibly new) folder again, like a fresh start of the game.
    /// </summary>
    public static class PlayerPrefs
    {
        internal const string FileName = "PlayerPrefs.txt";
        const string Header = "# PlayerPrefs v1";

        enum Kind { Int, Float, String }

        struct Value
        {
            public Kind kind;
            public int i;
            public float f;
            public string s;
        }

        static Dictionary<string, Value> s_Values;
        static string s_LoadedFrom;

        static PlayerPrefs()
        {
            // Unity writes preferences to disk by itself when the application quits, but this stub
            // saves only on an explicit Save, so any value set after the last Save is lost when
            // Engine.Reset runs.
            Engine.OnReset += Reload;
        }

        // ---- game-facing API ----

        public static int GetInt(string key, int defaultValue = 0)
        {
            return TryGet(key, Kind.Int, out Value v) ? v.i : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Put(key, new Value { kind = Kind.Int, i = value });
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            return TryGet(key, Kind.Float, out Value v) ? v.f : defaultValue;
        }

        public static void SetFloat(string key, float value)
        {
            Put(key, new Value { kind = Kind.Float, f = value });
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return TryGet(key, Kind.String, out Value v) ? v.s : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Put(key, new Value { kind = Kind.String, s = value ?? "" });
        }

        /// <summary>Writes every value to the file (atomically through a temporary file).</summary>
        public static void Save()
        {
            Dictionary<string, Value> values = Values();
            string dir = Application.persistentDataPath;
            if (string.IsNullOrEmpty(dir)) return; // no persistent folder configured: values stay in memory
            Directory.CreateDirectory(dir);
            var sb = new StringBuilder();
            sb.Append(Header).Append('\n');
            foreach (var kv in values)
            {
                Value v = kv.Value;
                switch (v.kind)
                {
                    case Kind.Int: sb.Append('i'); break;
                    case Kind.Float: sb.Append('f'); break;
                    default: sb.Append('s'); break;
                }
                sb.Append('\t').Append(Escape(kv.Key)).Append('\t');
                switch (v.kind)
                {
                    case Kind.Int: sb.Append(v.i.ToString(CultureInfo.InvariantCulture)); break;
                    case Kind.Float: sb.Append(v.f.ToString("R", CultureInfo.InvariantCulture)); break;
                    default: sb.Append(Escape(v.s)); break;
                }
                sb.Append('\n');
            }
            string path = Path.Combine(dir, FileName);
            string tmp = path + ".tmp";
            File.WriteAllText(tmp, sb.ToString(), new UTF8Encoding(false));
            File.Move(tmp, path, true);
        }

        // ---- host / test hook ----

        /// <summary>Forgets the in-memory values; the next access reads the file again.</summary>
        public static void Reload()
        {
            // Unity's PlayerPrefs has no Reload; here it discards unsaved values, and the next Get
            // or Set reads the file again.
            s_Values = null;
            s_LoadedFrom = null;
        }

        // ---- internals ----

        static bool TryGet(string key, Kind kind, out Value v)
        {
            if (key == null) throw new ArgumentNullException(nameof(key));
            return Values().TryGetValue(key, out v) && v.kind == kind;
        }

        static void Put(string key, Value v)
        {
            if (key == null) throw new ArgumentNullException(nameof(key));
            Values()[key] = v;
        }

        static Dictionary<string, Value> Values()
        {
            string dir = Application.persistentDataPath ?? "";
            // Unity keeps preferences in one platform store that does not depend on
            // persistentDataPath. Here, if that path changes, values not yet saved are dropped and
            // the new folder's file is loaded in their place.
            if (s_Values == null || s_LoadedFrom != dir)
            {
                s_Values = Load(dir);
                s_LoadedFrom = dir;
            }
            return s_Values;
        }

        static Dictionary<string, Value> Load(string dir)
        {
            var values = new Dictionary<string, Value>(StringComparer.Ordinal);
            if (dir.Length == 0) return values;
            string path = Path.Combine(dir, FileName);
            if (!File.Exists(path)) return values;
            string[] lines = File.ReadAllText(path, Encoding.UTF8).Split('\n');
            foreach (string raw in lines)
            {
                string line = raw.EndsWith("\r") ? raw.Substring(0, raw.Length - 1) : raw;
                if (line.Length == 0 || line[0] == '#') continue;
                string[] parts = line.Split('\t');
                if (parts.Length != 3) { Debug.LogWarning("PlayerPrefs: skipped a malformed line in " + path); continue; }
                string key = Unescape(parts[1]);
                string text = parts[2];
                Value v = default(Value);
                bool ok = true;
                switch (parts[0])
                {
                    case "i": v.kind = Kind.Int; ok = int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out v.i); break;
                    case "f": v.kind = Kind.Float; ok = float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out v.f); break;
                    case "s": v.kind = Kind.String; v.s = Unescape(text); break;
                    default: ok = false; break;
                }
                if (ok) values[key] = v;
                else Debug.LogWarning("PlayerPrefs: skipped a malformed line in " + path);
            }
            return values;
        }

        /// <summary>Backslash, tab, line breaks, other control characters and all surrogates become escapes, so any string round-trips.</summary>
        static string Escape(string s)
        {
            var sb = new StringBuilder(s.Length);
            foreach (char c in s)
            {
                switch (c)
                {
                    case '\\': sb.Append("\\\\"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    default:
                        if (c < 0x20 || c == 0x7f || char.IsSurrogate(c) || c == '\uFEFF')
                            sb.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
                        else
                            sb.Append(c);
                        break;
                }
            }
            return sb.ToString();
        }

        static string Unescape(string s)
        {
            var sb = new StringBuilder(s.Length);
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c != '\\' || i + 1 >= s.Length) { sb.Append(c); continue; }
                char n = s[++i];
                switch (n)
                {
                    case '\\': sb.Append('\\'); break;
                    case 't': sb.Append('\t'); break;
                    case 'n': sb.Append('\n'); break;
                    case 'r': sb.Append('\r'); break;
                    case 'u':
                        if (i + 4 < s.Length && int.TryParse(s.Substring(i + 1, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int code))
                        {
                            sb.Append((char)code);
                            i += 4;
                        }
                        else sb.Append('\\').Append(n);
                        break;
                    default: sb.Append('\\').Append(n); break;
                }
            }
            return sb.ToString();
        }
    }
}
