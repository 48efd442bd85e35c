/*
 * Serialized unlock entry keyed by a spell card ID, holding a location unlock ID and two integer
 * weights, a plain one and a first-time one, all exposed read-only.
 */
using UnityEngine;

[System.Serializable]
public class SpellCardUnlockDefinition : DatabaseDefinition
{
	[SerializeField]
	private string m_spellCardId;

	[SerializeField]
	private string m_locationUnlock;

	[SerializeField]
	private int m_weight;

	[SerializeField]
	private int m_firstTimeWeight;

	public override string ID
	{
		get
		{
			return this.m_spellCardId;
		}
	}

	public string LocationUnlockID
	{
		get
		{
			return this.m_locationUnlock;
		}
	}

	public int Weight
	{
		get
		{
			return this.m_weight;
		}
	}

	public int FirstTimeWeight
	{
		get
		{
			return this.m_firstTimeWeight;
		}
	}
}
