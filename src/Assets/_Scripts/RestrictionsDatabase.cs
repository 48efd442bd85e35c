/*
 * Database of RestrictionsDefinition entries, loaded from the Resources path in ResourcesDataFile.
 */
using UnityEngine;

public class RestrictionsDatabase : SerializableDatabase<RestrictionsDefinition>
{    
    public const string ResourcesDataFile = "Data/RestrictionDatabase";
}
