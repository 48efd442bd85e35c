using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A trap's charges bar during a raid, with the recharge cooldown once it runs out.
/// </summary>
public class TrapHealthUI : MonoBehaviour
{
    public enum State
    {
        Hidden,
        Disabled,
        Normal
    }

    [SerializeField]
    private Image m_chargesFill;
    [SerializeField]
    private Image m_rechargeFill;

    private State m_state = State.Hidden;

    public State CurrentState { get { return m_state; } }

    public void SetState(State state)
    {
        m_state = state;
        gameObject.SetActive(state != State.Hidden);
        m_rechargeFill.gameObject.SetActive(state == State.Disabled);
    }

    public void SetCharges(int charges, int maxCharges)
    {
        m_chargesFill.fillAmount = maxCharges > 0 ? (float)charges / maxCharges : 0f;
    }

    public void SetRechargeCooldown(float amount)
    {
        m_rechargeFill.fillAmount = amount;
    }
}
