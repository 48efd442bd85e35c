using UnityEngine;

/// <summary>
/// defines trap visuals.
/// </summary>
[CreateAssetMenu(fileName = "TrapVisualDatabase", menuName = "DKC/Database/TrapVisualDatabase")]
public class TrapVisualDatabase : SerializableDatabase<TrapVisualDefinition>
{
    /// <summary>
    /// initialize a new empty database.
    /// </summary>
    public TrapVisualDatabase() : base() { }

    /// <summary>
    /// Resources.Load path of the serialied data file
    /// </summary>
    public const string ResourcesDataFile = "Data/TrapVisualDatabase";

    private static bool MatchID(CharacterVisualDefinition def, string id)
    {
        return def.ID == id;
    }

    /// <summary>
    /// Linear search by exact, case-sensitive ID. It returns the first match, so a duplicate ID
    /// shadows any later entry. Returns null when the ID is absent.
    /// </summary>
    public TrapVisualDefinition FindVisualDefinition(string id)
    {
        for (int i = 0; i < m_definitions.Count; i++)
        {
            if ( m_definitions[i].ID == id)
            {
                return m_definitions[i];
            }
        }

        return null;
    }
}
