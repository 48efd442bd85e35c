/*
 * Runs one raider through a raid as a state machine. A raiding party calls Update each frame;
 * Update first lines the state up with health and stun, then runs the handler for the current
 * state. Progress is m_roomIndex plus a 0..1 m_roomPosition: the raider walks the entry area at
 * index -1, then each unlocked floor in turn, and ends in ReachedEnd when the next floor is
 * locked. Attack slots and their positions come from the character manager, which is told whenever
 * a slot is left. OnStateChanged fires on each real transition and OnStateUpdated on per-frame
 * refreshes.
 */
using System;
using MelriLor.Core;
using UnityEngine;

public sealed class Raider : Character
{
	public enum State
	{
		None,
		WaitingForSpawn,
		EnteringEnvironment,
		MovingThroughRoom,
		Stunned,
		Attacking,
		SpecialAttack,
		KnockBack,
		WaitingForAttack,
		ChangingRoom,
		ReachedEnd,
		Victory,
		Dead
	}

	public int SlotIndex;

	/// <summary>
	/// Range band of the held slot, compared with the current attack range band before an attack is
	/// allowed.
	/// </summary>
	public Range SlotRangeBand;

	/// <summary>
	/// Seconds since the last attack began; an attack needs this to exceed
	/// DetermineAttackCooldownTime.
	/// </summary>
	private double m_cooldownTimeElapsed;

	private double m_maxTime;

	/// <summary>
	/// State restored when a stun or special attack ends.
	/// </summary>
	private State m_previousState;

	private State m_currentState;

	private int m_raidPartyIndex;

	private IRaidEnvironment m_environment;

	public Action OnSpawn;

	public Action OnStateChanged;

	public Action OnStateUpdated;

	private const float KNOCKBACK_SPEED = 1.2f;

	/// <summary>
	/// Clamped to 0..1; a raider killed before spawning also slides here while dead.
	/// </summary>
	private float m_knockbackTargetPosition;

	/// <summary>
	/// Seconds left in the knockback, also used as the SmoothDamp smoothing time, so the motion
	/// tightens as it runs out.
	/// </summary>
	private float m_knockbackMoveTime;

	/// <summary>
	/// SmoothDamp velocity shared by knockback and victory movement.
	/// </summary>
	private float m_currentKnockbackVelocity = 0f;

	/// <summary>
	/// Set when the active spell is cast and cleared by every state change, so it only starts a
	/// special attack if no transition happens first.
	/// </summary>
	private bool m_doSpecial;

	/// <summary>
	/// Raiders are enemies while the manager is in its own dungeon and player units otherwise.
	/// </summary>
	public override Teams Team => (!m_manager.InOwnDungeon) ? Teams.Player : Teams.Enemy;

	public State CurrentState => m_currentState;

	public IRaidEnvironment Environment => m_environment;

	public int RaidPartyIndex => m_raidPartyIndex;

	public bool HasReachedAttackSlot => m_currentState == State.Attacking;

	public bool HasStolenCurrency { get; set; }

	public Raider(CharacterManager manager, CharacterDefinition characterDefinition, int level, int raiderIndex, IRaidEnvironment environment)
		: base(manager, characterDefinition, level)
	{
		m_roomIndex = -1;
		m_raidPartyIndex = raiderIndex;
		m_environment = environment;
		m_environmentIndex = environment.Index;
		SlotIndex = -1;
		HasStolenCurrency = false;
		SetState(State.WaitingForSpawn);
	}

	public override bool IsAllowedToCastSpells()
	{
		return true;
	}

	public override bool ShouldAutoCastCastableSpells()
	{
		return Team == Teams.Player;
	}

	public override void OnSpellCast(ISpell spell)
	{
		if (spell == m_activeSpell)
		{
			m_doSpecial = true;
		}
	}

	public void JumpToBottom()
	{
		if (m_currentState != State.ReachedEnd && m_environment.FloorIsUnlocked(m_roomIndex + 1))
		{
			LeaveAttackSlot();
			// Example: in room 0 with floors 1 and 2 unlocked and floor 3 locked, the loop stops
			// at room 2 and the raider starts at its entrance.
			while (m_environment.FloorIsUnlocked(m_roomIndex + 1))
			{
				m_roomIndex++;
			}
			m_roomPosition = 0f;
			SetState(State.MovingThroughRoom);
		}
	}

