using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A data asset holding a list of definitions, looked up by index or by ID.
/// </summary>
public abstract class Database<T> : ScriptableObject where T : DatabaseDefinition
{
    [SerializeField]
    protected List<T> m_definitions = new List<T>();

    public int Count
    {
        get
        {
            return m_definitions.Count;
        }
    }

    public T this[int index]
    {
        get
        {
            return m_definitions[index];
        }
    }

    public T GetDefinitionByStringId(string id, bool logIfMissing = true)
    {
        for (int i = 0; i < m_definitions.Count; i++)
        {
            T definition = m_definitions[i];
            if (definition != null && definition.ID == id)
            {
                return definition;
            }
        }

        if (logIfMissing && !string.IsNullOrEmpty(id))
        {
            Debug.LogError(GetType().Name + ": no definition with ID '" + id + "'");
        }
        return null;
    }
}
