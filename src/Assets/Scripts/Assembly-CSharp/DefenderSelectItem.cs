using UnityEngine;

/// <summary>
/// A monster in the room's defender picker: its card, whether it is knocked out or guarding a room, and its "new" badge.
/// Tapping it opens the monster's card.
/// </summary>
public class DefenderSelectItem : MonoBehaviour
{
    [SerializeField]
    private MonsterFrameDisplay m_frameDisplay = null;

    [SerializeField]
    private MonsterStatus m_status = null;

    [SerializeField]
    private GameObject m_newBadge = null;

    private DefenderSelection m_selection = null;
    private Defender m_defender = null;

    public void Initialize(DefenderSelection selection, Defender defender)
    {
        m_selection = selection;
        m_defender = defender;
        Populate();
    }

    public void Populate()
    {
        if (m_defender == null)
        {
            return;
        }

        if (m_frameDisplay != null)
        {
            m_frameDisplay.SetDefender(m_defender, m_defender.Level);
        }

        if (m_status != null)
        {
            m_status.SetDefender(m_defender);
        }

        if (m_newBadge != null)
        {
            m_newBadge.SetActive(m_defender.IsNew);
        }
    }

    //Called By Button
    public void OnClicked()
    {
        if (m_selection != null && m_defender != null)
        {
            m_selection.DefenderClicked(m_defender);
        }
    }
}
