using UnityEngine;

/// <summary>
/// One tracked funnel (the steps a player goes through: booting, an offer, a video...) and the last step it reached.
/// </summary>
public class FunnelData
{
    public enum FunnelType
    {
        Boot,
        IVI,
        Monetization,
        FirstTimeOffer,
        LTEAcquire,
        LTEFOMO,
        MonthlyCard,
        Subscription,
        AutoTap
    }

    private const string c_stepKey = "Funnel.Step.";

    private readonly FunnelType m_type;
    private int m_lastStep;

    public FunnelData(FunnelType type)
    {
        m_type = type;
        m_lastStep = PlayerPrefs.GetInt(c_stepKey + type, 0);
    }

    public FunnelType Type
    {
        get { return m_type; }
    }

    public int LastStep
    {
        get { return m_lastStep; }
    }

    /// <summary>Records the step reached (a negative step: the one after the last) and returns it.</summary>
    public int ReachStep(int step)
    {
        m_lastStep = step < 0 ? m_lastStep + 1 : step;
        PlayerPrefs.SetInt(c_stepKey + m_type, m_lastStep);
        return m_lastStep;
    }
}
