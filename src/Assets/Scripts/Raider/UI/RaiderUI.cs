/*
 * Keeps a raider's UI over its raider, moving it under the current floor's room UI container when
 * the raider changes floor. Initialise must run before SetTarget, since that creates the health
 * bar SetTarget resets.
 */
using UnityEngine;
using UnityEngine.UI;

public class RaiderUI : MonoBehaviour
{
    public RaiderHealthUI Health   { get { return m_health; } }

    public RaidCharacter Target { get { return m_raider; } }

    private RaidCharacter m_raider;
    private RaiderHealthUI m_health;
    private bool m_isInitialised = false;

    private IFloor m_currentFloor = null;

    public void Initialise(RaiderHealthUI healthTemplate)
    {
        // Later calls are ignored, so only one health bar is created.
        if (m_isInitialised) { return; }

        m_health = Instantiate(healthTemplate, transform);

        m_isInitialised = true;
    }

    /// <summary>
    /// Set UI to track the given raider's position & status.
    /// </summary>
    public void SetTarget(RaidCharacter raider)
    {
        m_raider = raider;
        // Clearing the floor forces TrackTarget to reparent for the new raider.
        m_currentFloor = null;

        ResetElements();
        TrackTarget();
    }

    private void ResetElements()
    {
        m_health.Reset();
    }

    public void TrackTarget()
    {
        if (m_raider == null) { return; }

        int floorIndex = m_raider.Character.RoomIndex;
        IFloor newFloor = EnvironmentManager.GetFloor(floorIndex);

        if (newFloor != m_currentFloor)
        {
            // When no floor is found the parent is kept, but the null is recorded so a later floor
            // triggers a reparent.
            if (newFloor != null)
            {
                transform.SetParent(newFloor.RoomUIContainer);
            }
            m_currentFloor = newFloor;
        }

        transform.position = m_raider.transform.position;
    }
}
