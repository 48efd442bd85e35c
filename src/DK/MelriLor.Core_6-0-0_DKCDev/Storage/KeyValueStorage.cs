using System;
using System.Collections.Generic;
using System.Text;
using MelriLor.Core.FileSystem;
using UnityEngine;

namespace MelriLor.Core.Storage
{
    /// <summary>
    /// The game's save store: typed values under string keys, kept in memory and saved as one document in
    /// PlayerPrefs. It is read on first use (and again when PlayerPrefs has been replaced underneath it), and
    /// changes are written on Flush, at the end of any frame that made some, on pause, on quit and on teardown.
    /// Contexts (PushContext/PopContext around a profile delegate) remember which keys each delegate wrote, so a
    /// later load can tell when some of them have gone missing.
    /// </summary>
    public class KeyValueStorage
    {
        private class Context
        {
            public string Name;
            public bool DataAccessed;
        }

        private const string k_playerPrefsKey = "MelriLor.KeyValueStorage";
        private const string k_corruptPlayerPrefsKey = "MelriLor.KeyValueStorage.corrupt";

        private static KeyValueStorage s_instance = null;

        private Dictionary<string, Value> m_values = new Dictionary<string, Value>();
        private Dictionary<string, HashSet<string>> m_contextKeys = new Dictionary<string, HashSet<string>>();
        private readonly Stack<Context> m_contexts = new Stack<Context>();
        private bool m_loaded = false;
        private bool m_dirty = false;
        private string m_savedText = null;
        private KeyValueStorageAutoSave m_autoSave = null;

        /// <summary>Raised after the store has been written out.</summary>
        public event Action Compacted;

        public static KeyValueStorage Instance
        {
            get
            {
                if (s_instance == null)
                {
                    s_instance = new KeyValueStorage();
                }
                return s_instance;
            }
        }

        #region Values

        /// <summary>The value stored under the key, or the default (not stored) when there is none.</summary>
        public static Value GetValue(string key, Value defaultValue)
        {
            Value value;
            return Instance.Read(key, out value) ? value : defaultValue;
        }

        public static void SetValue(string key, Value value)
        {
            Instance.Write(key, ReferenceEquals(value, null) ? Value.FromRaw(null) : value);
        }

        /// <summary>Reads the value under the key as T; false when it is missing or can't be read as T.</summary>
        public static bool TryGetValue<T>(string key, out T value)
        {
            Value stored;
            if (Instance.Read(key, out stored) && stored.TryConvert(out value))
            {
                return true;
            }
            value = default(T);
            return false;
        }

        /// <summary>
        /// Gets the stored value under the key as the given kind of Value. When there is none, gives false and,
        /// for a DictionaryValue or ListValue, an empty one that isn't stored (so loading code can read defaults).
        /// </summary>
        public static bool TryGetKeyValue<T>(string key, out T value) where T : Value
        {
            Value stored;
            if (Instance.Read(key, out stored))
            {
                value = stored as T;
                if (!ReferenceEquals(value, null))
                {
                    return true;
                }
            }
            value = CreateEmpty<T>();
            return false;
        }

        public static bool Contains(string key)
        {
            Value stored;
            return Instance.Read(key, out stored);
        }

        public static void Remove(string key)
        {
            Instance.RemoveKey(key);
        }

        /// <summary>The dictionary stored under the key, made and stored empty if there is none yet.</summary>
        public static DictionaryValue GrabDictionary(string key)
        {
            return Instance.Grab<DictionaryValue>(key);
        }

        /// <summary>The list stored under the key, made and stored empty if there is none yet.</summary>
        public static ListValue GrabList(string key)
        {
            return Instance.Grab<ListValue>(key);
        }

        /// <summary>Stores a new dictionary under the key holding the given entries.</summary>
        public static void SetDictionary<T>(string key, IDictionary<string, T> values)
        {
            var dictionary = new DictionaryValue();
            foreach (KeyValuePair<string, T> pair in values)
            {
                dictionary.Load(pair.Key, Value.From(pair.Value));
            }
            Instance.Write(key, dictionary);
        }

        /// <summary>Writes the store out now if it has changes.</summary>
        public static void Flush()
        {
            Instance.Save();
        }

        #endregion

        #region Contexts

        public static void PushContext(string context)
        {
            Instance.m_contexts.Push(new Context { Name = context });
        }

        public static void PopContext()
        {
            KeyValueStorage storage = Instance;
            if (storage.m_contexts.Count == 0)
            {
                DebugJournal.LogCustomException(CustomExceptionType.StorageContextMismatch, "PopContext called with no context pushed.");
                return;
            }
            storage.m_contexts.Pop();
        }

        /// <summary>Whether anything read in the current context found stored data.</summary>
        public static bool DataAccessedInContext()
        {
            KeyValueStorage storage = Instance;
            return storage.m_contexts.Count > 0 && storage.m_contexts.Peek().DataAccessed;
        }

        /// <summary>Keys once written in the current context that the store no longer holds.</summary>
        public static List<string> MissingKeysInContext()
        {
            KeyValueStorage storage = Instance;
            var missing = new List<string>();
            HashSet<string> keys;
            if (storage.m_contexts.Count == 0 || !storage.m_contextKeys.TryGetValue(storage.m_contexts.Peek().Name, out keys))
            {
                return missing;
            }
            storage.EnsureLoaded();
            foreach (string key in keys)
            {
                if (!storage.m_values.ContainsKey(key))
                {
                    missing.Add(key);
                }
            }
            return missing;
        }

