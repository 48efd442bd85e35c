/*
 * Describes one bot opponent for PVP raids. It has a name key that is also its ID, a leaderboard
 * score and a list of defending characters, each given by an ID and a level.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class PVPRaidBotDefinition : DatabaseDefinition
{
	public PVPRaidBotDefinition()
	{
	}

	public override string ID
	{
		get
		{
			return this.m_botNameId;
		}
	}

	public string PlayerNameKey
	{
		get
		{
			return this.m_botNameId;
		}
	}

	public int LeaderboardRank
	{
		get
		{
			// Returns the serialized leaderboard score field unchanged.
			return this.m_leaderboardScore;
		}
	}

	public List<PVPRaidBotDefinition.BotCharacterDefinition> Defenders
	{
		get
		{
			return this.m_roomMonster;
		}
	}

	[SerializeField]
	private string m_botNameId;

	[SerializeField]
	private int m_leaderboardScore;

	[SerializeField]
	private List<PVPRaidBotDefinition.BotCharacterDefinition> m_roomMonster;

	/// <summary>
	/// The entries spell the serialized field names as strings. "m_roomMonster|/m_id" and
	/// "m_roomMonster|/m_level" name the m_id and m_level fields of the nested
	/// BotCharacterDefinition list entries, so renaming a field here also means changing its entry.
	/// </summary>
	public static string[] CSVMappings = new string[]
	{
		"m_botNameId",
		"m_leaderboardScore",
		"m_roomMonster|/m_id",
		"m_roomMonster|/m_level"
	};

	[Serializable]
	public class BotCharacterDefinition
	{
		public BotCharacterDefinition()
		{
		}

		public string ID
		{
			get
			{
				return this.m_id;
			}
		}

		public int Level
		{
			get
			{
				return this.m_level;
			}
		}

		[SerializeField]
		private string m_id;

		[SerializeField]
		private int m_level;
	}
}
