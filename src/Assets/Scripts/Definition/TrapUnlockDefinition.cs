/*
 * A serializable record keyed by trap ID. It gives the location where the trap unlocks and two
 * integer weights, a standard one and a first-time one, all read-only.
 */
using System;
using UnityEngine;

[Serializable]
public class TrapUnlockDefinition : DatabaseDefinition
{
    [SerializeField]
    private string m_trapId;

    [SerializeField]
    private string m_locationUnlock;

    [SerializeField]
    private int m_weight;

    [SerializeField]
    private int m_firstTimeWeight;

    public override string ID
    {
        get { return m_trapId; }
    }

    public string LocationId
    {
        get { return m_locationUnlock; }
    }

    public int Weight
    {
        get { return m_weight; }
    }

    public int FirstTimeWeight
    {
        get { return m_firstTimeWeight; }
    }
}
