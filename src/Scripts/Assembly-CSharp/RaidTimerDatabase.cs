/*
 * Gives raid timer visuals per rarity by looking up the rarity's enum name as the string ID.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "RaidTimerDatabase", menuName = "DKC/Database/RaidTimerDatabase")]
public class RaidTimerDatabase : SerializableDatabase<RaidTimerDefinition>
{
	public RaidTimerDatabase()
	{
	}

	public RaidTimerDefinition GetDefinitionByRarity(Rarity rarity)
	{
		// This matches because RaidTimerDefinition.ID is also m_rarity.ToString().
		return base.GetDefinitionByStringId(rarity.ToString(), true);
	}

	public const string ResourcesDataFile = "Data/RaidTimerDatabase";
}
