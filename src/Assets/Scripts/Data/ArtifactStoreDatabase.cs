/*
 * Maps a relic value to its store entry.
 */
using System;
using UnityEngine;

public class ArtifactStoreDatabase : SerializableDatabase<ArtifactStoreDefinition>
{
    public const string ResourcesDataFile = "Data/ArtifactStoreDatabase";

    /// <summary>
    /// Tries the fast path first: level 3 checks index 2, and level 0 or below checks index 0. The
    /// entry is used only if its Value equals level. Otherwise a linear scan returns the first
    /// match, and null if there is none.
    /// </summary>
    public ArtifactStoreDefinition GetDataForLevel(int level)
    {
        ArtifactStoreDefinition artifactStoreDefinition = null;
        int index = Mathf.Max(0, level - 1);
        if (index < this.m_definitions.Count)
        {
            ArtifactStoreDefinition definitionAtIndex = this.m_definitions[index];
            if (definitionAtIndex.Value == level)
            {
                artifactStoreDefinition = definitionAtIndex;
            }
        }
        if (artifactStoreDefinition == null)
        {
            for (int i = 0; i < this.m_definitions.Count; i++)
            {
                if (this.m_definitions[i].Value == level)
                {
                    return this.m_definitions[i];
                }
            }
        }
        return artifactStoreDefinition;
    }
}
