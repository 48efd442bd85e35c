/// <summary>
/// The characters' visuals (CharacterVisualDefinition), by character ID.
/// </summary>
public class CharacterVisualDatabase : SerializableDatabase<CharacterVisualDefinition>
{
    public const string ResourcesDataFile = "Data/CharacterVisualDatabase";

    public CharacterVisualDefinition FindVisualDefinition(string id)
    {
        for (int i = 0; i < m_definitions.Count; i++)
        {
            if (m_definitions[i].ID == id)
            {
                return m_definitions[i];
            }
        }
        return null;
    }
}
