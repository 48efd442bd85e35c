/*
 * Describes one spawnable present: its type, spawn weight, reward ID, IVI spell ID, slot and gem
 * cost. CSVMappings lists the fields in order, and presents sort by ID.
 */
using System;
using UnityEngine;

[Serializable]
public class PresentDefinition : DatabaseDefinition, IComparable<PresentDefinition>
{
	public static string[] CSVMappings = new string[]
	{
		"m_presentID",
		"m_presentType",
		"m_weight",
		"m_rewardID",
		"m_iviSpellID",
		"m_slot",
		"m_gemCost"
	};

	/// <summary>
	/// None is the zero value, so a present whose type field was never set reads as None.
	/// </summary>
	public enum Type
	{
		None,
		Basic,
		Ivi,
	}

	public override string ID { get { return m_presentID; } }

	public Type PresentType { get { return m_presentType; } }

	public float SpawnWeight { get { return m_weight; } }

	public string RewardID { get { return m_rewardID; } }

	public string IVISpellID { get { return m_iviSpellID; } }

	public int Slot { get { return m_slot; } }

	public int GemCost { get { return m_gemCost; } }

	/// <summary>
	/// Uses culture-sensitive string order; other must be non-null and this ID must be set.
	/// </summary>
	public int CompareTo(PresentDefinition other)
	{
		return ID.CompareTo(other.ID);
	}

	[SerializeField]
	private string m_presentID = null;
	[SerializeField]
	private Type m_presentType = default(Type);
	[SerializeField]
	private float m_weight = 0.0f;
	[SerializeField]
	private string m_rewardID = null;
	[SerializeField]
	private string m_iviSpellID = null;
	[SerializeField]
	private int m_slot = 0;
	[SerializeField]
	private int m_gemCost = 0;
}
