using MelriLor.Analytics;
using UnityEngine;

/// <summary>
/// Tracks the app's sessions: counts them and reports when a boot starts and how long it took to finish.
/// </summary>
public class SessionTracking
{
    private const string c_sessionCountKey = "SessionTracking.SessionCount";

    private int m_sessionNumber;
    private float m_bootStartTime;
    private bool m_isBooting;

    public void Boot()
    {
        m_sessionNumber = PlayerPrefs.GetInt(c_sessionCountKey, 0) + 1;
        PlayerPrefs.SetInt(c_sessionCountKey, m_sessionNumber);
        PlayerPrefs.Save();

        m_bootStartTime = Time.realtimeSinceStartup;
        m_isBooting = true;

        Analytics.Event("SessionStart").AddInt("SessionNumber", m_sessionNumber).Send();
    }

    public void BootFinished()
    {
        if (!m_isBooting)
        {
            return;
        }

        m_isBooting = false;
        Analytics.Event("BootFinished")
            .AddInt("SessionNumber", m_sessionNumber)
            .AddFloat("BootSeconds", Time.realtimeSinceStartup - m_bootStartTime)
            .Send();
    }
}
