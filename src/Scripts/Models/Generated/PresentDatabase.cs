/*
 * Holds present definitions under a fixed resources path.
 */
using UnityEngine;

public class PresentDatabase : SerializableDatabase<PresentDefinition>
{
	public const string ResourcesDataFile = "Data/PresentDatabase";
}
