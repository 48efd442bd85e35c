/*
 * Holds mission definitions under a fixed resources path.
 */
using UnityEngine;

public class MissionDatabase : SerializableDatabase<MissionDefinition>
{
	public const string ResourcesDataFile = "Data/MissionDatabase";
}
