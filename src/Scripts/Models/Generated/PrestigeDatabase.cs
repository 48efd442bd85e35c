/*
 * Holds the prestige definition under a fixed resources path.
 */
using UnityEngine;

public class PrestigeDatabase : SerializableDatabase<PrestigeDataDefinition>
{
	public const string ResourcesDataFile = "Data/PrestigeDatabase";
}
