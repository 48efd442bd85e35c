/*
 * Holds location rarity definitions under a fixed resources path.
 */
using UnityEngine;

public class LocationRarityDatabase : SerializableDatabase<LocationRarityDefinition>
{
	public const string ResourcesDataFile = "Data/LocationRarityDatabase";
}
