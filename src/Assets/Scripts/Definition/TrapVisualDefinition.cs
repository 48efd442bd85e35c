/*
 * Adds a trap zone range and a trap trigger range, each a min and max float pair, to the shared
 * collectable visual data.
 */
using System;
using UnityEngine;

/// <summary>
/// defines a trap's visual asset along with its zone and trigger timings
/// </summary>
[Serializable]
public class TrapVisualDefinition : ACollectableVisualDefinition
{
    [SerializeField]
    private float m_trapZoneMin;

    [SerializeField]
    private float m_trapZoneMax;

    [SerializeField]
    private float m_trapTriggerMin;

    [SerializeField]
    private float m_trapTriggerMax;

    public float TrapZoneMin
    {
        get { return m_trapZoneMin; }
        // The setters write the serialized field directly with no validation, so other code can
        // adjust these ranges after loading.
        set { m_trapZoneMin = value; }
    }

    public float TrapZoneMax
    {
        get { return m_trapZoneMax; }
        set { m_trapZoneMax = value; }
    }

    public float TrapTriggerMin
    {
        get { return m_trapTriggerMin; }
        set { m_trapTriggerMin = value; }
    }

    public float TrapTriggerMax
    {
        get { return m_trapTriggerMax; }
        set { m_trapTriggerMax = value; }
    }
}
