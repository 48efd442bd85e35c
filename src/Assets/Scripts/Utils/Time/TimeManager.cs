using System;
using UnityEngine;

/// <summary>
///  Caches datetime.now for the current frame so we can avoid creating additional datetime objects per frame
/// </summary>
public class TimeManager : MonoBehaviour
{
    public DateTime UtcNow { get { return m_utcNow; } }
    public double UtcNowTimestamp { get { return m_utcNowTimestamp; } }

    private static TimeManager s_instance = null;
    public static TimeManager Instance
    {
        get
        {
            return s_instance;
        }
    }


    private DateTime m_utcNow;
    private double m_utcNowTimestamp;


    protected TimeManager()
    {
        // Registers the instance and fills the cache so reads work before the first Update.
        s_instance = this;
        CacheTime();
    }

    void Update()
    {
        CacheTime();
    }

    public void CacheTime()
    {
        m_utcNow = System.DateTime.UtcNow;
        // The timestamp comes from the same DateTime, so both cached values always agree.
        m_utcNowTimestamp = DKCTime.ToTimestamp(m_utcNow);
    }
}
