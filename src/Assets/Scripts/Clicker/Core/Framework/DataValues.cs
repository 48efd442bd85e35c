using UnityEngine;

/// <summary>
/// A data asset of single tuning values (RaidValues, TimerValues ...), read like a database.
/// </summary>
public abstract class DataValues : ScriptableObject
{
}