	public void Update(double deltaTime)
	{
		m_cooldownTimeElapsed += deltaTime;
		bool isStunned = DetermineIfStunned();
		if (IsAlive())
		{
			// A raider that is alive but still in Dead has been restored; it resumes at the
			// entrance if it never reached a floor, otherwise it walks its current room.
			if (m_currentState == State.Dead)
			{
				if (m_roomIndex < 0)
				{
					SetState(State.EnteringEnvironment);
				}
				else
				{
					SetState(State.MovingThroughRoom);
				}
			}
			if (m_currentState != State.WaitingForSpawn)
			{
				m_activeSpell.OnTimer();
				m_passiveSpell.OnTimer();
			}
			if (isStunned)
			{
				// Requesting Stunned again while stunned changes nothing, so m_previousState keeps
				// the interrupted state.
				SetState(State.Stunned);
			}
		}
		else if (m_currentState != State.Dead)
		{
			// Dying before spawning sets a slide back to 0.2 of the room, which the Dead case
			// below keeps running.
			if (m_currentState == State.WaitingForSpawn)
			{
				DKCLog.Warning("Raider killed while waiting for spawn");
				KnockBackTo(0.2f);
			}
			// The slot is freed before Dead so the manager can give it to another raider.
			LeaveAttackSlot();
			SetState(State.Dead);
		}
		switch (m_currentState)
		{
		case State.EnteringEnvironment:
			ResetAttack();
			MoveForward(deltaTime);
			UpdateEnteringEnvironment();
			// Checked after the handler: if the handler changed state, the flag is already cleared
			// and no special attack starts.
			if (m_doSpecial)
			{
				SetState(State.SpecialAttack);
			}
			break;
		case State.MovingThroughRoom:
			ResetAttack();
			MoveForward(deltaTime);
			UpdateMovingThroughRoom();
			if (m_doSpecial)
			{
				SetState(State.SpecialAttack);
			}
			break;
		case State.Stunned:
			if (!isStunned)
			{
				// Resumes the interrupted state without running its handler this frame.
				SetState(m_previousState);
				break;
			}
			// Added on top of the increment at the start of Update, so cooldown time counts twice
			// while stunned.
			m_cooldownTimeElapsed += deltaTime;
			UpdateStunned();
			break;
		case State.Attacking:
			UpdateAttacking();
			break;
		case State.SpecialAttack:
			Refresh();
			break;
		case State.KnockBack:
			UpdateKnockBack(deltaTime);
			break;
		case State.ChangingRoom:
			UpdateChangingRoom();
			break;
		case State.Dead:
			// Dead raiders finish any slide; after it runs out they only refresh, because
			// UpdateKnockBack does not send a dead raider back to walking.
			UpdateKnockBack(deltaTime);
			break;
		case State.Victory:
			UpdateVictory(deltaTime);
			break;
		case State.ReachedEnd:
			break;
		}
	}

	public void Spawn()
	{
		m_roomIndex = -1;
		// MaxValue lets the first attack start as soon as the raider reaches its slot.
		m_cooldownTimeElapsed = double.MaxValue;
		if (IsAlive())
		{
			SetState(State.EnteringEnvironment);
			m_passiveSpell.EnterCooldown();
			m_activeSpell.EnterCooldown();
		}
		if (OnSpawn != null)
		{
			OnSpawn();
		}
	}

	public void OnSpecialAttackComplete()
	{
		// Ignored unless the special attack is still running, so a late callback cannot overwrite
		// another state.
		if (m_currentState == State.SpecialAttack)
		{
			SetState(m_previousState);
		}
	}

	public void Victory(float victoryPosition)
	{
		m_targetPosition = victoryPosition;
		SetState(State.Victory);
	}

