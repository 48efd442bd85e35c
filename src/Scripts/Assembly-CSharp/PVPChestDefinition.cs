/*
 * Maps one leaderboard tier, stored as text, to the ID of the event chest awarded for it. The tier
 * string doubles as the database ID. LeaderboardTier parses it on every read.
 */
using System;
using UnityEngine;

[Serializable]
public class PVPChestDefinition : DatabaseDefinition
{
	public PVPChestDefinition()
	{
	}

	public override string ID
	{
		get
		{
			return this.m_leaderboard_tier;
		}
	}

	public int LeaderboardTier
	{
		get
		{
			// int.Parse throws a FormatException if the serialized tier is not a plain integer,
			// such as an empty string.
			return int.Parse(this.m_leaderboard_tier);
		}
	}

	public string EventChestID
	{
		get
		{
			return this.m_eventChest;
		}
	}

	[SerializeField]
	private string m_leaderboard_tier;

	[SerializeField]
	private string m_eventChest;
}
