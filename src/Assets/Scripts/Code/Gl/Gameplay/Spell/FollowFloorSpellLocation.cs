/*
 * Is a floor location that tracks another location's room and environment while keeping a fixed
 * mid-room position of 0.5.
 */
using Clicker.Core;
using System;

public class FollowFloorSpellLocation : ISpellLocation {
	private ISpellLocation m_followTarget;

	public FollowFloorSpellLocation(ISpellLocation followTarget) {
		m_followTarget = followTarget;
	}

	public float RoomPosition {
		get {
			return 0.5f;
		}
	}
	public int RoomIndex {
		get {
			// The index is read from the target on each access, so it follows the target as it
			// moves.
			return m_followTarget.RoomIndex;
		}
	}
	public int EnvironmentIndex {
		get {
			return m_followTarget.EnvironmentIndex;
		}
	}
	public ISpellLocation FollowTarget {
		get {
			return m_followTarget;
		}
	}
	public event Action<DamageInfo> Hurt {
		add {
		}
		remove {
		}
	}
	public bool IsAlive() {
		// The location is alive only while the followed target is alive.
		return m_followTarget.IsAlive();
	}
}