	protected override void DealDamage()
	{
		Defender defenderInCurrentRoom = GetDefenderInCurrentRoom();
		if (defenderInCurrentRoom != null)
		{
			// Ranged attackers hit through a projectile, so the damage and spell triggers below
			// run only for melee hits.
			if (Definition.AttackRange >= Range.Ranged)
			{
				FireProjectile(defenderInCurrentRoom);
				return;
			}
			float baseDamage = GenerateRandomUnmodifiedAttackDamage();
			float modifiedDamage = ModifyAttackDamage(baseDamage);
			// Floored: 12.9 modified damage deals 12.
			int damage = Mathf.FloorToInt(modifiedDamage);
			DamageInfo info = new DamageInfo(damage, DamageType.Raider);
			bool killed = defenderInCurrentRoom.Damage(info);
			if (DealDamageTarget != null)
			{
				DealDamageTarget();
			}
			// The defender's spells react before the raider's OnAttack spells; kill-triggered
			// spells run last.
			defenderInCurrentRoom.ActiveSpell.WhenAttacked(this);
			defenderInCurrentRoom.PassiveSpell.WhenAttacked(this);
			m_activeSpell.OnAttack(defenderInCurrentRoom);
			m_passiveSpell.OnAttack(defenderInCurrentRoom);
			if (killed)
			{
				m_activeSpell.OnKilledEnemy();
				m_passiveSpell.OnKilledEnemy();
			}
		}
	}

	public override void Knockback(float pushInRoomUnits)
	{
		// Example: resistance 0.25 and a push of 0.4 give 0.75 × 0.4 = 0.3 units; resistance of 1
		// or more gives no push.
		float pushFactor = 1f - m_definition.PushbackResistancePercentage;
		float pushDistance = Mathf.Max(0f, pushFactor * pushInRoomUnits);
		KnockBackTo(m_roomPosition - pushDistance);
	}

	public void KnockBackTo(float roomPosition)
	{
		m_knockbackTargetPosition = Mathf.Clamp01(roomPosition);
		float distance = Mathf.Abs(m_roomPosition - roomPosition);
		// Example: from 0.6 to 0.2 is 0.4 units, taking 0.4 / 1.2 ≈ 0.33 seconds.
		m_knockbackMoveTime = distance / KNOCKBACK_SPEED;
		if (m_knockbackTargetPosition != m_roomPosition)
		{
			SetState(State.KnockBack);
		}
	}

	private void SetState(State state)
	{
		// Requesting the current state keeps m_previousState and the special flag and fires no
		// event.
		if (m_currentState != state)
		{
			m_previousState = m_currentState;
			m_currentState = state;
			m_doSpecial = false;
			if (OnStateChanged != null)
			{
				OnStateChanged();
			}
		}
	}

	private void Refresh()
	{
		if (OnStateUpdated != null)
		{
			OnStateUpdated();
		}
	}

	public bool HasAttackSlot()
	{
		return SlotIndex != -1;
	}

	public bool CanAttackFromCurrentSlot()
	{
		// True only with a slot whose band is no farther than the raider can currently reach.
		return SlotIndex != -1 && SlotRangeBand <= GetCurrentAttackRangeBand();
	}

	public void LeaveAttackSlot()
	{
		m_manager.VacateSlot(this);
		SlotIndex = -1;
		SlotRangeBand = m_definition.AttackRange;
	}

	private void EnterAttackSlot()
	{
		// The manager may have the raider give up its slot to advance; a new slot is then
		// requested at once.
		if (m_manager.ShouldRaiderMoveForward(this))
		{
			LeaveAttackSlot();
		}
		if (SlotIndex == -1)
		{
			m_manager.AssignAttackerToSlot(this);
		}
	}

	protected override void OnKilled()
	{
		base.OnKilled();
		LeaveAttackSlot();
		ManagerCollection.Get<MissionManager>().Tracker.OnRaidAttackerKilled(this);
	}

	private void MoveForward(double deltatime)
	{
		float speed = DetermineModifiedMovementSpeedInRoomUnits();
		// Negative speed is clamped, so modifiers can stop the raider but never move it backwards.
		m_roomPosition += Mathf.Max(0f, (float)((double)speed * deltatime));
	}

	private void UpdateEnteringEnvironment()
	{
		if (m_currentState == State.EnteringEnvironment)
		{
			m_targetPosition = 1f;
			if (m_roomPosition < 1f)
			{
				Refresh();
			}
			else
			{
				SetState(State.ChangingRoom);
			}
		}
	}

