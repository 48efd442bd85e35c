/*
 * Maps a mine type rarity to a multiplier. Its ID is the rarity converted to a string, and sorting
 * compares those strings, not the enum's numeric values.
 */
using System;
using UnityEngine;

[Serializable]
public class LocationRarityDefinition : DatabaseDefinition, IComparable<LocationRarityDefinition>
{
	public override string ID { get { return m_locationRarity.ToString(); } }

	public MineType Rarity { get { return m_locationRarity; } }

	public double Multiplier { get { return m_locationMultiplier; } }

	/// <summary>
	/// Uses culture-sensitive string order on the rarity text, so the result can differ from
	/// numeric enum order.
	/// </summary>
	public int CompareTo(LocationRarityDefinition other)
	{
		return ID.CompareTo(other.ID);
	}

	[SerializeField]
	private MineType m_locationRarity = default(MineType);
	[SerializeField]
	private double m_locationMultiplier = 0.0D;
}
