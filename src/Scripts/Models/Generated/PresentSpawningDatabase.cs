/*
 * Exposes spawn timing settings for basic and IVI presents by forwarding each property to the
 * first definition, so the database acts as one settings row. It needs at least one definition
 * before any property is read, and rows after the first are ignored by these properties.
 */
using UnityEngine;

public class PresentSpawningDatabase : SerializableDatabase<PresentSpawningDefinition>
{
	public const string ResourcesDataFile = "Data/PresentSpawningDatabase";

	//Basic Present Stuff
	public float BasicPresentFirstSpawnTimeMin	{ get { return m_definitions[0].BasicPresentFirstSpawnTimeMin; } }
	public float BasicPresentFirstSpawnTimeMax	{ get { return m_definitions[0].BasicPresentFirstSpawnTimeMax; } }
	public float BasicPresentSpawnTimeMin		{ get { return m_definitions[0].BasicPresentSpawnTimeMin; } }
	public float BasicPresentSpawnTimeMax		{ get { return m_definitions[0].BasicPresentSpawnTimeMax; } }
	/// <summary>
	/// The location maximum is a float and exists only for basic presents.
	/// </summary>
	public float BasicPresentLocationMaximum	{ get { return m_definitions[0].BasicPresentLocationMaximum; } }
	public float BasicPresentLifetimeMin		{ get { return m_definitions[0].BasicPresentLifetimeMin; } }
	public float BasicPresentLifetimeMax		{ get { return m_definitions[0].BasicPresentLifetimeMax; } }

	//IVI Stuff
	public float IviPresentFirstSpawnTimeMin	{ get { return m_definitions[0].IviPresentFirstSpawnTimeMin; } }
	public float IviPresentFirstSpawnTimeMax	{ get { return m_definitions[0].IviPresentFirstSpawnTimeMax; } }
	public float IviPresentSpawnTimeMin			{ get { return m_definitions[0].IviPresentSpawnTimeMin; } }
	public float IviPresentSpawnTimeMax			{ get { return m_definitions[0].IviPresentSpawnTimeMax; } }
	public float IviPresentLifetimeMin			{ get { return m_definitions[0].IviPresentLifetimeMin; } }
	public float IviPresentLifetimeMax			{ get { return m_definitions[0].IviPresentLifetimeMax; } }
	/// <summary>
	/// The post-watch spawn delay exists only for IVI presents.
	/// </summary>
	public float IviPresentPostWatchSpawnDelay	{ get { return m_definitions[0].IviPresentPostWatchSpawnDelay; } }
}
