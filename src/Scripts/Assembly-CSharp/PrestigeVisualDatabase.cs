/*
 * Picks prestige visual definitions from the ones that match the current region restriction. Init
 * filters the full definition list into a cached subset keyed to RestrictionsManager's
 * UseAlternatePrestigeAnimation flag. GetRandomDefinition and GetDefinition both call Init first,
 * so the cache follows the flag if it changes at runtime.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PrestigeVisualDatabase : SerializableDatabase<PrestigeVisualDefinition>
{
	public PrestigeVisualDatabase()
	{
	}

	public PrestigeVisualDefinition GetRandomDefinition()
	{
		this.Init();
		// Random.Range with int arguments excludes the upper bound, so every cached entry can be
		// picked. The cache must not be empty, because Range(0, 0) yields 0 and the indexing would
		// then throw.
		int index = UnityEngine.Random.Range(0, this.m_availablePrestigeDefinitions.Count);
		return this.m_availablePrestigeDefinitions[index];
	}

	public PrestigeVisualDefinition GetDefinition(PrestigeType type)
	{
		this.Init();
		foreach (PrestigeVisualDefinition prestigeVisualDefinition in this.m_availablePrestigeDefinitions)
		{
			if (prestigeVisualDefinition.PrestigeType == type)
			{
				return prestigeVisualDefinition;
			}
		}
		return null;
	}

	private void Init()
	{
		RestrictionsManager restrictionsManager = ManagerCollection.Get<RestrictionsManager>();
		bool useAlternatePrestigeAnimation = restrictionsManager.Restrictions.UseAlternatePrestigeAnimation;
		// A rebuild happens when the cache is empty or when the flag differs from the last one
		// used. If no definition matches, the cache stays empty and is rebuilt on every call.
		if (this.m_availablePrestigeDefinitions.Count == 0 || useAlternatePrestigeAnimation != this.m_restrictedRegion)
		{
			this.m_restrictedRegion = useAlternatePrestigeAnimation;
			this.m_availablePrestigeDefinitions.Clear();
			for (int i = 0; i < this.m_definitions.Count; i++)
			{
				// A definition is kept only when its restricted-region flag equals the current
				// setting, so the two sets never overlap.
				if (useAlternatePrestigeAnimation == this.m_definitions[i].AvailableInRestrictedRegions)
				{
					this.m_availablePrestigeDefinitions.Add(this.m_definitions[i]);
				}
			}
		}
	}

	public const string ResourcesDataFile = "Data/PrestigeVisualDatabase";

	[NonSerialized]
	private bool m_restrictedRegion;

	[NonSerialized]
	private List<PrestigeVisualDefinition> m_availablePrestigeDefinitions = new List<PrestigeVisualDefinition>();
}
