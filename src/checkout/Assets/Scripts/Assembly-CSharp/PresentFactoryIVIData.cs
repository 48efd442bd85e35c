/*
 * Asset data listing spell IDs that carry an unlock requirement. PresentFactory allows a
 * definition with one of these IVI spell IDs only when the raid or PvP area named by its condition
 * is available.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class PresentFactoryIVIData : ScriptableObject
{
    [SerializeField]
    private List<IVISpellCondition> m_conditions;

    #region Public Properties
    public List<IVISpellCondition> Conditions
    {
        get { return m_conditions; }
    }
    #endregion

    public enum Condition
    {
        AuditRaidsUnlocked,
        PVPUnlocked
    }

    [Serializable]
    public struct IVISpellCondition
    {
        public string SpellID;
        public Condition SpellCondition;
    }
}
