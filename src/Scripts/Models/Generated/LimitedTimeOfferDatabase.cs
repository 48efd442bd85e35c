/*
 * Collects limited-time offer definitions and lets code append one definition or another
 * database's whole list. Two resource paths name the event and non-event offer data.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "LimitedTimeOfferDatabase", menuName = "DKC/Database/LimitedTimeOfferDatabase")]
public class LimitedTimeOfferDatabase : SerializableDatabase<LimitedTimeOfferDefinition>
{
	public const string ResourcesDataFileForEvents = "Data/LimitedTimeOfferDatabase";
	public const string ResourcesDataFileForNonEvents = "Data/LimitedTimeNonEventOfferDatabase";

	public void AddDefinition(LimitedTimeOfferDefinition def)
	{
		m_definitions.Add(def);
	}

	public void AddAllDefinitions(LimitedTimeOfferDatabase database)
	{
		// Appends the other database's definition objects themselves, with no duplicate check, so
		// both databases then hold the same instances.
		m_definitions.AddRange(database.m_definitions);
	}
}
