/*
 * Store entry pairing a relic value with its unlock cost. The value doubles as the ID, as its
 * decimal string.
 */
using System;
using UnityEngine;

[Serializable]
public class ArtifactStoreDefinition : DatabaseDefinition
{
    [SerializeField]
    private int m_relicValue;

    [SerializeField]
    private int m_unlockCost;

    public override string ID
    {
        get
        {
            return this.m_relicValue.ToString();
        }
    }

    public int Value
    {
        get
        {
            return this.m_relicValue;
        }
    }

    public int UnlockCost
    {
        get
        {
            return this.m_unlockCost;
        }
    }
}
