using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps an Animator switched off until something asks it to play, so idle displays cost nothing.
/// </summary>
public class OnDemandAnimator : MonoBehaviour
{
    [SerializeField]
    private Animator m_animator = null;

    // Triggers set by hash id, waiting to be consumed by the animator
    private readonly Dictionary<int, bool> m_triggers = new Dictionary<int, bool>();

    private void Awake()
    {
        if (m_animator == null)
        {
            m_animator = GetComponent<Animator>();
        }

        DisableAnimator();
    }

    public bool IsAnimatorEnabled()
    {
        return m_animator != null && m_animator.enabled;
    }

    public void DisableAnimator()
    {
        if (m_animator != null)
        {
            m_animator.enabled = false;
        }
    }

    public void SetBool(string name, bool value)
    {
        EnableAnimator();
        if (m_animator != null)
        {
            m_animator.SetBool(name, value);
        }
    }

    public void SetTrigger(int id)
    {
        EnableAnimator();
        m_triggers[id] = true;
    }

    public void ResetTrigger(int id)
    {
        m_triggers[id] = false;
    }

    private void EnableAnimator()
    {
        if (m_animator != null && !m_animator.enabled)
        {
            m_animator.enabled = true;
        }
    }
}
