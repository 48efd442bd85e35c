/*
 * Spell card level rows, with a lookup from a level number to its row.
 */
using UnityEngine;

public class SpellCardLevelDatabase : SerializableDatabase<SpellCardLevelDefinition>
{
	public const string ResourcesDataFile = "Data/SpellCardLevelDatabase";

	public SpellCardLevelDefinition GetDataForLevel(int level)
	{
		// Tries index level-1 first, which hits when rows run in order from level 1; for example,
		// level 3 checks index 2. Level 0 or below clamps to index 0. A miss falls back to a full
		// scan, and the method returns null if no row has that level.
		int index = Mathf.Max(0, level - 1);
		if (index < this.m_definitions.Count)
		{
			SpellCardLevelDefinition definition = this.m_definitions[index];
			if (definition.Level == level)
			{
				return definition;
			}
		}
		for (int i = 0; i < this.m_definitions.Count; i++)
		{
			SpellCardLevelDefinition definition = this.m_definitions[i];
			if (definition.Level == level)
			{
				return this.m_definitions[i];
			}
		}
		return null;
	}
}
