using UnityEngine;

/// <summary>
/// Plays the animation states of a character's visual: idle, walk, attack, special, stun, death, victory.
/// Attacks, specials and triggers play once and return to the state looping before them; like the clips'
/// animation events, the hit frame sends "DealDamage" and the end of dying sends "Death" to this object.
/// </summary>
public class CharacterAnimator : MonoBehaviour
{
    private const string IDLE = "Idle";
    private const string WALK = "Walk";
    private const string ATTACK = "Attack";
    private const string SPECIAL = "SpecialAttack";
    private const string TRIGGER = "Trigger";
    private const string DEATH = "Death";
    private const string VICTORY = "Victory";
    private const string EXHAUST = "Exhaust";
    private const string STUNNED = "Stunned";

    [SerializeField]
    private Animator m_animator = null;

    // Length of the attack, special and trigger clips
    [SerializeField]
    private float m_oneShotSeconds = 0.5f;

    // Point of the attack and trigger clips where the hit lands
    [SerializeField]
    private float m_hitSeconds = 0.25f;

    [SerializeField]
    private float m_deathSeconds = 1.0f;

    private string m_currentState = IDLE;
    private string m_loopState = IDLE;
    private float m_stateTime = 0.0f;
    private bool m_isOneShot = false;
    private bool m_hitSent = false;
    private bool m_deathSent = false;
    private bool m_stunned = false;

    private void Awake()
    {
        if (m_animator == null)
        {
            m_animator = GetComponentInChildren<Animator>();
        }
    }

    public void Idle()
    {
        PlayLoop(IDLE);
    }

    public void Walk()
    {
        PlayLoop(WALK);
    }

    public void Victory()
    {
        PlayLoop(VICTORY);
    }

    public void Exhaust()
    {
        PlayLoop(EXHAUST);
    }

    public void Attack()
    {
        PlayOnce(ATTACK);
    }

    public void Special()
    {
        PlayOnce(SPECIAL);
    }

    public void Trigger()
    {
        PlayOnce(TRIGGER);
    }

    public void Death()
    {
        // Already dying (the end of dying is also announced as "Death")
        if (m_currentState == DEATH)
        {
            return;
        }
        m_deathSent = false;
        PlayOnce(DEATH);
    }

    public void Stun()
    {
        m_stunned = true;
        if (m_animator != null)
        {
            m_animator.SetBool(STUNNED, true);
        }
    }

    public void RestoreAfterStun()
    {
        m_stunned = false;
        if (m_animator != null)
        {
            m_animator.SetBool(STUNNED, false);
        }
    }

    public bool IsCurrentState(string stateName)
    {
        return m_currentState == stateName;
    }

    private void PlayLoop(string state)
    {
        m_loopState = state;
        Play(state, false);
    }

    private void PlayOnce(string state)
    {
        Play(state, true);
    }

    private void Play(string state, bool once)
    {
        m_currentState = state;
        m_isOneShot = once;
        m_stateTime = 0.0f;
        m_hitSent = false;

        if (m_animator != null)
        {
            m_animator.Play(state);
        }
    }

    private void Update()
    {
        // A stunned character's animation is frozen
        if (!m_isOneShot || m_stunned)
        {
            return;
        }

        m_stateTime += Time.deltaTime;

        if (m_currentState == DEATH)
        {
            if (!m_deathSent && m_stateTime >= m_deathSeconds)
            {
                m_deathSent = true;
                m_isOneShot = false;
                SendMessage("Death");
            }
            return;
        }

        if (!m_hitSent && m_stateTime >= m_hitSeconds && (m_currentState == ATTACK || m_currentState == TRIGGER))
        {
            m_hitSent = true;
            SendMessage("DealDamage");
        }

        if (m_stateTime >= m_oneShotSeconds && m_isOneShot)
        {
            Play(m_loopState, false);
        }
    }
}
