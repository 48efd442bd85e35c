using System;
using System.Collections.Generic;
using MelriLor.Core.Storage;
using UnityEngine;

/// <summary>
/// The collection state of a collectable (defender, trap, spell card): unlocked, new, its duplicates, saved with its level
/// under its profile key; and what their managers do alike. The collectable holds its level and its own rules.
/// </summary>
public class CollectionState
{
    private IProfileDelegate m_manager;
    private bool m_ownedByPlayer;
    private string m_profileKey;
    private Action m_newStatusChanged;
    private Action m_collectionChanged;
    private bool m_isUnlocked;
    private bool m_isNew;
    private int m_duplicates;
    private int m_totalDuplicatesAcquired;

    // newStatusChanged: raised when it becomes new or is seen; collectionChanged: its manager's RaiseNewStatusChanged
    public CollectionState(IProfileDelegate manager, string profileKey, bool ownedByPlayer, Action newStatusChanged, Action collectionChanged)
    {
        m_manager = manager;
        m_profileKey = profileKey;
        m_ownedByPlayer = ownedByPlayer;
        m_newStatusChanged = newStatusChanged;
        m_collectionChanged = collectionChanged;
    }

    public bool IsUnlocked
    {
        get { return m_isUnlocked; }
    }

    public bool IsNew
    {
        get { return m_isNew; }
    }

    public int Duplicates
    {
        get { return m_duplicates; }
    }

    public int TotalDuplicatesAcquired
    {
        get { return m_totalDuplicatesAcquired; }
    }

    #region Collection

    // Unlocks it (the collectable checks it can be unlocked)
    public bool Unlock()
    {
        m_isUnlocked = true;
        SetNew(true);
        SaveChange();
        return true;
    }

    // It was adopted (the collectable has set its level to 1)
    public void Adopt()
    {
        m_isUnlocked = true;
        SetNew(true);
        SaveChange();
    }

    // The first copy of an unowned collectable adopts it, the others are duplicates towards its next levels
    public void AddDuplicates(int amount, bool isOwned, Func<bool> adopt)
    {
        if (amount <= 0)
        {
            return;
        }

        m_totalDuplicatesAcquired += amount;
        if (!isOwned)
        {
            adopt();
            amount--;
        }
        m_duplicates += amount;
        SaveChange();
        m_collectionChanged();
    }

    // Levels up once, spending the duplicates it needs (or as many as there are)
    public bool LevelUp(bool canLevelUp, Func<int> duplicatesRequired, Action raiseLevel, Action levelledUp)
    {
        if (!canLevelUp)
        {
            return false;
        }

        m_duplicates = Mathf.Max(0, m_duplicates - duplicatesRequired());
        raiseLevel();
        SaveChange();
        levelledUp();
        return true;
    }

    public void MarkSeen()
    {
        SetNew(false);
    }

    private void SetNew(bool isNew)
    {
        if (m_isNew != isNew)
        {
            m_isNew = isNew;
            SaveChange();
            m_newStatusChanged();
        }
    }

    // Duplicates for the next level, by rarity
    public static int DuplicatesByRarity(Rarity rarity, int common, int rare, int epic)
    {
        switch (rarity)
        {
            case Rarity.Epic:
                return epic;
            case Rarity.Rare:
                return rare;
            default:
                return common;
        }
    }

    #endregion

    #region Managers

    public static int Count<T>(List<T> collectables, Predicate<T> match)
    {
        int count = 0;
        for (int i = 0; i < collectables.Count; i++)
        {
            if (match(collectables[i]))
            {
                count++;
            }
        }
        return count;
    }

    // Mission tracking of a newly owned collectable
    public static void TrackAdopted(ICollectable collectable)
    {
        MissionManager missions = ManagerCollection.Get<MissionManager>();
        if (missions != null && missions.Tracker != null)
        {
            missions.Tracker.OnOwnNewICollectable(collectable);
        }
    }

    // Mission tracking of a level up, then saving it at once
    public static void TrackLevelledUp(ICollectable collectable)
    {
        MissionManager missions = ManagerCollection.Get<MissionManager>();
        if (missions != null && missions.Tracker != null)
        {
            missions.Tracker.OnICollectableLevelUp(collectable, 1);
        }
        SingletonInstance<Profile>.Instance.ProcessSaveQueueNow(true, false);
    }

    #endregion

    #region Profile

    public void SaveChange()
    {
        if (m_ownedByPlayer)
        {
            SingletonInstance<Profile>.Instance.QueueSave(m_manager);
        }
    }

    // Saves the level and the collection state, then the collectable's own values (saveOwn may be null)
    public void SaveProfile(int level, Action<DictionaryValue> saveOwn)
    {
        if (!m_ownedByPlayer)
        {
            return;
        }

        DictionaryValue data = KeyValueStorage.GrabDictionary(m_profileKey);
        data.BulkClear();
        data.BulkSet("lvl", level);
        data.BulkSet("dup", m_duplicates);
        data.BulkSet("tot", m_totalDuplicatesAcquired);
        data.BulkSet("unl", m_isUnlocked);
        data.BulkSet("new", m_isNew);
        if (saveOwn != null)
        {
            saveOwn(data);
        }
        data.FinishBulk();
    }

    // Clears the collection state and loads it; returns the saved level (0 without a save), data holds the saved values (null without a save)
    public int LoadProfile(int maxLevel, out DictionaryValue data)
    {
        m_duplicates = 0;
        m_totalDuplicatesAcquired = 0;
        m_isUnlocked = false;
        m_isNew = false;

        if (!m_ownedByPlayer || !KeyValueStorage.TryGetKeyValue(m_profileKey, out data))
        {
            data = null;
            return 0;
        }

        m_duplicates = data.SafeGet("dup", 0);
        m_totalDuplicatesAcquired = data.SafeGet("tot", 0);
        m_isUnlocked = data.SafeGet("unl", false);
        m_isNew = data.SafeGet("new", false);
        return Mathf.Clamp(data.SafeGet("lvl", 0), 0, maxLevel);
    }

    #endregion
}
