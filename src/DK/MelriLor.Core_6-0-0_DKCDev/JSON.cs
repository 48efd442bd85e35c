using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Unicode;

namespace MelriLor.Core
{
    /// <summary>
    /// Plain JSON to and from dictionaries, lists and values, handing on to System.Text.Json.
    /// Objects come back as Dictionary&lt;string, object&gt;, arrays as List&lt;object&gt;, whole numbers as long,
    /// other numbers as double.
    /// </summary>
    public static class JSON
    {
        private static readonly JavaScriptEncoder s_asciiEncoder = JavaScriptEncoder.Create(UnicodeRanges.BasicLatin);

        /// <summary>
        /// Writes the value as JSON; prettyPrint indents it, escapeNonAscii writes every non-ASCII character
        /// as a \u escape (for bodies sent over the network).
        /// </summary>
        public static string Serialise(object value, bool prettyPrint, bool escapeNonAscii)
        {
            var options = new JsonWriterOptions
            {
                Indented = prettyPrint,
                Encoder = escapeNonAscii ? s_asciiEncoder : JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
                SkipValidation = true
            };
            using (var stream = new MemoryStream())
            {
                using (var writer = new Utf8JsonWriter(stream, options))
                {
                    Write(writer, value);
                }
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        /// <summary>Reads JSON text; null or blank text gives null, malformed text throws a FormatException.</summary>
        public static object Deserialise(string json)
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                return null;
            }
            try
            {
                using (JsonDocument document = JsonDocument.Parse(json))
                {
                    return Read(document.RootElement);
                }
            }
            catch (JsonException ex)
            {
                throw new FormatException("JSON.Deserialise: " + ex.Message, ex);
            }
        }

        private static object Read(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    var table = new Dictionary<string, object>();
                    foreach (JsonProperty property in element.EnumerateObject())
                    {
                        table[property.Name] = Read(property.Value);
                    }
                    return table;
                case JsonValueKind.Array:
                    var list = new List<object>();
                    foreach (JsonElement item in element.EnumerateArray())
                    {
                        list.Add(Read(item));
                    }
                    return list;
                case JsonValueKind.String:
                    return element.GetString();
                case JsonValueKind.Number:
                    long whole;
                    if (element.TryGetInt64(out whole))
                    {
                        return whole;
                    }
                    return element.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }

        private static void Write(Utf8JsonWriter writer, object value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
            }
            else if (value is string text)
            {
                writer.WriteStringValue(text);
            }
            else if (value is bool flag)
            {
                writer.WriteBooleanValue(flag);
            }
            else if (value is char character)
            {
                writer.WriteStringValue(character.ToString());
            }
            else if (value is IDictionary table)
            {
                writer.WriteStartObject();
                foreach (DictionaryEntry entry in table)
                {
                    writer.WritePropertyName(Convert.ToString(entry.Key, CultureInfo.InvariantCulture));
                    Write(writer, entry.Value);
                }
                writer.WriteEndObject();
            }
            else if (value is IEnumerable items)
            {
                writer.WriteStartArray();
                foreach (object item in items)
                {
                    Write(writer, item);
                }
                writer.WriteEndArray();
            }
            else if (value is float || value is double || value is decimal)
            {
                double real = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                if (double.IsNaN(real) || double.IsInfinity(real))
                {
                    writer.WriteStringValue(real.ToString(CultureInfo.InvariantCulture));
                }
                else if (value is float single)
                {
                    writer.WriteRawValue(single.ToString("R", CultureInfo.InvariantCulture), true);
                }
                else
                {
                    writer.WriteRawValue(real.ToString("R", CultureInfo.InvariantCulture), true);
                }
            }
            else if (value is ulong large)
            {
                writer.WriteNumberValue(large);
            }
            else if (value is Enum)
            {
                writer.WriteStringValue(value.ToString());
            }
            else if (value is int || value is long || value is uint || value is short || value is ushort || value is byte || value is sbyte)
            {
                writer.WriteNumberValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
            }
            else if (value is DateTime date)
            {
                writer.WriteStringValue(date.ToString("o", CultureInfo.InvariantCulture));
            }
            else
            {
                writer.WriteStringValue(Convert.ToString(value, CultureInfo.InvariantCulture));
            }
        }
    }
}
