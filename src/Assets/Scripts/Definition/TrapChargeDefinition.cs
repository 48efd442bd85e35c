/*
 * A serializable record holding a trap ID and its list of integer charge counts, exposed as
 * ChargeAmounts. CSVMappings names the serialized fields for CSV mapping.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TrapChargeDefinition : DatabaseDefinition
{
    [SerializeField]
    private string m_trapId;

    [SerializeField]
    private List<int> m_chargeCountLevel;

    public override string ID
    {
        get
        {
            return m_trapId;
        }
    }

    public List<int> ChargeAmounts
    {
        get
        {
            // Returns the stored list itself, so changes made by callers change this definition.
            return m_chargeCountLevel;
        }
    }

    public static string[] CSVMappings = new string[]
    {
        "m_trapId",
        "m_chargeCountLevel|"
    };
}
