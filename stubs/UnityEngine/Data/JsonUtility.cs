// Stand-in for Unity's UnityEngine.JsonUtility: reads and writes the serialized fields of objects with Unity's rules.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using UnityEngine.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        private const int MaxDepth = 10;
        private static readonly ConcurrentDictionary<Type, FieldInfo[]> s_fields = new ConcurrentDictionary<Type, FieldInfo[]>();
        private static readonly ConcurrentDictionary<Type, bool> s_supported = new ConcurrentDictionary<Type, bool>();

        public static string ToJson(object obj)
        {
            return ToJson(obj, false);
        }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
            {
                return string.Empty;
            }
            if (obj is Object && !(obj is MonoBehaviour) && !(obj is ScriptableObject))
            {
                throw new ArgumentException("JsonUtility.ToJson does not support engine types.");
            }
            Type type = obj.GetType();
            if (type.IsPrimitive || type.IsEnum || type.IsArray || obj is string || IsList(type))
            {
                return "{}";
            }
            var options = new JsonWriterOptions
            {
                Indented = prettyPrint,
                IndentSize = 4,
                NewLine = "\n",
                Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
            };
            using (var stream = new MemoryStream())
            {
                using (var writer = new Utf8JsonWriter(stream, options))
                {
                    WriteObject(writer, type, obj, 0);
                }
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        public static T FromJson<T>(string json)
        {
            object result = FromJson(json, typeof(T));
            return result == null ? default(T) : (T)result;
        }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }
            if (type == null)
            {
                throw new ArgumentNullException(nameof(type));
            }
            if (type.IsAbstract || type.IsInterface || typeof(Object).IsAssignableFrom(type))
            {
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            }
            object target = CreateInstance(type);
            using (JsonDocument doc = Parse(json))
            {
                ReadObject(doc.RootElement, type, target, 0);
            }
            return target;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json))
            {
                return;
            }
            if (objectToOverwrite == null)
            {
                throw new ArgumentNullException(nameof(objectToOverwrite));
            }
            if (objectToOverwrite is Object && !(objectToOverwrite is MonoBehaviour) && !(objectToOverwrite is ScriptableObject))
            {
                throw new ArgumentException("Engine types cannot be overwritten from JSON outside of the Editor.");
            }
            using (JsonDocument doc = Parse(json))
            {
                ReadObject(doc.RootElement, objectToOverwrite.GetType(), objectToOverwrite, 0);
            }
        }

        private static JsonDocument Parse(string json)
        {
            JsonDocument doc;
            try
            {
                doc = JsonDocument.Parse(json, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, MaxDepth = 256 });
            }
            catch (JsonException ex)
            {
                throw new ArgumentException("JSON parse error: " + ex.Message);
            }
            if (doc.RootElement.ValueKind != JsonValueKind.Object)
            {
                doc.Dispose();
                throw new ArgumentException("JSON must represent an object type.");
            }
            return doc;
        }

        internal static object CreateInstance(Type type)
        {
            if (type.IsValueType)
            {
                return Activator.CreateInstance(type);
            }
            ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(type);
        }

        private static bool IsList(Type type)
        {
            return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);
        }

        private static bool IsEngineStruct(Type type)
        {
            return type.IsValueType && !type.IsPrimitive && !type.IsEnum && type.Assembly == typeof(Object).Assembly;
        }

        private static bool IsCustom(Type type)
        {
            return !type.IsPrimitive && !type.IsEnum && type != typeof(string) && !type.IsArray && !IsList(type) && !typeof(Object).IsAssignableFrom(type);
        }

        private static bool IsSupported(Type type, bool allowCollection)
        {
            if (type.IsArray)
            {
                return allowCollection && type.GetArrayRank() == 1 && IsSupported(type.GetElementType(), false);
            }
            if (IsList(type))
            {
                return allowCollection && IsSupported(type.GetGenericArguments()[0], false);
            }
            return s_supported.GetOrAdd(type, t =>
            {
                if (t == typeof(string) || t.IsEnum || typeof(Object).IsAssignableFrom(t) || IsEngineStruct(t))
                {
                    return true;
                }
                if (t.IsPrimitive)
                {
                    return t != typeof(IntPtr) && t != typeof(UIntPtr);
                }
                if (t.IsAbstract || t.IsInterface || t.IsPointer || t.IsByRef || t.ContainsGenericParameters || typeof(Delegate).IsAssignableFrom(t))
                {
                    return false;
                }
                if (!t.IsDefined(typeof(SerializableAttribute), false) || t.Assembly == typeof(object).Assembly)
                {
                    return false;
                }
                string ns = t.Namespace ?? string.Empty;
                return ns != "System" && !ns.StartsWith("System.", StringComparison.Ordinal);
            });
        }

        private static FieldInfo[] FieldsOf(Type type)
        {
            return s_fields.GetOrAdd(type, t =>
            {
                Type stop = typeof(MonoBehaviour).IsAssignableFrom(t) ? typeof(MonoBehaviour)
                    : typeof(ScriptableObject).IsAssignableFrom(t) ? typeof(ScriptableObject)
                    : typeof(Object).IsAssignableFrom(t) ? typeof(Object)
                    : t.IsValueType ? typeof(ValueType) : typeof(object);
                bool engine = IsEngineStruct(t);
                var chain = new List<Type>();
                for (Type c = t; c != null && c != stop; c = c.BaseType)
                {
                    chain.Insert(0, c);
                }
                var result = new List<FieldInfo>();
                foreach (Type c in chain)
                {
                    foreach (FieldInfo field in c.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        bool serialized = engine ? !field.IsInitOnly && !field.IsDefined(typeof(NonSerializedAttribute), false) : Object.IsSerialized(field);
                        if (serialized && IsSupported(field.FieldType, true))
                        {
                            result.Add(field);
                        }
                    }
                }
                return result.ToArray();
            });
        }

        private static void WriteObject(Utf8JsonWriter writer, Type type, object value, int depth)
        {
            (value as ISerializationCallbackReceiver)?.OnBeforeSerialize();
            writer.WriteStartObject();
            foreach (FieldInfo field in FieldsOf(type))
            {
                Type fieldType = field.FieldType;
                Type element = fieldType.IsArray ? fieldType.GetElementType() : IsList(fieldType) ? fieldType.GetGenericArguments()[0] : fieldType;
                if (IsCustom(element) && !IsEngineStruct(element) && depth >= MaxDepth)
                {
                    continue;
                }
                writer.WritePropertyName(field.Name);
                WriteValue(writer, fieldType, field.GetValue(value), depth);
            }
            writer.WriteEndObject();
        }

        private static void WriteValue(Utf8JsonWriter writer, Type type, object value, int depth)
        {
            if (typeof(Object).IsAssignableFrom(type))
            {
                writer.WriteStartObject();
                writer.WriteNumber("instanceID", 0);
                writer.WriteEndObject();
            }
            else if (type == typeof(string))
            {
                writer.WriteStringValue((string)value ?? string.Empty);
            }
            else if (type == typeof(bool))
            {
                writer.WriteBooleanValue((bool)value);
            }
            else if (type.IsEnum)
            {
                WriteNumber(writer, Convert.ChangeType(value, Enum.GetUnderlyingType(type), CultureInfo.InvariantCulture));
            }
            else if (type.IsPrimitive)
            {
                WriteNumber(writer, value);
            }
            else if (type.IsArray || IsList(type))
            {
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                writer.WriteStartArray();
                if (value != null)
                {
                    foreach (object item in (IList)value)
                    {
                        WriteValue(writer, element, item, depth);
                    }
                }
                writer.WriteEndArray();
            }
            else
            {
                WriteObject(writer, type, value ?? CreateInstance(type), depth + 1);
            }
        }

        private static void WriteNumber(Utf8JsonWriter writer, object value)
        {
            switch (value)
            {
                case float f:
                    WriteReal(writer, f, float.IsFinite(f) ? f.ToString("R", CultureInfo.InvariantCulture) : null);
                    break;
                case double d:
                    WriteReal(writer, d, double.IsFinite(d) ? d.ToString("R", CultureInfo.InvariantCulture) : null);
                    break;
                case char c:
                    writer.WriteNumberValue((int)c);
                    break;
                default:
                    writer.WriteRawValue(Convert.ToString(value, CultureInfo.InvariantCulture), true);
                    break;
            }
        }

        internal static string FormatReal(string text)
        {
            foreach (char c in text)
            {
                if (c == '.' || c == 'E' || c == 'e')
                {
                    return text;
                }
            }
            return text + ".0";
        }

        private static void WriteReal(Utf8JsonWriter writer, double value, string finite)
        {
            if (finite == null)
            {
                writer.WriteStringValue(double.IsNaN(value) ? "NaN" : value > 0 ? "Infinity" : "-Infinity");
            }
            else
            {
                writer.WriteRawValue(FormatReal(finite), true);
            }
        }

        private static void ReadObject(JsonElement json, Type type, object target, int depth)
        {
            var members = new Dictionary<string, JsonElement>();
            foreach (JsonProperty property in json.EnumerateObject())
            {
                members[property.Name] = property.Value;
            }
            foreach (FieldInfo field in FieldsOf(type))
            {
                if (!members.TryGetValue(field.Name, out JsonElement element) && !TryFormerName(field, members, out element))
                {
                    continue;
                }
                if (ReadValue(element, field.FieldType, field.GetValue(target), depth, out object value))
                {
                    field.SetValue(target, value);
                }
            }
            (target as ISerializationCallbackReceiver)?.OnAfterDeserialize();
        }

        private static bool TryFormerName(FieldInfo field, Dictionary<string, JsonElement> members, out JsonElement element)
        {
            foreach (FormerlySerializedAsAttribute former in field.GetCustomAttributes<FormerlySerializedAsAttribute>())
            {
                if (members.TryGetValue(former.oldName, out element))
                {
                    return true;
                }
            }
            element = default(JsonElement);
            return false;
        }

        private static bool ReadValue(JsonElement json, Type type, object existing, int depth, out object value)
        {
            value = null;
            if (typeof(Object).IsAssignableFrom(type))
            {
                // An asset reference, by the asset's path under Resources: the asset, else a blank placeholder of that name
                if (json.ValueKind != JsonValueKind.String || string.IsNullOrEmpty(json.GetString()))
                {
                    return false;
                }
                value = Resources.Load(json.GetString(), type);
                return value != null;
            }
            if (type == typeof(string))
            {
                if (json.ValueKind != JsonValueKind.String)
                {
                    return false;
                }
                value = json.GetString();
                return true;
            }
            if (type == typeof(bool))
            {
                if (json.ValueKind != JsonValueKind.True && json.ValueKind != JsonValueKind.False)
                {
                    return false;
                }
                value = json.GetBoolean();
                return true;
            }
            if (type.IsEnum)
            {
                if (!ReadNumber(json, Enum.GetUnderlyingType(type), out object raw))
                {
                    return false;
                }
                value = Enum.ToObject(type, raw);
                return true;
            }
            if (type.IsPrimitive)
            {
                return ReadNumber(json, type, out value);
            }
            if (type.IsArray || IsList(type))
            {
                if (json.ValueKind != JsonValueKind.Array)
                {
                    return false;
                }
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                var items = new List<object>();
                foreach (JsonElement item in json.EnumerateArray())
                {
                    if (!ReadValue(item, element, null, depth, out object itemValue))
                    {
                        itemValue = typeof(Object).IsAssignableFrom(element) ? null : element == typeof(string) ? string.Empty : IsCustom(element) || element.IsValueType ? CreateInstance(element) : null;
                    }
                    items.Add(itemValue);
                }
                IList collection = type.IsArray ? Array.CreateInstance(element, items.Count) : (IList)Activator.CreateInstance(type);
                for (int i = 0; i < items.Count; i++)
                {
                    if (type.IsArray)
                    {
                        collection[i] = items[i];
                    }
                    else
                    {
                        collection.Add(items[i]);
                    }
                }
                value = collection;
                return true;
            }
            if (json.ValueKind != JsonValueKind.Object || (depth >= MaxDepth && !IsEngineStruct(type)))
            {
                return false;
            }
            value = existing ?? CreateInstance(type);
            ReadObject(json, type, value, depth + 1);
            return true;
        }

        private static bool ReadNumber(JsonElement json, Type type, out object value)
        {
            value = null;
            double real;
            if (json.ValueKind == JsonValueKind.String)
            {
                if (!double.TryParse(json.GetString(), NumberStyles.Float, CultureInfo.InvariantCulture, out real))
                {
                    return false;
                }
            }
            else if (json.ValueKind == JsonValueKind.Number)
            {
                if (type == typeof(long) && json.TryGetInt64(out long l))
                {
                    value = l;
                    return true;
                }
                if (type == typeof(ulong) && json.TryGetUInt64(out ulong ul))
                {
                    value = ul;
                    return true;
                }
                real = json.GetDouble();
            }
            else
            {
                return false;
            }
            try
            {
                if (type == typeof(float))
                {
                    value = (float)real;
                }
                else if (type == typeof(double))
                {
                    value = real;
                }
                else if (type == typeof(char))
                {
                    value = (char)(ushort)real;
                }
                else
                {
                    value = Convert.ChangeType(Math.Truncate(real), type, CultureInfo.InvariantCulture);
                }
                return true;
            }
            catch (OverflowException)
            {
                return false;
            }
        }
    }
}
