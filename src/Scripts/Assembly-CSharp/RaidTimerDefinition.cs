/*
 * Describes how a raid timer looks for one rarity: three colours, a linework colour and a crown
 * sprite. The ID is the rarity's enum name, which RaidTimerDatabase.GetDefinitionByRarity relies
 * on. Two rows with the same rarity would share an ID.
 */
using System;
using UnityEngine;

[Serializable]
public class RaidTimerDefinition : DatabaseDefinition
{
	public RaidTimerDefinition()
	{
	}

	public override string ID
	{
		get
		{
			return this.m_rarity.ToString();
		}
	}

	public Rarity Rarity
	{
		get
		{
			return this.m_rarity;
		}
	}

	public Color PrimaryColour
	{
		get
		{
			return this.m_primaryColour;
		}
	}

	public Color SecondaryColour
	{
		get
		{
			return this.m_secondaryColour;
		}
	}

	public Color TertiaryColour
	{
		get
		{
			return this.m_tertiaryColour;
		}
	}

	public Color Linework
	{
		get
		{
			return this.m_linework;
		}
	}

	public Sprite CrownSprite
	{
		get
		{
			return this.m_crownSprite;
		}
	}

	[SerializeField]
	private Rarity m_rarity;

	[SerializeField]
	private Color m_primaryColour;

	[SerializeField]
	private Color m_secondaryColour;

	[SerializeField]
	private Color m_tertiaryColour;

	[SerializeField]
	private Color m_linework;

	[SerializeField]
	private Sprite m_crownSprite;
}