        #endregion

        #region Export / Import

        /// <summary>The whole store (values and contexts) as bytes, in its saved form.</summary>
        public byte[] Export()
        {
            EnsureLoaded();
            return Encoding.UTF8.GetBytes(StorageDocument.Write(m_values, m_contextKeys));
        }

        /// <summary>Replaces the whole store with exported bytes and writes it out; throws (keeping the store) if they can't be read.</summary>
        public void Import(byte[] data)
        {
            Dictionary<string, Value> values;
            Dictionary<string, HashSet<string>> contextKeys;
            try
            {
                StorageDocument.Read(Encoding.UTF8.GetString(data), out values, out contextKeys);
            }
            catch (Exception ex) when (ex is FormatException || ex is ArgumentException)
            {
                DebugJournal.LogCustomException(CustomExceptionType.StorageImportFailed, ex.Message);
                throw;
            }
            m_values = values;
            m_contextKeys = contextKeys;
            m_loaded = true;
            m_dirty = true;
            Save();
        }

        public void ExportToFile(string path)
        {
            SafeFile.WriteAllBytes(path, Export());
        }

        #endregion

        #region Saving

        /// <summary>Notes that a stored value changed, to be written out at the end of the frame.</summary>
        internal static void MarkChanged()
        {
            KeyValueStorage storage = Instance;
            storage.m_dirty = true;
            storage.EnsureAutoSave();
        }

        /// <summary>Writes the store to PlayerPrefs if it has unsaved changes, then raises Compacted.</summary>
        internal void Save()
        {
            if (!m_loaded || !m_dirty)
            {
                return;
            }
            string text;
            try
            {
                text = StorageDocument.Write(m_values, m_contextKeys);
            }
            catch (Exception ex) when (ex is ArgumentException || ex is InvalidOperationException)
            {
                DebugJournal.LogCustomException(CustomExceptionType.StorageSaveFailed, ex.Message);
                return;
            }
            PlayerPrefs.SetString(k_playerPrefsKey, text);
            m_savedText = text;
            m_dirty = false;

            if (Compacted != null)
            {
                Compacted();
            }
        }

        private void EnsureAutoSave()
        {
            if (m_autoSave == null)
            {
                var go = new GameObject(typeof(KeyValueStorage).Name);
                UnityEngine.Object.DontDestroyOnLoad(go);
                m_autoSave = go.AddComponent<KeyValueStorageAutoSave>();
            }
        }

        #endregion

        #region Internals

        /// <summary>Reads the store from PlayerPrefs on first use, or when PlayerPrefs holds other text than last read or written.</summary>
        private void EnsureLoaded()
        {
            string text = PlayerPrefs.GetString(k_playerPrefsKey, string.Empty);
            if (m_loaded && (m_dirty || text == m_savedText))
            {
                return;
            }

            Dictionary<string, Value> values = new Dictionary<string, Value>();
            Dictionary<string, HashSet<string>> contextKeys = new Dictionary<string, HashSet<string>>();
            if (!string.IsNullOrEmpty(text))
            {
                try
                {
                    StorageDocument.Read(text, out values, out contextKeys);
                }
                catch (FormatException ex)
                {
                    // Keep the unreadable text aside rather than lose it when the store is next written.
                    PlayerPrefs.SetString(k_corruptPlayerPrefsKey, text);
                    DebugJournal.LogCustomException(CustomExceptionType.StorageLoadFailed, ex.Message);
                    values = new Dictionary<string, Value>();
                    contextKeys = new Dictionary<string, HashSet<string>>();
                }
            }
            m_values = values;
            m_contextKeys = contextKeys;
            m_savedText = text;
            m_loaded = true;
            m_dirty = false;
        }

        private bool Read(string key, out Value value)
        {
            EnsureLoaded();
            bool found = m_values.TryGetValue(key, out value);
            if (found && m_contexts.Count > 0)
            {
                m_contexts.Peek().DataAccessed = true;
            }
            return found;
        }

        private void Write(string key, Value value)
        {
            EnsureLoaded();
            m_values[key] = value;
            if (m_contexts.Count > 0)
            {
                string context = m_contexts.Peek().Name;
                HashSet<string> keys;
                if (!m_contextKeys.TryGetValue(context, out keys))
                {
                    keys = new HashSet<string>();
                    m_contextKeys[context] = keys;
                }
                keys.Add(key);
            }
            MarkChanged();
        }

        private T Grab<T>(string key) where T : Value
        {
            Value stored;
            if (Read(key, out stored) && stored is T existing)
            {
                Write(key, existing);
                return existing;
            }
            if (!ReferenceEquals(stored, null))
            {
                Log.Warning("KeyValueStorage: '{0}' held a {1}, replacing it with a {2}.", key, stored.GetType().Name, typeof(T).Name);
            }
            T created = CreateEmpty<T>();
            Write(key, created);
            return created;
        }

        private void RemoveKey(string key)
        {
            EnsureLoaded();
            bool changed = m_values.Remove(key);
            foreach (HashSet<string> keys in m_contextKeys.Values)
            {
                changed |= keys.Remove(key);
            }
            if (changed)
            {
                MarkChanged();
            }
        }

        private static T CreateEmpty<T>() where T : Value
        {
            if (typeof(T) == typeof(DictionaryValue))
            {
                return (T)(Value)new DictionaryValue();
            }
            if (typeof(T) == typeof(ListValue))
            {
                return (T)(Value)new ListValue();
            }
            return null;
        }

        #endregion
    }
}
