using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace MelriLor.Core.Storage
{
    /// <summary>
    /// A stored dictionary of values under one key. Got live from KeyValueStorage.GrabDictionary: changes are
    /// saved with the storage (callers batch them between BulkClear/BulkSet and FinishBulk).
    /// </summary>
    public class DictionaryValue : Value, IEnumerable<KeyValuePair<string, Value>>
    {
        private readonly Dictionary<string, Value> m_values = new Dictionary<string, Value>();

        internal override bool IsContainer
        {
            get
            {
                return true;
            }
        }

        public int Count
        {
            get
            {
                return m_values.Count;
            }
        }

        public ICollection<string> Keys
        {
            get
            {
                return m_values.Keys;
            }
        }

        public ICollection<Value> Values
        {
            get
            {
                return m_values.Values;
            }
        }

        public Value this[string key]
        {
            get
            {
                return m_values[key];
            }
        }

        public void BulkSet(string key, Value value)
        {
            m_values[key] = value ?? Value.FromRaw(null);
            KeyValueStorage.MarkChanged();
        }

        public void BulkClear()
        {
            m_values.Clear();
            KeyValueStorage.MarkChanged();
        }

        /// <summary>Ends a batch of changes; they go out with the storage's next save.</summary>
        public void FinishBulk()
        {
            KeyValueStorage.MarkChanged();
        }

        public void Clear()
        {
            m_values.Clear();
            KeyValueStorage.MarkChanged();
        }

        /// <summary>The value under the key read as T, or the default when it is missing.</summary>
        public T Get<T>(string key)
        {
            return Get(key, default(T));
        }

        /// <summary>The value under the key read as T, or the default when it is missing; throws when it can't be read as T.</summary>
        public T Get<T>(string key, T defaultValue)
        {
            Value value;
            if (!m_values.TryGetValue(key, out value))
            {
                return defaultValue;
            }
            return value.ConvertTo<T>();
        }

        /// <summary>The value under the key read as T, or the default when it is missing or can't be read as T.</summary>
        public T SafeGet<T>(string key, T defaultValue)
        {
            Value value;
            T result;
            if (m_values.TryGetValue(key, out value) && value != null && value.TryConvert(out result))
            {
                return result;
            }
            return defaultValue;
        }

        public bool TryGetValue<T>(string key, out T value)
        {
            Value stored;
            if (m_values.TryGetValue(key, out stored) && stored != null && stored.TryConvert(out value))
            {
                return true;
            }
            value = default(T);
            return false;
        }

        public IEnumerator<KeyValuePair<string, Value>> GetEnumerator()
        {
            return m_values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public override string ToString()
        {
            var builder = new StringBuilder("{");
            foreach (KeyValuePair<string, Value> pair in m_values)
            {
                if (builder.Length > 1)
                {
                    builder.Append(", ");
                }
                builder.Append(pair.Key).Append(": ").Append(Describe(pair.Value));
            }
            return builder.Append('}').ToString();
        }

        private static string Describe(Value value)
        {
            return ReferenceEquals(value, null) ? string.Empty : value.ToString();
        }

        /// <summary>Sets an entry while the storage is being read or imported, without marking it changed.</summary>
        internal void Load(string key, Value value)
        {
            m_values[key] = value;
        }
    }
}
