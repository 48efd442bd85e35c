/*
 * Finds an in-app store definition by scanning the definitions in order for one whose identifier
 * and purchasing name both match.
 */
using System;
using UnityEngine;

public class IAPStoreDatabase : SerializableDatabase<IAPStoreDefinition>
{
	public const string ResourcesDataFile = "Data/IAPStoreDatabase";

	public IAPStoreDefinition GetDefinitionFromIdentifiers(string identifier, string purchasingName)
	{
		for(int id = 0; id < m_definitions.Count; ++id)
		{
			IAPStoreDefinition definition = m_definitions[id];
			// Equals is called on the arguments, so both must be non-null. The first match wins,
			// and null means no row matched.
			if(identifier.Equals(definition.Identifier) && purchasingName.Equals(definition.PurchasingName))
			{
				return definition;
			}
		}

		return null;
	}
}
