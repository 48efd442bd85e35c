using MelriLor.Advertising;
using UnityEngine;

/// <summary>
/// Covers the screen while the offerwall gets ready: closes itself once the offerwall is available (after a short
/// minimum time) or after a timeout, and StorePopup then opens the offerwall.
/// </summary>
public class OfferwallLoadingPopup : Popup
{
    [SerializeField]
    private float m_minimumSeconds = 1f;

    [SerializeField]
    private float m_timeoutSeconds = 10f;

    private float m_elapsedSeconds = 0f;
    private bool m_isDone = false;

    private void Update()
    {
        if (m_isDone)
        {
            return;
        }

        m_elapsedSeconds += Time.unscaledDeltaTime;

        bool ready = Advertising.IsOfferwallAvailable() && m_elapsedSeconds >= m_minimumSeconds;
        if (ready || m_elapsedSeconds >= m_timeoutSeconds)
        {
            if (!ready)
            {
                DKCLog.Warning("OfferwallLoadingPopup: the offerwall did not get ready in {0}s", m_timeoutSeconds);
            }

            m_isDone = true;
            CloseNow();
        }
    }
}
