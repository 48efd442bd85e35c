using UnityEngine;

/// <summary>
/// The overlay above a trap in a raid (its charges bar), following the trap's room.
/// </summary>
public class TrapUI : MonoBehaviour
{
    public TrapHealthUI Health { get { return m_health; } }

    public RaidCharacter Target { get { return m_trap; } }

    private RaidCharacter m_trap;
    private TrapHealthUI m_health;
    private bool m_isInitialised = false;

    private IFloor m_currentFloor = null;

    public void Initialise(TrapHealthUI healthTemplate)
    {
        if (m_isInitialised) { return; }

        m_health = Instantiate(healthTemplate, transform);

        m_isInitialised = true;
    }

    /// <summary>
    /// Set UI to track the given trap's position.
    /// </summary>
    public void SetTarget(RaidCharacter trap)
    {
        m_trap = trap;
        m_currentFloor = null;

        if (m_health != null)
        {
            m_health.SetState(TrapHealthUI.State.Hidden);
        }
        TrackTarget();
    }

    public void TrackTarget()
    {
        if (m_trap == null) { return; }

        int floorIndex = m_trap.Character.RoomIndex;
        IFloor newFloor = EnvironmentManager.GetFloor(floorIndex);

        if (newFloor != m_currentFloor)
        {
            if (newFloor != null)
            {
                transform.SetParent(newFloor.RoomUIContainer);
            }
            m_currentFloor = newFloor;
        }

        transform.position = m_trap.transform.position;
    }
}
