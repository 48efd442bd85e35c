using System;
using UnityEngine;

public class ArtifactStoreDatabase : SerializableDatabase<ArtifactStoreDefinition>
{
    public const string ResourcesDataFile = "Data/ArtifactStoreDatabase";

    public ArtifactStoreDefinition GetDataForLevel(int level)
    {
        ArtifactStoreDefinition artifactStoreDefinition = null;
        int num = Mathf.Max(0, level - 1);
        if (num < this.m_definitions.Count)
        {
            ArtifactStoreDefinition artifactStoreDefinition2 = this.m_definitions[num];
            if (artifactStoreDefinition2.Value == level)
            {
                artifactStoreDefinition = artifactStoreDefinition2;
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