	private void UpdateMovingThroughRoom()
	{
		Defender defenderInCurrentRoom = GetDefenderInCurrentRoom();
		// A room with no defender, or a dead one, is walked through to its end.
		if (defenderInCurrentRoom == null || !defenderInCurrentRoom.IsAlive())
		{
			m_targetPosition = 1f;
			if (m_roomPosition < 1f)
			{
				Refresh();
			}
			else
			{
				SetState(State.ChangingRoom);
			}
			return;
		}
		// A slot must be held before its position is known; the raider walks until it gets there,
		// then attacks.
		EnterAttackSlot();
		float attackPosition = DetermineAttackPosition();
		m_targetPosition = attackPosition;
		if (m_roomPosition < attackPosition)
		{
			Refresh();
		}
		else
		{
			SetState(State.Attacking);
		}
	}

	private void UpdateStunned()
	{
		// Clearing the flag lets an interrupted attack start again after the stun.
		m_isAttacking = false;
		Refresh();
	}

	private void UpdateAttacking()
	{
		if (m_currentState != State.Attacking)
		{
			return;
		}
		Defender defenderInCurrentRoom = GetDefenderInCurrentRoom();
		if (defenderInCurrentRoom != null && defenderInCurrentRoom.IsAlive())
		{
			// m_isAttacking is set below when Attack is raised; while it is set, this handler does
			// nothing.
			if (m_isAttacking)
			{
				return;
			}
			EnterAttackSlot();
			float attackPosition = DetermineAttackPosition();
			m_targetPosition = attackPosition;
			if (m_roomPosition < attackPosition)
			{
				// If the raider is behind its slot, for example after a knockback, it walks up
				// again first.
				SetState(State.MovingThroughRoom);
				return;
			}
			m_roomPosition = attackPosition;
			Refresh();
			// Strict comparison: with a 1.5 s cooldown the attack fires on the first frame after
			// 1.5 s have passed.
			if (CanAttackFromCurrentSlot() && m_cooldownTimeElapsed > DetermineAttackCooldownTime())
			{
				m_cooldownTimeElapsed = 0.0;
				if (Attack != null)
				{
					m_isAttacking = true;
					Attack();
				}
			}
		}
		else
		{
			SetState(State.MovingThroughRoom);
		}
	}

	private void UpdateKnockBack(double deltatime)
	{
		m_knockbackMoveTime -= (float)deltatime;
		if (m_knockbackMoveTime > 0f)
		{
			float max = float.PositiveInfinity;
			m_roomPosition = Mathf.SmoothDamp(m_roomPosition, m_knockbackTargetPosition, ref m_currentKnockbackVelocity, m_knockbackMoveTime, max, (float)deltatime);
			DKCLog.Debug($"Knockback: {m_roomPosition}->{m_knockbackTargetPosition} over {KNOCKBACK_SPEED}s({m_knockbackMoveTime}s) at {m_currentKnockbackVelocity}");
		}
		else if (m_currentState != State.Dead)
		{
			m_roomPosition = m_knockbackTargetPosition;
			SetState(State.MovingThroughRoom);
			return;
		}
		Refresh();
	}

	private void UpdateVictory(double deltatime)
	{
		if (m_currentState == State.Victory)
		{
			float maxSpeed = 10f;
			if (m_roomPosition < m_targetPosition)
			{
				// Moves forward with a 1 second smoothing time, capped at 10 room units per
				// second.
				m_roomPosition = Mathf.SmoothDamp(m_roomPosition, m_targetPosition, ref m_currentKnockbackVelocity, 1f, maxSpeed, (float)deltatime);
				Refresh();
			}
		}
	}

	private void UpdateChangingRoom()
	{
		if (m_currentState != State.ChangingRoom)
		{
			return;
		}
		LeaveAttackSlot();
		if (!m_environment.FloorIsUnlocked(m_roomIndex + 1))
		{
			CompleteAttack();
			return;
		}
		// From the entry area this turns -1 into floor 0.
		m_roomIndex++;
		m_roomPosition = 0f;
		SetState(State.MovingThroughRoom);
	}

	private float DetermineAttackPosition()
	{
		return m_manager.DetermineAttackSlotPosition(this);
	}

	private Defender GetDefenderInCurrentRoom()
	{
		return ManagerCollection.Get<CharacterManager>().GetDefender(m_environment.Index, m_roomIndex);
	}

	private void CompleteAttack()
	{
		SetState(State.ReachedEnd);
	}

	public override string ToString()
	{
		return string.Format("Raider {0}", Definition.ID);
	}
}
