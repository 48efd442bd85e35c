/*
 * Looks up the visual set for a rarity from a serialized dictionary. Any rarity without an entry
 * falls back to the Common entry.
 */
using System;
using MelriLor.Core.Collections;
using UnityEngine;

public class RarityVisualCollection : ScriptableObject
{
	public RarityVisualCollection()
	{
	}

	public RarityVisualDefinition GetVisualDefintionByRarity(Rarity rarity)
	{
		if (this.m_rarities.ContainsKey(rarity))
		{
			return this.m_rarities[rarity];
		}
		// The Common entry must be present, since it is the fallback for every missing rarity.
		return this.m_rarities[Rarity.Common];
	}

	[SerializeField]
	private RarityVisualCollection.RaritySpriteDictionary m_rarities;

	[Serializable]
	public class RaritySpriteDictionary : SerializableDictionary<Rarity, RarityVisualDefinition>
	{
		public RaritySpriteDictionary()
		{
		}
	}
}
