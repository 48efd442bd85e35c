/*
 * Is a spell caster that is not a character. It defaults to the Player team and level 1, has room
 * and environment indices of -1, maximum health 0, and deals a flat 1 damage. Every member is
 * virtual so subclasses can override these defaults.
 */
using System;
using Clicker.Core;
using UnityEngine;

public class NonCharacterCaster : ISpellCaster, ISpellLocation {
	public NonCharacterCaster() {
	}

	public virtual Teams Team {
		get {
			return Teams.Player;
		}
	}
	public virtual float RoomPosition {
		get {
			return 0.5f;
		}
	}
	public virtual int RoomIndex {
		get {
			return -1;
		}
	}
	public virtual int EnvironmentIndex {
		get {
			return -1;
		}
	}
	public virtual int Level {
		get {
			return 1;
		}
	}
	public virtual int MaxHealth {
		get {
			return 0;
		}
	}

	/// <summary>
	/// Subscribing throws NotSupportedException, while unsubscribing is a no-op.
	/// </summary>
	public event Action<DamageInfo> Hurt {
		add {
			throw new NotSupportedException();
		}
		remove {
		}
	}
	public virtual bool IsAllowedToCastSpells() {
		return true;
	}
	public virtual bool ShouldAutoCastCastableSpells() {
		return false;
	}
	public virtual bool IsAlive() {
		return true;
	}
	public virtual void OnSpellCast(ISpell spell) {
	}
	public virtual void OnSpellEffectApplied(OngoingEffect effect, ISpellTarget target) {
	}
	public virtual int GenerateRandomUnmodifiedAttackDamage() {
		// Random.Range with ints excludes its upper bound, so the +1 makes the maximum reachable.
		// With the defaults the roll is always 1.
		return UnityEngine.Random.Range(DetermineMinDamage(), DetermineMaxDamage() + 1);
	}
	public virtual float ModifyAttackDamage(float baseDamage) {
		return baseDamage;
	}
	public virtual int DetermineMinDamage() {
		return 1;
	}
	public virtual int DetermineMaxDamage() {
		return 1;
	}
}
