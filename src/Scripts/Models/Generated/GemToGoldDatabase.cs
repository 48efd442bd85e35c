using UnityEngine;

public class GemToGoldDatabase : SerializableDatabase<GemToGoldDefinition>
{
	public const string ResourcesDataFile = "Data/GemToGoldDatabase";
}
