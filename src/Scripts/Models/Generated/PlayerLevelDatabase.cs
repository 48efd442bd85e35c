/*
 * Holds player level definitions under a fixed resources path.
 */
using UnityEngine;

public class PlayerLevelDatabase : SerializableDatabase<PlayerLevelDefinition>
{
	public const string ResourcesDataFile = "Data/PlayerLevelDatabase";
}
