/*
 * Picks a weighted random collectable and looks up collectables by offer type. The three managers
 * are fetched from ManagerCollection on first use, cached in static fields, and fetched again only
 * while null.
 */
using System.Collections.Generic;
using UnityEngine;

public static class ICollectableUtils
{
    private static CharacterManager m_characterManager;
	private static TrapManager m_trapManager;
	private static SpellCardManager m_spellCardManager;

	private static TrapManager TrapManager
    {
        get 
        {
            if (m_trapManager == null)
            {
                m_trapManager = ManagerCollection.Get<TrapManager>();
            }
            return m_trapManager; 
        }
    }

    private static CharacterManager CharacterManager
    {
        get 
        {
            if (m_characterManager == null)
            {
                m_characterManager = ManagerCollection.Get<CharacterManager>();
            }
            return m_characterManager; 
        }
    }

	private static SpellCardManager SpellCardManager
    {
        get 
        {
            if (m_spellCardManager == null)
            {
                m_spellCardManager = ManagerCollection.Get<SpellCardManager>();
            }
            return m_spellCardManager; 
        }
    }

    /// <summary>
    /// Owned items weigh Weight and unowned ones FirstTimeWeight; e.g. weights 1 and 3 give a total
    /// of 4, so rand 0 picks the first and 1 to 3 the second. An empty list gives default, and a
    /// single item is returned without reading weights.
    /// </summary>
    public static T GetRandom<T>(List<T> items) where T : ICollectable
    {
        if (items.Count == 0)
        {
            return default(T);
        }
        if (items.Count == 1)
        {
            return items[0];
        }

        int totalWeight = 0;
        for (int i = 0; i < items.Count; ++i)
        {
            totalWeight += GetWeight(items[i]);
        }

        int weight = 0;
        // If every weight is 0, Random.Range(0, 0) returns 0, no item passes rand < weight, and
        // the assert is reached before default is returned.
        int rand = Random.Range(0, totalWeight);
        for (int i = 0, count = items.Count; i < count; ++i)
        {
            weight += GetWeight(items[i]);
            if (rand < weight)
            {
                return items[i];
            }
        }

        //infeasable
        Debug.Assert(false);
        return default(T);
    }

    private static int GetWeight<T>(T item) where T : ICollectable
    {
        int weight;
        if (item.IsOwned)
        {
            weight = item.Weight;
        }
        else
        {
            weight = item.FirstTimeWeight;
        }
        return weight;
    }

    public static ICollectable GetCollectable(this LimitedTimeOfferDefinition.LimitedTimeOfferType type, string id)
    {
        switch (type)
        {
            case LimitedTimeOfferDefinition.LimitedTimeOfferType.Monster:
                return CharacterManager.GetCollectableById(id);
            case LimitedTimeOfferDefinition.LimitedTimeOfferType.Trap:
                return TrapManager.GetCollectableById(id);
            case LimitedTimeOfferDefinition.LimitedTimeOfferType.SpellCard:
                return SpellCardManager.GetCollectableById(id);
        }
        // Any offer type other than the three listed returns null.
        return null;
    }
}
