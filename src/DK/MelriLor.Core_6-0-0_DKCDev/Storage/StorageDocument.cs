using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace MelriLor.Core.Storage
{
    /// <summary>
    /// The storage's saved form: one JSON document with every key's value tagged with its type, and the keys
    /// written under each context.
    /// {"version":1,"values":{"gold":{"t":"d","v":12.5},...},"contexts":{"Wallet":["gold"],...}}
    /// </summary>
    internal static class StorageDocument
    {
        private const int k_version = 1;

        private static readonly JsonWriterOptions s_writerOptions = new JsonWriterOptions
        {
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
        };

        public static string Write(Dictionary<string, Value> values, Dictionary<string, HashSet<string>> contextKeys)
        {
            using (var stream = new MemoryStream())
            {
                using (var writer = new Utf8JsonWriter(stream, s_writerOptions))
                {
                    writer.WriteStartObject();
                    writer.WriteNumber("version", k_version);
                    writer.WriteStartObject("values");
                    foreach (KeyValuePair<string, Value> pair in values)
                    {
                        writer.WritePropertyName(pair.Key);
                        WriteValue(writer, pair.Value);
                    }
                    writer.WriteEndObject();
                    writer.WriteStartObject("contexts");
                    foreach (KeyValuePair<string, HashSet<string>> pair in contextKeys)
                    {
                        writer.WriteStartArray(pair.Key);
                        foreach (string key in pair.Value)
                        {
                            writer.WriteStringValue(key);
                        }
                        writer.WriteEndArray();
                    }
                    writer.WriteEndObject();
                    writer.WriteEndObject();
                }
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        /// <summary>Reads a saved document; throws a FormatException when it isn't one.</summary>
        public static void Read(string text, out Dictionary<string, Value> values, out Dictionary<string, HashSet<string>> contextKeys)
        {
            values = new Dictionary<string, Value>();
            contextKeys = new Dictionary<string, HashSet<string>>();
            try
            {
                using (JsonDocument document = JsonDocument.Parse(text))
                {
                    JsonElement root = document.RootElement;
                    foreach (JsonProperty property in root.GetProperty("values").EnumerateObject())
                    {
                        values[property.Name] = ReadValue(property.Value);
                    }
                    JsonElement contexts;
                    if (root.TryGetProperty("contexts", out contexts))
                    {
                        foreach (JsonProperty context in contexts.EnumerateObject())
                        {
                            var keys = new HashSet<string>();
                            foreach (JsonElement key in context.Value.EnumerateArray())
                            {
                                keys.Add(key.GetString());
                            }
                            contextKeys[context.Name] = keys;
                        }
                    }
                }
            }
            catch (Exception ex) when (ex is JsonException || ex is KeyNotFoundException || ex is InvalidOperationException || ex is FormatException || ex is ArgumentException)
            {
                throw new FormatException("Not a key value storage document: " + ex.Message, ex);
            }
        }

        private static void WriteValue(Utf8JsonWriter writer, Value value)
        {
            writer.WriteStartObject();
            if (value is DictionaryValue dictionary)
            {
                writer.WriteString("t", "dict");
                writer.WriteStartObject("v");
                foreach (KeyValuePair<string, Value> pair in dictionary)
                {
                    writer.WritePropertyName(pair.Key);
                    WriteValue(writer, pair.Value);
                }
                writer.WriteEndObject();
            }
            else if (value is ListValue list)
            {
                writer.WriteString("t", "list");
                writer.WriteStartArray("v");
                foreach (Value item in list)
                {
                    WriteValue(writer, item);
                }
                writer.WriteEndArray();
            }
            else
            {
                object raw = ReferenceEquals(value, null) ? null : value.Raw;
                switch (raw)
                {
                    case null:
                        writer.WriteString("t", "null");
                        break;
                    case bool flag:
                        writer.WriteString("t", "b");
                        writer.WriteBoolean("v", flag);
                        break;
                    case int whole:
                        writer.WriteString("t", "i");
                        writer.WriteNumber("v", whole);
                        break;
                    case long large:
                        writer.WriteString("t", "l");
                        writer.WriteNumber("v", large);
                        break;
                    case float single:
                        writer.WriteString("t", "f");
                        WriteReal(writer, float.IsFinite(single), single.ToString("R", CultureInfo.InvariantCulture));
                        break;
                    case double real:
                        writer.WriteString("t", "d");
                        WriteReal(writer, double.IsFinite(real), real.ToString("R", CultureInfo.InvariantCulture));
                        break;
                    case string text:
                        writer.WriteString("t", "s");
                        writer.WriteString("v", text);
                        break;
                    case DateTime date:
                        writer.WriteString("t", "dt");
                        writer.WriteString("v", date.ToString("o", CultureInfo.InvariantCulture));
                        break;
                    case TimeSpan span:
                        writer.WriteString("t", "ts");
                        writer.WriteNumber("v", span.Ticks);
                        break;
                    default:
                        writer.WriteString("t", "s");
                        writer.WriteString("v", value.ToString());
                        break;
                }
            }
            writer.WriteEndObject();
        }

        private static void WriteReal(Utf8JsonWriter writer, bool finite, string text)
        {
            writer.WritePropertyName("v");
            if (finite)
            {
                writer.WriteRawValue(text, true);
            }
            else
            {
                writer.WriteStringValue(text);
            }
        }

        private static Value ReadValue(JsonElement element)
        {
            string type = element.GetProperty("t").GetString();
            JsonElement value;
            element.TryGetProperty("v", out value);
            switch (type)
            {
                case "null":
                    return Value.FromRaw(null);
                case "b":
                    return value.GetBoolean();
                case "i":
                    return value.GetInt32();
                case "l":
                    return value.GetInt64();
                case "f":
                    return value.ValueKind == JsonValueKind.String ? float.Parse(value.GetString(), NumberStyles.Float, CultureInfo.InvariantCulture) : value.GetSingle();
                case "d":
                    return value.ValueKind == JsonValueKind.String ? double.Parse(value.GetString(), NumberStyles.Float, CultureInfo.InvariantCulture) : value.GetDouble();
                case "s":
                    return value.GetString();
                case "dt":
                    return DateTime.Parse(value.GetString(), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                case "ts":
                    return new TimeSpan(value.GetInt64());
                case "dict":
                    var dictionary = new DictionaryValue();
                    foreach (JsonProperty property in value.EnumerateObject())
                    {
                        dictionary.Load(property.Name, ReadValue(property.Value));
                    }
                    return dictionary;
                case "list":
                    var list = new ListValue();
                    foreach (JsonElement item in value.EnumerateArray())
                    {
                        list.Load(ReadValue(item));
                    }
                    return list;
                default:
                    throw new FormatException("Unknown value type '" + type + "'.");
            }
        }
    }
}
