using System;
using System.Collections.Generic;
using UnityEngine;

namespace MelriLor.Core.Collections
{
    /// <summary>
    /// A Dictionary that the engine's serializer can store: its pairs are kept in two serialized lists,
    /// filled before writing and read back into the dictionary after reading.
    /// </summary>
    [Serializable]
    public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, ISerializationCallbackReceiver
    {
        [SerializeField]
        private List<TKey> m_keys = new List<TKey>();

        // Read directly by callers that go through the stored values (e.g. to hide every image of a set)
        [SerializeField]
        public List<TValue> m_values = new List<TValue>();

        public void OnBeforeSerialize()
        {
            m_keys.Clear();
            m_values.Clear();
            foreach (KeyValuePair<TKey, TValue> pair in this)
            {
                m_keys.Add(pair.Key);
                m_values.Add(pair.Value);
            }
        }

        public void OnAfterDeserialize()
        {
            Clear();
            if (m_keys == null || m_values == null)
            {
                return;
            }
            int count = Math.Min(m_keys.Count, m_values.Count);
            for (int i = 0; i < count; i++)
            {
                TKey key = m_keys[i];
                if (key != null)
                {
                    this[key] = m_values[i];
                }
            }
        }
    }
}
