// Stand-in for Unity's UnityEngine.PlayerPrefs: ints, floats and strings kept in PlayerPrefs.json, written on every change.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private const string FileName = "PlayerPrefs.json";
        private static readonly object s_lock = new object();
        private static Dictionary<string, object> s_values;
        private static string s_path;
        private static (bool, DateTime, long) s_stamp;

        public static void SetInt(string key, int value)
        {
            Set(key, value);
        }

        public static int GetInt(string key)
        {
            return GetInt(key, 0);
        }

        public static int GetInt(string key, int defaultValue)
        {
            return Get(key) is int value ? value : defaultValue;
        }

        public static void SetFloat(string key, float value)
        {
            Set(key, value);
        }

        public static float GetFloat(string key)
        {
            return GetFloat(key, 0f);
        }

        public static float GetFloat(string key, float defaultValue)
        {
            return Get(key) is float value ? value : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Set(key, value ?? string.Empty);
        }

        public static string GetString(string key)
        {
            return GetString(key, string.Empty);
        }

        public static string GetString(string key, string defaultValue)
        {
            return Get(key) is string value ? value : defaultValue;
        }

        public static void DeleteAll()
        {
            lock (s_lock)
            {
                Values().Clear();
                Write();
            }
        }

        public static void Save()
        {
            lock (s_lock)
            {
                Values();
                Write();
            }
        }

        private static object Get(string key)
        {
            lock (s_lock)
            {
                return Values().TryGetValue(key, out object value) ? value : null;
            }
        }

        private static void Set(string key, object value)
        {
            lock (s_lock)
            {
                Values()[key] = value;
                Write();
            }
        }

        private static (bool, DateTime, long) Stamp(string path)
        {
            var info = new FileInfo(path);
            return info.Exists ? (true, info.LastWriteTimeUtc, info.Length) : (false, DateTime.MinValue, 0L);
        }

        private static Dictionary<string, object> Values()
        {
            string path = Path.Combine(Application.persistentDataPath, FileName);
            if (s_values != null && path == s_path && Stamp(path) == s_stamp)
            {
                return s_values;
            }
            s_path = path;
            s_values = new Dictionary<string, object>();
            s_stamp = Stamp(path);
            if (!s_stamp.Item1)
            {
                return s_values;
            }
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path)))
                {
                    foreach (JsonProperty section in doc.RootElement.EnumerateObject())
                    {
                        foreach (JsonProperty entry in section.Value.EnumerateObject())
                        {
                            object value = ReadEntry(section.Name, entry.Value);
                            if (value != null)
                            {
                                s_values[entry.Name] = value;
                            }
                        }
                    }
                }
            }
            catch (Exception ex) when (ex is IOException || ex is JsonException || ex is InvalidOperationException || ex is FormatException)
            {
                Debug.LogWarning("PlayerPrefs: could not read " + path + ": " + ex.Message);
            }
            return s_values;
        }

        private static object ReadEntry(string section, JsonElement value)
        {
            switch (section)
            {
                case "int":
                    return value.GetInt32();
                case "float":
                    return value.ValueKind == JsonValueKind.String
                        ? float.Parse(value.GetString(), NumberStyles.Float, CultureInfo.InvariantCulture)
                        : (float)value.GetDouble();
                case "string":
                    return value.GetString();
                default:
                    return null;
            }
        }

        private static void Write()
        {
            string temp = s_path + ".tmp";
            try
            {
                using (FileStream stream = File.Create(temp))
                using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true, IndentSize = 4, NewLine = "\n", Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                {
                    writer.WriteStartObject();
                    WriteSection<int>(writer, "int", (w, v) => w.WriteNumberValue(v));
                    WriteSection<float>(writer, "float", (w, v) =>
                    {
                        string text = v.ToString("R", CultureInfo.InvariantCulture);
                        if (float.IsFinite(v))
                        {
                            w.WriteRawValue(JsonUtility.FormatReal(text), true);
                        }
                        else
                        {
                            w.WriteStringValue(text);
                        }
                    });
                    WriteSection<string>(writer, "string", (w, v) => w.WriteStringValue(v));
                    writer.WriteEndObject();
                }
                File.Move(temp, s_path, true);
                s_stamp = Stamp(s_path);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                Debug.LogWarning("PlayerPrefs: could not write " + s_path + ": " + ex.Message);
            }
        }

        private static void WriteSection<T>(Utf8JsonWriter writer, string section, Action<Utf8JsonWriter, T> write)
        {
            writer.WriteStartObject(section);
            foreach (KeyValuePair<string, object> pair in s_values)
            {
                if (pair.Value is T value)
                {
                    writer.WritePropertyName(pair.Key);
                    write(writer, value);
                }
            }
            writer.WriteEndObject();
        }
    }
}
