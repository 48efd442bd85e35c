using System.Collections.Generic;

/// <summary>
/// The daily login calendars, by cycle type (the normal cycle, and special events), in order within each type.
/// </summary>
public class DailyLoginDatabase : SerializableDatabase<DailyLoginDefinition>
{
    public const string ResourcesDataFile = "Data/DailyLoginDatabase";

    private List<string> m_types;

    // The cycle types, in the order they first appear
    public List<string> Types
    {
        get
        {
            if (m_types == null)
            {
                m_types = new List<string>();
                for (int i = 0; i < m_definitions.Count; i++)
                {
                    if (!m_types.Contains(m_definitions[i].Type))
                    {
                        m_types.Add(m_definitions[i].Type);
                    }
                }
            }
            return m_types;
        }
    }

    public List<DailyLoginDefinition> GetDefinitionsOfType(string type)
    {
        return m_definitions.FindAll(d => d.Type == type);
    }
}
