using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A portrait in the PvP raid's send queue (a monster or a spell card). Tapping it sends it into the raid once;
/// after a send the other portraits wait out a cooldown before they can be sent.
/// </summary>
public abstract class PVPClickablePortrait<T> : MonoBehaviour
{
    [SerializeField]
    protected Animator m_animator = null;

    [SerializeField]
    private Image m_cooldownFill = null;

    protected T m_character;
    protected bool m_triggered = false;
    protected float m_cooldownTotalSeconds = 0f;

    private float m_cooldownRemainingSeconds = 0f;

    public abstract ARaidingPickerSlot<T> SlotComponent { get; }

    public T Item
    {
        get { return m_character; }
    }

    public float SendCooldownRemainingSeconds
    {
        get { return m_cooldownRemainingSeconds; }
    }

    public bool HasBeenTriggered
    {
        get { return m_triggered; }
    }

    public abstract void SetItem(T item);

    //Called By Button
    public abstract void OnClicked();

    /// <summary>
    /// This portrait's monster or spell has been sent: it can't be sent again.
    /// </summary>
    public void OnTriggered()
    {
        m_triggered = true;
        m_cooldownRemainingSeconds = 0f;
        RefreshCooldown();
    }

    /// <summary>
    /// Something else was sent: wait out this portrait's cooldown before it can be sent.
    /// </summary>
    public void EnterCooldown()
    {
        if (m_triggered || m_character == null)
        {
            return;
        }
        m_cooldownRemainingSeconds = m_cooldownTotalSeconds;
        RefreshCooldown();
    }

    public void UpdateTimer(float deltaTime)
    {
        if (m_cooldownRemainingSeconds <= 0f)
        {
            return;
        }
        m_cooldownRemainingSeconds = Mathf.Max(0f, m_cooldownRemainingSeconds - deltaTime);
        RefreshCooldown();
    }

    private void RefreshCooldown()
    {
        if (m_cooldownFill != null)
        {
            m_cooldownFill.fillAmount = m_cooldownTotalSeconds > 0f ? m_cooldownRemainingSeconds / m_cooldownTotalSeconds : 0f;
        }

        if (m_animator != null && gameObject.activeInHierarchy)
        {
            bool ready = !m_triggered && m_character != null && m_cooldownRemainingSeconds <= 0f;
            m_animator.SetBool("CTA", ready);
        }
    }
}
