/*
 * Counts how many times an action has been done on the current UTC day and compares that count
 * with a cap that subclasses set. ResetCounterIfNewDay zeroes the count when the stored day or
 * month differs from today. Both it and IncrementCounter queue a profile save. SaveProfile and
 * LoadProfile keep the count together with its day and month under the subclass's ProfileKey, so
 * the day check still works after a restart.
 */
using UnityEngine;
using MelriLor.Core.Storage;

/// <summary>
/// Tracks the number actions done and has the ability to 'cap' the number of actions you can do.
/// To be overridden for each kind of action.
/// </summary>

public abstract class AbstractCapManager : MonoBehaviour, IProfileDelegate
{
    private int m_actionsDone;
    private int m_cap;
    private int m_currentDay;
    private int m_currentMonth;
    private string m_id;

    protected abstract string ProfileKey { get; }

    public bool IsCapEnabled { get { return m_cap > 0; } }

    /// <summary>
    /// With a cap of 0 this is true for any count, so it reflects a real limit only when
    /// IsCapEnabled is also true.
    /// </summary>
    public bool IsCapped { get { return m_actionsDone >= m_cap; } }

    public int ActionsDone { get { return m_actionsDone; } }

    /// <summary>
    /// Clamped at zero: a cap of 3 with 5 actions done gives 0, not -2.
    /// </summary>
    public int ActionsRemaining { get { return Mathf.Max(0, m_cap - m_actionsDone); } }

    public int Cap
    {
        get { return m_cap; }
        protected set { m_cap = value; }
    }

    public abstract void PostLoadProfile();

    public void IncrementCounter()
    {
        m_actionsDone++;
        SingletonInstance<Profile>.Instance.QueueSave(this);
    }

    public void ResetCounterIfNewDay()
    {
        var utcNow = DKCTime.UtcNow;
        // Before any date is stored, day and month are both 0, which no real date has, so the
        // first call resets the count and stamps today's date.
        var diffDay = m_currentDay != utcNow.Day || m_currentMonth != utcNow.Month;
        if (diffDay)
        {
            ResetCounter(utcNow);
        }
    }

    private void ResetCounter(System.DateTime time)
    {
        m_actionsDone = 0;
        m_currentDay = time.Day;
        m_currentMonth = time.Month;
        SingletonInstance<Profile>.Instance.QueueSave(this);
    }


    public string Id
    {
        get
        {
            if (string.IsNullOrEmpty(m_id))
            {
                m_id = GetType().ToString();
            }
            return m_id;
        }
    }

    public void SaveProfile()
    {
        var dict = KeyValueStorage.GrabDictionary(ProfileKey);
        dict.BulkClear();
        dict.BulkSet("count", m_actionsDone);
        dict.BulkSet("day", m_currentDay);
        dict.BulkSet("month", m_currentMonth);
        dict.FinishBulk();
    }

    public void LoadProfile()
    {
        // Only the count is cleared first; when no stored record exists, day and month keep their
        // previous values.
        m_actionsDone = 0;
        DictionaryValue dict;
        if (KeyValueStorage.TryGetKeyValue(ProfileKey, out dict))
        {
            dict.TryGetValue("count", out m_actionsDone);
            dict.TryGetValue("day", out m_currentDay);
            dict.TryGetValue("month", out m_currentMonth);
        }
    }
}
