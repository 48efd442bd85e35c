/*
 * Is a fixed spell location on a room floor. It sits at mid-room position 0.5, never takes damage,
 * and always counts as alive.
 */
using System;
using Clicker.Core;

public class FloorSpellLocation : ISpellLocation {
	private int m_roomIndex;
	private int m_environmentIndex;

	public FloorSpellLocation(int roomIndex, int environmentIndex) {
		m_roomIndex = roomIndex;
		m_environmentIndex = environmentIndex;
	}

	public float RoomPosition {
		get {
			return 0.5f;
		}
	}
	public int RoomIndex {
		get {
			return m_roomIndex;
		}
	}
	public int EnvironmentIndex {
		get {
			return m_environmentIndex;
		}
	}
	public event Action<DamageInfo> Hurt {
		// Subscriptions are accepted and dropped, so handlers never fire.
		add {
		}
		remove {
		}
	}
	public bool IsAlive() {
		return true;
	}
}
