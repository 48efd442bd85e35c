/*
 * Keeps one running XP total and works out the player's level from per-level costs loaded from
 * data. Levels that name a spell become perks: their spells are switched on once the level is
 * reached and ticked each update. LoadData must run before LoadProfile, because LoadProfile only
 * restores spell state for perks already in the list. PostLoadProfile then reapplies perks from
 * the restored XP. Setters and XP changes queue a profile save.
 */
using System;
using System.Collections.Generic;
using MelriLor.Core;
using Clicker.Core;
using MelriLor.Core.Storage;
using UnityEngine;

/// <summary>
/// Manages the players levelling.
/// </summary>
public class PlayerLevel : MonoBehaviour, IInitialised, IProfileDelegate, IDataLoadable, IUpdatable
{
    //These are loaded in from data - fixed
    private List<PlayerLevelInfo> m_levels = new List<PlayerLevelInfo>();
    //These are the current perks the user has available
    private List<PlayerLevelInfo> m_perks = new List<PlayerLevelInfo>();

    //How much xp is available - this can be turned into a level, and spent
    private int m_totalXpAvailable = 0;
    /// <summary>
    /// The whole lifetime XP, never reduced by levelling; DetermineLevel subtracts level costs from
    /// a copy of it.
    /// </summary>
    public int TotalXP { get { return m_totalXpAvailable; } }

    public List<PlayerLevelInfo> Perks { get { return m_perks; } }

    /// <summary>Level the user has seen last</summary>
    private int m_viewedLevel = 0;
    /// <summary>
    /// Assigning any of the viewed values queues a save of this component.
    /// </summary>
    public int ViewedLevel { get { return m_viewedLevel; } set { m_viewedLevel = value; SingletonInstance<Profile>.Instance.QueueSave(this); } }

    /// <summary>Xp of the state at the last viewed level</summary>
    private int m_viewedXp = 0;
    public int ViewedXP { get { return m_viewedXp; } set { m_viewedXp = value; SingletonInstance<Profile>.Instance.QueueSave(this); } }

    private bool m_viewedLevelUp = false;
    public bool ViewedLevelUp { get { return m_viewedLevelUp; } set { m_viewedLevelUp = value; SingletonInstance<Profile>.Instance.QueueSave(this); } }

    /// <summary>
    /// Starts as an empty lambda, so it can be invoked without a null check.
    /// </summary>
    public Action<PlayerLevel> XpAdded = (a) => { };

    public void Initialise()
    {
        
    }

    public void Shutdown()
    {
        
    }

    public void UpdateTime(double deltaTime)
    {
        for (int i = 0; i < m_perks.Count; i++)
        {
            PlayerLevelInfo info = m_perks[i];
            // Only perks whose spell exists and still has effects running are ticked.
            if (info.Spell != null && info.Spell.HasOngoingEffects())
            {
                info.UpdateTime(deltaTime);
            }
        }
    }

    public void AddTime(double deltaTime)
    {
        return;
    }

    public int DetermineLevel()
    {
        int junk1;
        int junk2;
        return DetermineLevel(out junk1, out junk2);
    }

    public int DetermineLevel(out int unspentXp, out int requiredXpForNextLevel)
    {
        return DetermineLevel(m_totalXpAvailable, out unspentXp, out requiredXpForNextLevel);
    }

    /// <summary>
    /// Walks the levels in RequiredLevel order and pays each NextLevelCost in turn. The last
    /// level's cost is never used. Example with costs 100, 200 and 300: a total of 250 pays 100
    /// (level 2, 150 left), then fails on 200, so it returns 2 with unspent 150 and required 200.
    /// If every cost is paid, requiredXpForNextLevel stays 0.
    /// </summary>
    public int DetermineLevel(int totalXpAvailable, out int unspentXp, out int requiredXpForNextLevel)
    {
        int currentLevel = 1;
        requiredXpForNextLevel = 0;

        unspentXp = totalXpAvailable;
        for (int i = 0; i < m_levels.Count - 1; i++)
        {
            int xpRequired = m_levels[i].NextLevelCost;
            if (unspentXp >= (xpRequired))
            {
                unspentXp -= xpRequired;
                currentLevel = i + 2;
            }
            else
            {
                requiredXpForNextLevel = xpRequired;
                break;
            }
        }

        return currentLevel;
    }

