using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The timer above the dungeon counting down to the next audit. Tapping it brings the audit on now.
/// </summary>
public class RaidTimerButton : MonoBehaviour
{
    [SerializeField]
    private GameObject m_content = null;

    [SerializeField]
    private Text m_timerText = null;

    [SerializeField]
    private RectTransform m_hitArea = null;

    private AuditManager m_auditManager = null;
    private bool m_isInitialised = false;
    private int m_displayedSeconds = -1;

    public void Initialise()
    {
        m_auditManager = ManagerCollection.Get<AuditManager>();
        m_isInitialised = true;
        Refresh();
    }

    public void Shutdown()
    {
        m_isInitialised = false;
        m_auditManager = null;
    }

    private void Update()
    {
        if (m_isInitialised)
        {
            Refresh();
        }
    }

    private bool IsShown()
    {
        if (!m_isInitialised || m_auditManager == null || !EnvironmentManager.IsInOwnDungeon)
        {
            return false;
        }

        if (!ManagerCollection.Get<GameAreaManager>().GetArea(GameAreas.PvERaids).IsAvailable)
        {
            return false;
        }

        return m_auditManager.SecondsRemainingBeforeNextAudit >= 0.0 && !ManagerCollection.Get<RaidManager>().IsInRaid();
    }

    private void Refresh()
    {
        bool shown = IsShown();
        if (m_content != null && m_content.activeSelf != shown)
        {
            m_content.SetActive(shown);
        }

        if (!shown || m_timerText == null)
        {
            return;
        }

        int seconds = Mathf.CeilToInt((float)m_auditManager.SecondsRemainingBeforeNextAudit);
        if (seconds != m_displayedSeconds)
        {
            m_displayedSeconds = seconds;
            m_timerText.text = TimeFormatter.TimeToString(seconds);
        }
    }

    /// <summary>
    /// A tap on the dungeon: if it landed on the timer, starts the audit and takes the tap.
    /// </summary>
    public bool TryTappingRaidTimer(Vector3 tappedScreenPosition)
    {
        if (!IsShown() || !IsOnTimer(tappedScreenPosition))
        {
            return false;
        }

        m_auditManager.StartAudit();
        ManagerCollection.Get<SoundManager>().PlaySoundType(SFXAudioKey.UI_Button_Generic);
        return true;
    }

    private bool IsOnTimer(Vector3 screenPosition)
    {
        RectTransform area = m_hitArea != null ? m_hitArea : transform as RectTransform;
        if (area == null)
        {
            return false;
        }

        Rect rect = area.rect;
        Vector3 centre = area.position;
        float left = centre.x + rect.x;
        float bottom = centre.y + rect.y;
        return screenPosition.x >= left && screenPosition.x <= left + rect.width
            && screenPosition.y >= bottom && screenPosition.y <= bottom + rect.height;
    }
}
