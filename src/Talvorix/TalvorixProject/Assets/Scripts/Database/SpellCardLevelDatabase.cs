using UnityEngine;

public class SpellCardLevelDatabase : SerializableDatabase<SpellCardLevelDefinition>
{
	public const string ResourcesDataFile = "Data/SpellCardLevelDatabase";

	public SpellCardLevelDefinition GetDataForLevel(int level)
	{
		int num = Mathf.Max(0, level - 1);
		if (num < this.m_definitions.Count)
		{
			SpellCardLevelDefinition spellCardLevelDefinition = this.m_definitions[num];
			if (spellCardLevelDefinition.Level == level)
			{
				return spellCardLevelDefinition;
			}
		}
		for (int i = 0; i < this.m_definitions.Count; i++)
		{
			SpellCardLevelDefinition spellCardLevelDefinition2 = this.m_definitions[i];
			if (spellCardLevelDefinition2.Level == level)
			{
				return this.m_definitions[i];
			}
		}
		return null;
	}
}