    /// <summary>
    /// Rebuilds the total as the sum of costs below the target level plus a rounded share of the
    /// next cost. Example with costs 100, 200, 300 and a fourth level, level 3 at 0.5: 100+200=300,
    /// plus round(300*0.5)=150, gives 450. A level above the count is clamped and gets no partial
    /// XP; level 0 or below gives 0.
    /// </summary>
    public void SetLevel(int level, double percent)
    {
        m_totalXpAvailable = 0;
        int max = Mathf.Min(level, m_levels.Count) - 1;
        for (int i = 0; i < max; i++)
        {
            m_totalXpAvailable += m_levels[i].NextLevelCost;
        }

        if(max >= 0 && max < m_levels.Count - 1)
        {
            double partialXP = Math.Round(m_levels[max].NextLevelCost * percent);
            m_totalXpAvailable += (int)partialXP;
        }

        // The viewed values are set to the new state, with the level-up flag cleared.
        m_viewedLevelUp = false;
        m_viewedLevel = level;
        m_viewedXp = m_totalXpAvailable;

        XpAdded(this);
        SingletonInstance<Profile>.Instance.QueueSave(this);
    }

    public void AddXP(int amount)
    {
        m_totalXpAvailable += amount;

        ApplyPerks();

        XpAdded(this);
        SingletonInstance<Profile>.Instance.QueueSave(this);
    }

    public void ResetXP()
    {
    }

    #region Profile

    private static string s_mainKey = "pl";

    private static string s_xpKey = "xp";
    private static string s_viewedKey = "viewed";
    private static string s_viewedXpKey = "xpviewed";
    private static string s_viewedLevelUp = "lvlviewed";

    public string Id
    {
        get { return GetType().Name; }
    }

    public void SaveProfile()
    {
        DictionaryValue value = KeyValueStorage.GrabDictionary(s_mainKey);
        // The dictionary is cleared before writing, so keys from earlier saves don't remain.
        value.BulkClear();
        value.BulkSet(s_xpKey, m_totalXpAvailable);

        value.BulkSet(s_viewedKey, m_viewedLevel);
        value.BulkSet(s_viewedXpKey, m_viewedXp);
        value.BulkSet(s_viewedLevelUp, m_viewedLevelUp);
        value.FinishBulk();

        // Each perk saves its spell state under its own key, apart from this dictionary.
        for(int i = 0; i < m_perks.Count; i++)
        {
            m_perks[i].SaveProfile();
        }
    }

    public void LoadProfile()
    {
        DictionaryValue value;
        KeyValueStorage.TryGetKeyValue<DictionaryValue>(s_mainKey, out value);
        m_totalXpAvailable = value.SafeGet(s_xpKey, 0);
        m_viewedLevel = value.SafeGet(s_viewedKey, 0);
        m_viewedXp = value.SafeGet(s_viewedXpKey, 0);
        m_viewedLevelUp = value.SafeGet(s_viewedLevelUp, false);

        for(int i = 0; i < m_perks.Count; i++)
        {
            m_perks[i].LoadProfile();
        }
    }

    public void PostLoadProfile()
    {
        ApplyPerks();
    }

    #endregion

    #region Data

    public void LoadData(IDataLoader loader)
    {
        PlayerLevelDatabase database = null;
        loader.Load("Data/PlayerLevelDatabase", ref database);

        // Old levels are deactivated before the list is dropped, so their spell effects stop.
        for (int i = 0; i < m_levels.Count; i++)
        {
            m_levels[i].Deactivate();
        }

        m_levels.Clear();
        m_perks.Clear();

        for (int i = 0; i < database.Count; i++)
        {
            PlayerLevelDefinition definition = database[i];
            PlayerLevelInfo info = new PlayerLevelInfo(definition);
            m_levels.Add(info);
        }

        // Ascending RequiredLevel order is what DetermineLevel and SetLevel rely on when they
        // index by position.
        m_levels.Sort((a, b) => { return a.RequiredLevel - b.RequiredLevel; });

        for (int i = 0; i < m_levels.Count; i++)
        {
            if (!string.IsNullOrEmpty(m_levels[i].SpellID))
            {
                m_perks.Add(m_levels[i]);
            }
        }

        ApplyPerks();
    }

    private void ApplyPerks()
    {
        // With zero XP no perk is touched, so whatever state the spells already have stays.
        if (m_totalXpAvailable > 0)
        {
            int currentLevel = DetermineLevel();
            // A perk is activated if its required level has been reached and deactivated
            // otherwise.
            for (int i = m_perks.Count - 1; i >= 0; i--)
            {
                PlayerLevelInfo info = m_perks[i];
                if (info.RequiredLevel <= currentLevel)
                {
                    info.Activate();
                }
                else
                {
                    info.Deactivate();
                }
            }
        }
    }

    #endregion
}
