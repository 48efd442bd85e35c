/*
 * Describes one raid: its ID, the location it unlocks with, whether it loops, its chest loop IDs,
 * a start delay, and the raider characters with their level and per-character delay. RaidDatabase
 * groups raids by matching location names inside the ID and uses IsLooping to fill its looping
 * pool.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class RaidDefinition : DatabaseDefinition
{
	public RaidDefinition()
	{
	}

	public override string ID
	{
		get
		{
			return this.m_raidId;
		}
	}

	public string LocationId
	{
		get
		{
			return this.m_locationUnlock;
		}
	}

	public bool IsLooping
	{
		get
		{
			return this.m_looping;
		}
	}

	public float DelaySeconds
	{
		get
		{
			return this.m_raidDelayTimeSeconds;
		}
	}

	public List<string> ChestLoopIds
	{
		get
		{
			return this.m_chestLoop;
		}
	}

	public List<RaidDefinition.RaidCharacterDefinition> RaiderDefinitions
	{
		get
		{
			return this.m_raider;
		}
	}

	[SerializeField]
	private string m_raidId;

	[SerializeField]
	private string m_locationUnlock;

	[SerializeField]
	private bool m_looping;

	[SerializeField]
	private List<string> m_chestLoop;

	[SerializeField]
	private float m_raidDelayTimeSeconds;

	[SerializeField]
	private List<RaidDefinition.RaidCharacterDefinition> m_raider;

	/// <summary>
	/// The entries spell the serialized field names as strings. "m_chestLoop|" names a list of
	/// strings, and the "m_raider|/..." entries name the m_name, m_baseLevel and m_timeDelaySeconds
	/// fields of each RaidCharacterDefinition. Renaming a field means changing its entry here.
	/// </summary>
	public static string[] CSVMappings = new string[]
	{
		"m_raidId",
		"m_locationUnlock",
		"m_looping",
		"m_chestLoop|",
		"m_raidDelayTimeSeconds",
		"m_raider|/m_name",
		"m_raider|/m_baseLevel",
		"m_raider|/m_timeDelaySeconds"
	};

	[Serializable]
	public class RaidCharacterDefinition
	{
		public RaidCharacterDefinition()
		{
		}

		public string Id
		{
			get
			{
				return this.m_name;
			}
		}

		public int Level
		{
			get
			{
				return this.m_baseLevel;
			}
		}

		public float DelaySeconds
		{
			get
			{
				return this.m_timeDelaySeconds;
			}
		}

		[SerializeField]
		private string m_name;

		[SerializeField]
		private int m_baseLevel;

		[SerializeField]
		private float m_timeDelaySeconds;
	}
}
