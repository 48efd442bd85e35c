/*
 * A serializable record for one subscription, keyed by its subscription ID. It names up to three
 * spell IDs and a daily chest ID, and all of them are read-only strings returned as stored.
 */
using System;
using UnityEngine;

[Serializable]
public class SubscriptionDefinition : DatabaseDefinition
{
    [SerializeField]
    private string m_subscriptionId;

    [SerializeField]
    private string m_spellId1;

    [SerializeField]
    private string m_spellId2;

    [SerializeField]
    private string m_spellId3;

    [SerializeField]
    private string m_dailyChestId;

    public override string ID
    {
        get { return m_subscriptionId; }
    }

    public string SpellId1
    {
        get { return m_spellId1; }
    }
    
    public string SpellId2
    {
        get { return m_spellId2; }
    }

    public string SpellId3
    {
        get { return m_spellId3; }
    }

    public string DailyChestId
    {
        get { return m_dailyChestId; }
    }

}
