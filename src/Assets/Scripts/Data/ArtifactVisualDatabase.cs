/*
 * Looks up artifact visuals by id.
 */
using UnityEngine;

public class ArtifactVisualDatabase : SerializableDatabase<ArtifactVisualDefinition>
{
    public const string ResourcesDataFile = "Data/ArtifactVisualDatabase";

    private static bool MatchID(ArtifactVisualDefinition def, string id)
    {
        return def.ID == id;
    }

    /// <summary>
    /// Linear scan returning the first definition whose ID equals id exactly, which is
    /// case-sensitive. Returns null when none match.
    /// </summary>
    public ArtifactVisualDefinition FindVisualDefinition(string id)
    {
        for (int i = 0; i < this.m_definitions.Count; i++)
        {
            if (this.m_definitions[i].ID == id)
            {
                return this.m_definitions[i];
            }
        }
        return null;
    }
}
