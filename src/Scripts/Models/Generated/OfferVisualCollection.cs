/*
 * Holds offer visual definitions. It finds one by ID with a linear scan and orders them by ID
 * through the base database's sort override.
 */
using System;
using UnityEngine;

[CreateAssetMenu(fileName = "OfferVisualCollection", menuName = "DKC/Database/OfferVisualCollection")]
public class OfferVisualCollection : SerializableDatabase<OfferVisualDefinition>
{
	public const string ResourcesDataFile = "Data/OfferVisualCollection";

    private static bool MatchID(OfferVisualDefinition def, string id)
    {
        return def.ID == id;
    }

	/// <summary>
	/// Compares with ordinal string equality and returns the first match, or null when no
	/// definition has that ID.
	/// </summary>
	public OfferVisualDefinition FindVisualDefinition(string id)
    {
        for (int i = 0; i < m_definitions.Count; i++)
        {
			if (m_definitions[i].ID == id)
            {
				return m_definitions[i];
            }
        }

        return null;
    }

	protected override int SortBy(OfferVisualDefinition objectA, OfferVisualDefinition objectB)
	{
		return objectA.ID.CompareTo(objectB.ID);
	}
}
