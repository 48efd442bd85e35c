using UnityEngine;

public class TrapLevelDatabase : SerializableDatabase<TrapLevelDefinition>
{
    public const string ResourcesDataFile = "Data/TrapLevelDatabase";

    /// <summary>
    /// initialize a new empty database.
    /// </summary>
    public TrapLevelDatabase() : base() { }
    
    /// <summary>
    /// Returns the definition whose Level equals level, or null if none does. It probes index level
    /// - 1 first; levels of 0 or below are clamped to index 0. Every probe parses an ID, so a
    /// non-numeric ID throws FormatException.
    /// </summary>
    public TrapLevelDefinition GetDataForLevel(int level)
    {
        int definitionIndex = Mathf.Max(0, level - 1);
        
        if (definitionIndex < m_definitions.Count)
        {
            //Check at index first for optimization, it matches most of the time
            TrapLevelDefinition trapDef = m_definitions[definitionIndex];

            if (trapDef.Level == level)
            {
                return trapDef;
            }
        }

        //Otherwise, we search for it, because they're not in order or skip over certain numbers
        for (int i = 0; i < m_definitions.Count; i++)
        {
            TrapLevelDefinition trapDef = m_definitions[i];
        
            if (trapDef.Level == level)
            {
                return m_definitions[i];
            }
        }

        //Can't find any that match
        return null;
    }
}
