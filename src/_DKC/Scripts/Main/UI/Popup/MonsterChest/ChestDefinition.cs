using System;
using UnityEngine;

/// <summary>
/// A chest: its look (type), how it is opened (mode), the reward it holds and what it costs to buy.
/// </summary>
[Serializable]
public class ChestDefinition : DatabaseDefinition
{
    [SerializeField]
    private string m_chestId;

    [SerializeField]
    private ChestType m_type;

    [SerializeField]
    private ChestMode m_chestMode;

    [SerializeField]
    private string m_rewardId;

    [SerializeField]
    private Currency m_purchaseCurrency = Currency.PremiumCurrency;

    [SerializeField]
    private double m_purchaseCost;

    public ChestDefinition()
    {
    }

    // A chest made in code around contents given directly (no reward)
    public ChestDefinition(string id, ChestType type, ChestMode mode)
    {
        m_chestId = id;
        m_type = type;
        m_chestMode = mode;
        m_rewardId = string.Empty;
    }

    public override string ID
    {
        get { return m_chestId; }
    }

    public ChestType Type
    {
        get { return m_type; }
    }

    public ChestMode ChestMode
    {
        get { return m_chestMode; }
    }

    public string RewardID
    {
        get { return m_rewardId; }
    }

    public Currency PurchaseCurrency
    {
        get { return m_purchaseCurrency; }
    }

    public double PurchaseCost
    {
        get { return m_purchaseCost; }
    }
}
