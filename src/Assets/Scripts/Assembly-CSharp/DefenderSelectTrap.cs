using UnityEngine;

/// <summary>
/// A trap in the room's defender picker: its card and its "new" badge. Tapping it opens the trap's card.
/// </summary>
public class DefenderSelectTrap : MonoBehaviour
{
    [SerializeField]
    private TrapFrameDisplay m_frameDisplay = null;

    [SerializeField]
    private GameObject m_newBadge = null;

    private DefenderSelection m_selection = null;
    private Trap m_trap = null;

    public void Initialize(DefenderSelection selection, Trap trap)
    {
        m_selection = selection;
        m_trap = trap;

        if (m_trap == null)
        {
            return;
        }

        if (m_frameDisplay != null)
        {
            m_frameDisplay.SetTrap(m_trap, m_trap.Level, true);
        }

        if (m_newBadge != null)
        {
            m_newBadge.SetActive(m_trap.IsNew);
        }
    }

    //Called By Button
    public void OnClicked()
    {
        if (m_selection != null && m_trap != null)
        {
            m_selection.TrapClicked(m_trap);
        }
    }
}
