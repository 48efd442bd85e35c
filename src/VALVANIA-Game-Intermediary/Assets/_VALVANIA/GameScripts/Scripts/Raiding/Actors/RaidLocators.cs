using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The anchor points of a room's raid field: the start and end of the walk through the room, the containers
/// the raiders, the defender and the trap stand in, and the slots raiders attack from by range band.
/// Converts between local positions and room positions (0 = start of the room, 1 = end).
/// </summary>
public class RaidLocators : MonoBehaviour
{
    [SerializeField]
    private Transform m_startLocator = null;

    [SerializeField]
    private Transform m_endLocator = null;

    [SerializeField]
    private Transform m_attackerLocator = null;

    [SerializeField]
    private Transform m_defenderLocator = null;

    [SerializeField]
    private Transform m_trapLocator = null;

    [SerializeField]
    private List<Transform> m_meleeLocators = new List<Transform>();

    [SerializeField]
    private List<Transform> m_midrangeLocators = new List<Transform>();

    [SerializeField]
    private List<Transform> m_rangedLocators = new List<Transform>();

    public Transform StartLocator { get { return m_startLocator; } }
    public Transform EndLocator { get { return m_endLocator; } }
    public Transform AttackerLocator { get { return m_attackerLocator; } }
    public Transform DefenderLocator { get { return m_defenderLocator; } }
    public Transform TrapLocator { get { return m_trapLocator; } }

    private void Awake()
    {
        // A field with no length laid out (start and end in one place) is given a length of one unit
        if (m_startLocator != null && m_endLocator != null && Mathf.Approximately(m_startLocator.localPosition.x, m_endLocator.localPosition.x))
        {
            m_endLocator.localPosition = m_startLocator.localPosition + Vector3.right;
        }
    }

    // The slot a raider of the given range band attacks from; null when there is no such slot
    public Transform GetRaiderLocator(Range range, int index)
    {
        List<Transform> locators;
        switch (range)
        {
            case Range.Melee:
                locators = m_meleeLocators;
                break;
            case Range.Midrange:
                locators = m_midrangeLocators;
                break;
            default:
                locators = m_rangedLocators;
                break;
        }

        if (locators == null || index < 0 || index >= locators.Count)
        {
            return null;
        }
        return locators[index];
    }

    // Room position of a local x position. Friendly characters stand inside the room, so theirs is kept in 0..1;
    // others (projectiles) may be outside it.
    public float GetLogicalPosition(float localX, bool isFriendly)
    {
        float length = FieldLength();
        float position = Mathf.Approximately(length, 0.0f) ? 0.0f : (localX - m_startLocator.localPosition.x) / length;
        return isFriendly ? Mathf.Clamp01(position) : position;
    }

    public float GetLogicalPosition(Vector3 localPosition, bool isFriendly)
    {
        return GetLogicalPosition(localPosition.x, isFriendly);
    }

    // A local width in room units (signed by the direction of the field)
    public float GetLogicalSize(float localWidth)
    {
        float length = FieldLength();
        return Mathf.Approximately(length, 0.0f) ? 0.0f : localWidth / length;
    }

    private float FieldLength()
    {
        if (m_startLocator == null || m_endLocator == null)
        {
            return 0.0f;
        }
        return m_endLocator.localPosition.x - m_startLocator.localPosition.x;
    }
}
