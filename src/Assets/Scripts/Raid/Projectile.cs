using System;
using UnityEngine;

/// <summary>
/// A shot fired by a ranged character at another: it winds up, flies across the room to its target, hits it
/// for the attacker's damage and dies away. Its visual (RaidProjectile) follows it and may hurry it along.
/// </summary>
public sealed class Projectile : ISpellTarget
{
    public enum State
    {
        Launch,
        InFlight,
        Impact,
        Death
    }

    // Room lengths per second
    private const float FLIGHT_SPEED = 2.0f;
    // Longest time spent in the states a visual would end, when there is no visual to end them
    private const float WIND_UP_SECONDS = 0.5f;
    private const float IMPACT_SECONDS = 0.25f;
    private const float DEATH_SECONDS = 0.5f;

    private static int s_nextProjectileIndex = 0;

    public Action OnStateChanged;
    public Action OnStateUpdated;

    private readonly Character m_attacker;
    private readonly Character m_target;
    private readonly int m_projectileIndex;
    private readonly int m_environmentIndex;
    private readonly int m_roomIndex;

    private State m_state = State.Launch;
    private float m_stateTime = 0.0f;
    private float m_roomPosition;
    private float m_size = 0.0f;
    private bool m_windUp = false;
    private bool m_destroyOnHit = false;
    private bool m_finished = false;

    public Projectile(Character attacker, Character target)
    {
        m_attacker = attacker;
        m_target = target;
        m_projectileIndex = s_nextProjectileIndex++;
        m_environmentIndex = attacker.EnvironmentIndex;
        m_roomIndex = attacker.RoomIndex;
        m_roomPosition = attacker.RoomPosition;
    }

    public Character Attacker { get { return m_attacker; } }
    public Character Target { get { return m_target; } }
    public int ProjectileIndex { get { return m_projectileIndex; } }
    public State CurrentState { get { return m_state; } }

    // Done with: the manager drops it
    public bool IsFinished { get { return m_finished; } }

    #region ISpellLocation

    public float RoomPosition { get { return m_roomPosition; } }
    public int RoomIndex { get { return m_roomIndex; } }
    public int EnvironmentIndex { get { return m_environmentIndex; } }

    public event Action<DamageInfo> Hurt
    {
        add
        {
        }
        remove
        {
        }
    }

    public bool IsAlive()
    {
        return !m_finished && m_state != State.Death;
    }

    #endregion

    #region Set up by the visual

    // The visual plays a wind up before the shot leaves
    public void SetWindUp(bool windUp)
    {
        m_windUp = windUp;
    }

    // The visual is gone on impact, so the impact need not wait for it
    public void SetDestroyOnHit(bool destroyOnHit)
    {
        m_destroyOnHit = destroyOnHit;
    }

    // Length of the shot in room units: it hits when its front reaches the target
    public void SetSize(float size)
    {
        m_size = Mathf.Max(0.0f, size);
    }

    public void SetRoomPosition(float roomPosition)
    {
        m_roomPosition = roomPosition;
    }

    #endregion

    // The visual is ready for the projectile to move on from the given state
    public void Continue(State state)
    {
        if (state != m_state)
        {
            return;
        }

        switch (state)
        {
            case State.Launch:
                if (!m_windUp)
                {
                    ChangeState(State.InFlight);
                }
                break;
            case State.Impact:
                ChangeState(State.Death);
                break;
            case State.Death:
                m_finished = true;
                break;
        }
    }

    // The visual's current animation has finished
    public void OnAnimationComplete()
    {
        switch (m_state)
        {
            case State.Launch:
                ChangeState(State.InFlight);
                break;
            case State.Impact:
                ChangeState(State.Death);
                break;
            case State.Death:
                m_finished = true;
                break;
        }
    }

    public void Update(double deltaTime)
    {
        if (m_finished)
        {
            return;
        }

        float dt = (float)deltaTime;
        m_stateTime += dt;

        switch (m_state)
        {
            case State.Launch:
                if (!m_windUp || m_stateTime >= WIND_UP_SECONDS)
                {
                    ChangeState(State.InFlight);
                }
                break;
            case State.InFlight:
                UpdateFlight(dt);
                break;
            case State.Impact:
                if (m_destroyOnHit || m_stateTime >= IMPACT_SECONDS)
                {
                    ChangeState(State.Death);
                }
                break;
            case State.Death:
                if (m_stateTime >= DEATH_SECONDS)
                {
                    m_finished = true;
                }
                break;
        }

        if (OnStateUpdated != null)
        {
            OnStateUpdated();
        }
    }

    private void UpdateFlight(float deltaTime)
    {
        if (m_target == null || !m_target.IsAlive())
        {
            // Nothing left to hit
            ChangeState(State.Death);
            return;
        }

        float targetPosition = m_target.RoomPosition;
        float distance = targetPosition - m_roomPosition;
        float direction = distance < 0.0f ? -1.0f : 1.0f;
        float step = FLIGHT_SPEED * deltaTime;
        float reach = m_size * 0.5f;

        if (Mathf.Abs(distance) <= step + reach)
        {
            m_roomPosition = targetPosition - direction * Mathf.Min(reach, Mathf.Abs(distance));
            Hit();
            ChangeState(State.Impact);
        }
        else
        {
            m_roomPosition += direction * step;
        }
    }

    private void Hit()
    {
        float damage = m_attacker.ModifyAttackDamage(m_attacker.GenerateRandomUnmodifiedAttackDamage());
        DamageType type = m_attacker is Raider ? DamageType.Raider : DamageType.None;
        bool killed = m_target.Damage(new DamageInfo(Mathf.FloorToInt(damage), type));

        m_target.ActiveSpell.WhenAttacked(m_attacker);
        m_target.PassiveSpell.WhenAttacked(m_attacker);
        m_attacker.ActiveSpell.OnAttack(m_target);
        m_attacker.PassiveSpell.OnAttack(m_target);
        if (killed)
        {
            m_attacker.ActiveSpell.OnKilledEnemy();
            m_attacker.PassiveSpell.OnKilledEnemy();
        }
    }

    private void ChangeState(State state)
    {
        if (m_state == state)
        {
            return;
        }

        m_state = state;
        m_stateTime = 0.0f;
        if (OnStateChanged != null)
        {
            OnStateChanged();
        }
    }

    #region ISpellTarget: nothing can hit a projectile

    public bool Damage(DamageInfo damageInfo)
    {
        return false;
    }

    public void Heal(DamageInfo healInfo)
    {
    }

    public void Knockback(float pushInRoomUnits)
    {
    }

    public bool AddOngoingEffect(OngoingEffect effect)
    {
        return false;
    }

    public bool HasOngoingEffect(ulong effectId)
    {
        return false;
    }

    public void ClearOngoingEffect(ulong effectId)
    {
    }

    public bool IsTargetable()
    {
        return false;
    }

    public void OnTap()
    {
    }

    #endregion
}
