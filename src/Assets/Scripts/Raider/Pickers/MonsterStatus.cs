using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A monster's state at a glance: knocked out (with the time until it is back) or on duty in a room.
/// </summary>
public class MonsterStatus : MonoBehaviour
{
    [SerializeField]
    private GameObject m_knockedOutState = null;

    [SerializeField]
    private Text m_reviveTimeText = null;

    [SerializeField]
    private GameObject m_assignedState = null;

    public void SetDefender(Defender defender)
    {
        bool knockedOut = defender != null && !defender.IsAlive();
        bool assigned = defender != null && !knockedOut && defender.ShouldBeShownAsAssigned();

        if (m_knockedOutState != null)
        {
            m_knockedOutState.SetActive(knockedOut);
        }

        if (knockedOut && m_reviveTimeText != null)
        {
            m_reviveTimeText.text = TimeFormatter.TimeToString(defender.DetermineTimeToRevive());
        }

        if (m_assignedState != null)
        {
            m_assignedState.SetActive(assigned);
        }
    }
}
