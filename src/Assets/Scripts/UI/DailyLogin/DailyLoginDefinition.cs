using System;
using UnityEngine;

/// <summary>
/// One calendar of daily login rewards: its cycle type and the chest given on each day.
/// </summary>
[Serializable]
public class DailyLoginDefinition : DatabaseDefinition
{
    [SerializeField]
    private string m_id;

    [SerializeField]
    private string m_type = DailyLoginManager.DAILY_LOGIN_TYPE_DEFAULT;

    // Chest IDs, one per day
    [SerializeField]
    private string[] m_rewards = new string[0];

    public override string ID
    {
        get { return m_id; }
    }

    public string Type
    {
        get { return m_type; }
    }

    public string[] Rewards
    {
        get { return m_rewards; }
    }
}
