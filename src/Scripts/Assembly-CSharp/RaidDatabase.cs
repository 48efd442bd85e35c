/*
 * Finds raid definitions by environment and raid index. TransposeData must run first. It groups
 * the loaded definitions under each given location name that appears inside the raid ID, and keeps
 * a second grouping that holds only looping raids. FindRaidDefinition then takes a raid by its
 * position in that grouping. Past the end, it cycles through the looping raids, or through all
 * raids when the environment has no looping ones.
 */
using System;
using System.Collections.Generic;

public class RaidDatabase : SerializableDatabase<RaidDefinition>
{
	public RaidDatabase()
	{
	}

	public void TransposeData(List<string> locationNames)
	{
		// On null input this returns early and leaves any earlier groupings in place. Before the
		// first successful call, m_raidsByEnvironment is null, so FindRaidDefinition would throw.
		if (locationNames == null)
		{
			DKCLog.Error("Empty list given");
			return;
		}
		this.m_raidsByEnvironment = new Dictionary<string, List<RaidDefinition>>();
		this.m_loopingRaidsByEnvironment = new Dictionary<string, List<RaidDefinition>>();
		for (int i = 0; i < this.m_definitions.Count; i++)
		{
			if (this.m_definitions[i] != null)
			{
				for (int j = 0; j < locationNames.Count; j++)
				{
					// The match is a substring test, so one raid can fall under several locations
					// whose names it contains. Within each location, raids keep the order they
					// have in m_definitions, and raidIndex counts in that order.
					if (this.m_definitions[i].ID.Contains(locationNames[j]))
					{
						if (!this.m_raidsByEnvironment.ContainsKey(locationNames[j]))
						{
							this.m_raidsByEnvironment[locationNames[j]] = new List<RaidDefinition>();
						}
						this.m_raidsByEnvironment[locationNames[j]].Add(this.m_definitions[i]);
						if (this.m_definitions[i].IsLooping)
						{
							if (!this.m_loopingRaidsByEnvironment.ContainsKey(locationNames[j]))
							{
								this.m_loopingRaidsByEnvironment[locationNames[j]] = new List<RaidDefinition>();
							}
							this.m_loopingRaidsByEnvironment[locationNames[j]].Add(this.m_definitions[i]);
						}
					}
				}
			}
		}
	}

	public RaidDefinition FindRaidDefinition(string envId, int raidIndex)
	{
		RaidDefinition raidDefinition = null;
		// A raidIndex inside the list selects directly. For example, with 5 raids, index 3 is the
		// fourth raid.
		if (this.m_raidsByEnvironment.ContainsKey(envId) && raidIndex < this.m_raidsByEnvironment[envId].Count)
		{
			raidDefinition = this.m_raidsByEnvironment[envId][raidIndex];
		}
		else if (this.m_loopingRaidsByEnvironment != null && this.m_loopingRaidsByEnvironment.ContainsKey(envId) && this.m_loopingRaidsByEnvironment[envId].Count > 0)
		{
			// With 5 raids of which 2 loop, index 7 gives 7 % 2 = 1, which is the second looping
			// raid.
			int index2 = raidIndex % this.m_loopingRaidsByEnvironment[envId].Count;
			raidDefinition = this.m_loopingRaidsByEnvironment[envId][index2];
		}
		else if (this.m_raidsByEnvironment.ContainsKey(envId))
		{
			// This is reached only when the environment has raids but none loop. Lists are created
			// only when an item is added, so Count is at least 1 and the modulo is well defined.
			int index3 = raidIndex % this.m_raidsByEnvironment[envId].Count;
			raidDefinition = this.m_raidsByEnvironment[envId][index3];
		}
		// The result is still null only when the environment has no group at all.
		if (raidDefinition == null)
		{
			DKCLog.Error("No raids in environment {0}", new object[]
			{
				envId
			});
			return null;
		}
		return raidDefinition;
	}

	public const string ResourcesDataFile = "Data/RaidDatabase";

	[NonSerialized]
	private Dictionary<string, List<RaidDefinition>> m_raidsByEnvironment;

	[NonSerialized]
	private Dictionary<string, List<RaidDefinition>> m_loopingRaidsByEnvironment;
}
