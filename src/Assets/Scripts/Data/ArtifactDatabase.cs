/*
 * Database asset of artifact definitions, plus a constant naming its data file path.
 */
using UnityEngine;

public class ArtifactDatabase : SerializableDatabase<ArtifactDefinition>
{
    public const string ResourcesDataFile = "Data/ArtifactDatabase";
}
