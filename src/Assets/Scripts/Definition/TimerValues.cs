/*
 * Tuning values for timers and costs, read-only once serialized. Integer minute fields are
 * converted to seconds in their getters by multiplying by 60. The per-second costs, the popup
 * count, the gem cost and the float free spin timer are returned as stored.
 */
using UnityEngine;

/// <summary>
/// Contains timer and cost tuning values
/// </summary>
public class TimerValues : DataValues
{
    /// <summary>
    /// Name of the serialized data's file in Resources. Load path begins at Assets/Resources/
    /// </summary>
    public const string ResourcesDataFile = "Data/TimerValuesDatabase";

    [SerializeField]
    private int m_firstTimeOfferTimeMinutes;
    
    [SerializeField]
    private int m_freeChestCooldownTimeMinutes;

    [SerializeField]
    private float m_reviveSkipCostPerSecond;

    [SerializeField]
    private int m_iviWheelActivatedTimeMinutes;

    [SerializeField]
    private float m_aiRaidSkipCostPerSecond;

    [SerializeField]
    private int m_pvpEnergyRefillMinutes;

    [SerializeField]
    private float m_trapRechargeCostPerSecond;

    /// <summary>
    /// A count per session, not a time.
    /// </summary>
    [SerializeField]
    private int m_offerPopupsPerSession;

    [SerializeField]
    private int m_iviWheelGemCost;
    [SerializeField]
    private float m_iviWheelFreeSpinTimerMins;

    /// <summary>
    /// Example: a stored 30 minutes returns 1800 seconds. FreeChestSeconds, IVIWheelSeconds and
    /// EnergyRefillSeconds convert the same way.
    /// </summary>
    public int FirstTimeOfferSeconds
    {
        get { return m_firstTimeOfferTimeMinutes * 60; }
    }

    public int FreeChestSeconds
    {
        get { return m_freeChestCooldownTimeMinutes * 60; }
    }

    public float ReviveSkipCostPerSecond
    {
        get { return m_reviveSkipCostPerSecond; }
    }

    public int IVIWheelSeconds
    {
        get { return m_iviWheelActivatedTimeMinutes * 60; }
    }

    public float AIRaidSkipCostPerSecond
    {
        get { return m_aiRaidSkipCostPerSecond; }
    }

    public int EnergyRefillSeconds
    {
        get { return m_pvpEnergyRefillMinutes * 60; }
    }
    
    public int OfferPopupsPerSession
    {
        get { return m_offerPopupsPerSession; }
    }

    public float TrapRechargeCostPerSecond
    {
        get { return m_trapRechargeCostPerSecond; }
    }

    public int IviWheelGemCost
    {
        get { return m_iviWheelGemCost; }
    }

    /// <summary>
    /// Returned in minutes, unlike the integer timers above, which are converted to seconds.
    /// </summary>
    public float IviWheelFreeSpinTimerMins
    {
        get { return m_iviWheelFreeSpinTimerMins; }
    }
}
