/*
 * A serializable record holding a trap ID and its list of float retrigger times, exposed as
 * RetriggerTimes. CSVMappings names the serialized fields for CSV mapping.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TrapRetriggerDefinition : DatabaseDefinition
{
    [SerializeField]
    private string m_trapId;

    [SerializeField]
    private List<float> m_retriggerTimeLevel;

    public override string ID
    {
        get
        {
            return m_trapId;
        }
    }

    public List<float> RetriggerTimes
    {
        get
        {
            // Returns the stored list itself, not a copy.
            return m_retriggerTimeLevel;
        }
    }

    public static string[] CSVMappings = new string[]
    {
        "m_trapId",
        "m_retriggerTimeLevel|"
    };
}
