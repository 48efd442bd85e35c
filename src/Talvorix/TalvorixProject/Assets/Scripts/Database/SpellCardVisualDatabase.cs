/*
 * Spell card visual definitions, with a search by ID.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "SpellCardVisualDatabase", menuName = "DKC/Database/SpellCardVisualDatabase")]
public class SpellCardVisualDatabase : SerializableDatabase<SpellCardVisualDefinition>
{
	public const string ResourcesDataFile = "Data/SpellCardVisualDatabase";

	private static bool MatchID(CharacterVisualDefinition def, string id)
	{
		return def.ID == id;
	}

	public SpellCardVisualDefinition FindVisualDefinition(string id)
	{
		// Linear scan using string equality. The first match wins, so a duplicate ID hides later
		// entries. The method returns null when nothing matches, though a null id does match an
		// entry whose ID is null.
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
