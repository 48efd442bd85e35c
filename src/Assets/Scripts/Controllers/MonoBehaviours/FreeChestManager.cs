using MelriLor.Core.Storage;
using UnityEngine;

/// <summary>
/// The free chest, restocked every few hours counted from the player's first session.
/// </summary>
public class FreeChestManager : MonoBehaviour, IProfileDelegate
{
    private const string START_KEY = "FreeChestCycleStart";

    [SerializeField]
    private double m_restockSeconds = 4 * 60 * 60;

    private double m_cycleStartTimestamp = -1.0;

    public string Id
    {
        get { return GetType().Name; }
    }

    // Seconds until the free chest next restocks
    public double SecondsRemaining
    {
        get
        {
            if (m_cycleStartTimestamp < 0.0 || m_restockSeconds <= 0.0)
            {
                return 0.0;
            }
            double elapsed = System.Math.Max(0.0, DKCTime.UtcNowTimestamp - m_cycleStartTimestamp);
            return m_restockSeconds - elapsed % m_restockSeconds;
        }
    }

    public void SaveProfile()
    {
        KeyValueStorage.SetValue(START_KEY, m_cycleStartTimestamp);
    }

    public void LoadProfile()
    {
        m_cycleStartTimestamp = (double)KeyValueStorage.GetValue(START_KEY, -1.0);
    }

    public void PostLoadProfile()
    {
        if (m_cycleStartTimestamp < 0.0)
        {
            m_cycleStartTimestamp = DKCTime.UtcNowTimestamp;
            SingletonInstance<Profile>.Instance.QueueSave(this);
        }
    }
}
