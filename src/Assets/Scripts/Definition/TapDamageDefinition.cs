/*
 * A serializable record linking a generator level ID to a base tap damage value. ID and
 * GeneratorLevelID return the same field, so the generator level ID is this record's key.
 */
using System;
using UnityEngine;

[Serializable]
public class TapDamageDefinition : DatabaseDefinition
{
    [SerializeField]
    private string m_generatorLevelID;

    [SerializeField]
    private int m_baseTapDamage;


    public override string ID
    {
        get
        {
            return m_generatorLevelID;
        }
    }

    public string GeneratorLevelID
    {
        get
        {
            return m_generatorLevelID;
        }
    }

    public int BaseTapDamage
    {
        get
        {
            return m_baseTapDamage;
        }
    }
}
