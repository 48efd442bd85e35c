using System;
using MelriLor.CloudSave;
using UnityEngine;

/// <summary>
/// What a saved profile comes to, shown to the player to choose between two copies: time played and currencies.
/// </summary>
[Serializable]
public class DKCCloudSaveIdentifier : CloudSaveIdentifier
{
    [SerializeField]
    private double m_totalSeconds;

    [SerializeField]
    private double m_currentPremiumCurrency;

    [SerializeField]
    private double m_currentSoftCurrency;

    public DKCCloudSaveIdentifier()
    {
    }

    public DKCCloudSaveIdentifier(double totalSeconds, double currentPremiumCurrency, double currentSoftCurrency)
    {
        m_totalSeconds = totalSeconds;
        m_currentPremiumCurrency = currentPremiumCurrency;
        m_currentSoftCurrency = currentSoftCurrency;
    }

    public double TotalSeconds
    {
        get { return m_totalSeconds; }
    }

    public double CurrentPremiumCurrency
    {
        get { return m_currentPremiumCurrency; }
    }

    public double CurrentSoftCurrency
    {
        get { return m_currentSoftCurrency; }
    }
}
