using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace MelriLor.Core.Storage
{
    /// <summary>
    /// A stored list of values under one key. Got live from KeyValueStorage.GrabList: changes are saved with
    /// the storage (callers batch them between BulkClear/BulkAdd and FinishBulk).
    /// </summary>
    public class ListValue : Value, IEnumerable<Value>
    {
        private readonly List<Value> m_values = new List<Value>();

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

        public Value this[int index]
        {
            get
            {
                return m_values[index];
            }
        }

        public void Add(Value value)
        {
            m_values.Add(value ?? Value.FromRaw(null));
            KeyValueStorage.MarkChanged();
        }

        public void BulkAdd(Value value)
        {
            Add(value);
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

        public IEnumerator<Value> GetEnumerator()
        {
            return m_values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public override string ToString()
        {
            var builder = new StringBuilder("[");
            for (int i = 0; i < m_values.Count; i++)
            {
                if (i > 0)
                {
                    builder.Append(", ");
                }
                builder.Append(m_values[i].ToString());
            }
            return builder.Append(']').ToString();
        }

        /// <summary>Adds an entry while the storage is being read or imported, without marking it changed.</summary>
        internal void Load(Value value)
        {
            m_values.Add(value);
        }
    }
}
