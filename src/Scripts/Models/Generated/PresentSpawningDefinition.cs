/*
 * Holds the timing settings for spawning basic and IVI presents: first-spawn and repeat-spawn time
 * ranges, lifetime ranges, a per-location maximum for basic presents and a post-watch spawn delay
 * for IVI presents. CSVMappings names the fourteen fields, and read-only properties expose each
 * one. The ID is a fixed string, so every row of this type shares it.
 */
using System;
using UnityEngine;

[Serializable]
public class PresentSpawningDefinition : DatabaseDefinition
{
	/// <summary>
	/// The seven basic entries come first, then the seven IVI entries, in the same order as the
	/// fields declared below.
	/// </summary>
	public static string[] CSVMappings = new string[]
	{
		"m_basicPresentFirstSpawnTimeMin",
		"m_basicPresentFirstSpawnTimeMax",
		"m_basicPresentSpawnTimeMin",
		"m_basicPresentSpawnTimeMax",
		"m_basicPresentLocationMaximum",
		"m_basicPresentLifetimeMin",
		"m_basicPresentLifetimeMax",

		"m_iviPresentFirstSpawnTimeMin",
		"m_iviPresentFirstSpawnTimeMax",
		"m_iviPresentSpawnTimeMin",
		"m_iviPresentSpawnTimeMax",
		"m_iviPresentLifetimeMin",
		"m_iviPresentLifetimeMax",
		"m_iviPresentPostWatchSpawnDelay"
	};

	/// <summary>
	/// A constant ID means lookups by ID cannot tell two rows apart; the database's properties only
	/// read the first row.
	/// </summary>
	public override string ID { get { return "PresentSpawningDefinition"; } }

	public float BasicPresentFirstSpawnTimeMin	{ get { return m_basicPresentFirstSpawnTimeMin; } }
	public float BasicPresentFirstSpawnTimeMax	{ get { return m_basicPresentFirstSpawnTimeMax; } }
	public float BasicPresentSpawnTimeMin		{ get { return m_basicPresentSpawnTimeMin; } }
	public float BasicPresentSpawnTimeMax		{ get { return m_basicPresentSpawnTimeMax; } }
	public float BasicPresentLocationMaximum	{ get { return m_basicPresentLocationMaximum; } }
	public float BasicPresentLifetimeMin		{ get { return m_basicPresentLifetimeMin; } }
	public float BasicPresentLifetimeMax		{ get { return m_basicPresentLifetimeMax; } }

	public float IviPresentFirstSpawnTimeMin	{ get { return m_iviPresentFirstSpawnTimeMin; } }
	public float IviPresentFirstSpawnTimeMax	{ get { return m_iviPresentFirstSpawnTimeMax; } }
	public float IviPresentSpawnTimeMin			{ get { return m_iviPresentSpawnTimeMin; } }
	public float IviPresentSpawnTimeMax			{ get { return m_iviPresentSpawnTimeMax; } }
	public float IviPresentLifetimeMin			{ get { return m_iviPresentLifetimeMin; } }
	public float IviPresentLifetimeMax			{ get { return m_iviPresentLifetimeMax; } }
	public float IviPresentPostWatchSpawnDelay	{ get { return m_iviPresentPostWatchSpawnDelay; } }

	/// <summary>
	/// Every value defaults to 0, and nothing here checks that each Min is at most its matching
	/// Max.
	/// </summary>
	[SerializeField]
	private float m_basicPresentFirstSpawnTimeMin = 0.0f;
	[SerializeField]
	private float m_basicPresentFirstSpawnTimeMax = 0.0f;
	[SerializeField]
	private float m_basicPresentSpawnTimeMin = 0.0f;
	[SerializeField]
	private float m_basicPresentSpawnTimeMax = 0.0f;
	[SerializeField]
	private float m_basicPresentLocationMaximum = 0.0f;
	[SerializeField]
	private float m_basicPresentLifetimeMin = 0.0f;
	[SerializeField]
	private float m_basicPresentLifetimeMax = 0.0f;

	[SerializeField]
	private float m_iviPresentFirstSpawnTimeMin = 0.0f;
	[SerializeField]
	private float m_iviPresentFirstSpawnTimeMax = 0.0f;
	[SerializeField]
	private float m_iviPresentSpawnTimeMin = 0.0f;
	[SerializeField]
	private float m_iviPresentSpawnTimeMax = 0.0f;
	[SerializeField]
	private float m_iviPresentLifetimeMin = 0.0f;
	[SerializeField]
	private float m_iviPresentLifetimeMax = 0.0f;
	[SerializeField]
	private float m_iviPresentPostWatchSpawnDelay = 0.0f;
}
