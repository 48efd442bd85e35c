using System;
using MelriLor.Core.Storage;
using UnityEngine;

/// <summary>
/// A collectable spell card: owned and levelled with duplicates, taken on PvP raids where the player casts its spell
/// on the room the raiders have reached.
/// </summary>
public class SpellCard : NonCharacterCaster, ICollectable
{
    private SpellCardManager m_manager;
    private SpellCardDefinition m_definition;
    private SpellCardVisualDefinition m_visualDefinition;
    private SpellCardUnlockDefinition m_unlock;
    private ISpell m_spell;
    private int m_level;
    private bool m_isUnlocked;
    private bool m_isNew;
    private int m_duplicates;
    private int m_totalDuplicatesAcquired;
    private string m_profileKey;

    public event Action NewStatusChanged;

    public SpellCard(SpellCardManager manager, SpellCardDefinition definition, SpellCardVisualDefinition visualDefinition, SpellCardUnlockDefinition unlock)
    {
        m_manager = manager;
        m_definition = definition;
        m_visualDefinition = visualDefinition;
        m_unlock = unlock;
        m_profileKey = "SPC-" + definition.ID;
        m_spell = SpellFactory.CreateFromDefinitionID(this, definition.SpellID);
    }

    public SpellCardDefinition Definition
    {
        get { return m_definition; }
    }

    public SpellCardVisualDefinition VisualDefinition
    {
        get { return m_visualDefinition; }
    }

    public ISpell ActiveSpell
    {
        get { return m_spell; }
    }

    #region ICollectable

    public string Id
    {
        get { return m_definition.ID; }
    }

    public Rarity Rarity
    {
        get { return m_definition.Rarity; }
    }

    public override int Level
    {
        get { return m_level; }
    }

    public bool IsOwned
    {
        get { return m_level > 0; }
    }

    public bool IsNew
    {
        get { return m_isNew; }
    }

    public bool IsUnlocked
    {
        get { return m_isUnlocked; }
    }

    public bool IsLimitedEdition
    {
        get { return false; }
    }

    public int Weight
    {
        get { return m_unlock != null ? m_unlock.Weight : 0; }
    }

    public int FirstTimeWeight
    {
        get { return m_unlock != null ? m_unlock.FirstTimeWeight : 0; }
    }

    public int CalculateTotalDuplicatesAcquired()
    {
        return m_totalDuplicatesAcquired;
    }

    #endregion

    public int MaxLevel
    {
        get { return m_definition.MaxLevel; }
    }

    public bool CanBeUnlocked
    {
        get { return !m_isUnlocked && m_definition.CanBeOwned; }
    }

    public int Duplicates
    {
        get { return m_duplicates; }
    }

    public bool IsReadyToLevel
    {
        get { return IsOwned && m_level < MaxLevel && m_duplicates >= DuplicatesRequiredForNextLevel(); }
    }

    #region Collection

    public bool Unlock()
    {
        if (!CanBeUnlocked)
        {
            return false;
        }
        m_isUnlocked = true;
        SetNew(true);
        SaveChange();
        return true;
    }

    public bool Adopt()
    {
        if (IsOwned)
        {
            return false;
        }

        m_isUnlocked = true;
        m_level = 1;
        m_spell.RecalculateLevelMultipliers();
        SetNew(true);
        SaveChange();
        m_manager.OnSpellCardAdopted(this);
        return true;
    }

    // The first copy of an unowned card adopts it, the others are duplicates towards its next levels
    public void AddDuplicates(int amount)
    {
        if (amount <= 0)
        {
            return;
        }

        m_totalDuplicatesAcquired += amount;
        if (!IsOwned)
        {
            Adopt();
            amount--;
        }
        m_duplicates += amount;
        SaveChange();
        m_manager.RaiseNewStatusChanged();
    }

    public int DuplicatesRequiredForNextLevel()
    {
        SpellCardLevelDefinition level = m_manager.GetLevelData(Mathf.Max(1, m_level));
        if (level == null)
        {
            return int.MaxValue;
        }
        switch (m_definition.Rarity)
        {
            case Rarity.Epic:
                return level.NextLevelCostEpic;
            case Rarity.Rare:
                return level.NextLevelCostRare;
            default:
                return level.NextLevelCostCommon;
        }
    }

    public bool LevelUp()
    {
        if (!IsOwned || m_level >= MaxLevel)
        {
            return false;
        }

        m_duplicates = Mathf.Max(0, m_duplicates - DuplicatesRequiredForNextLevel());
        m_level++;
        m_spell.RecalculateLevelMultipliers();
        SaveChange();
        m_manager.OnSpellCardLevelledUp(this);
        return true;
    }

    public void SetLevel(int level)
    {
        m_level = Mathf.Clamp(level, 0, MaxLevel);
        m_spell.RecalculateLevelMultipliers();
        SaveChange();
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
            if (NewStatusChanged != null)
            {
                NewStatusChanged();
            }
            m_manager.RaiseNewStatusChanged();
        }
    }

    public float DeterminePowerLevel()
    {
        if (!IsOwned)
        {
            return 0f;
        }
        SpellCardLevelDefinition level = m_manager.GetLevelData(m_level);
        return m_definition.BasePowerLevel * (level != null ? level.PowerLevelMultiplier : 1f);
    }

    #endregion

    #region Casting

    // Casts the card's spell on the room the raiders have reached
    public void Cast()
    {
        if (IsOwned)
        {
            m_spell.PlayerCast();
        }
    }

    public void StopAllEffects()
    {
        m_spell.StopAllEffects();
    }

    // Ends its effects and makes it ready to cast again
    public void ResetSpell()
    {
        m_spell.StopAllEffects();
        m_spell.AddTime(m_spell.Definition != null ? m_spell.Definition.CooldownSeconds : 0.0);
    }

    public void UpdateTime(double deltaTime)
    {
        m_spell.UpdateTime(deltaTime);
    }

    public override int RoomIndex
    {
        get
        {
            RaidManager raidManager = ManagerCollection.Get<RaidManager>();
            Raid raid = raidManager != null ? raidManager.GetCurrentRaid() : null;
            return RaidManager.IsActive(raid) ? Mathf.Max(0, raid.RoomIndexReached) : -1;
        }
    }

    public override int EnvironmentIndex
    {
        get { return EnvironmentManager.CurrentEnvironmentIndex; }
    }

    public override int MaxHealth
    {
        get
        {
            SpellCardLevelDefinition level = m_manager.GetLevelData(Mathf.Max(1, m_level));
            return Mathf.RoundToInt(m_definition.BaseSpellHealth * (level != null ? level.SpellHealthMultiplier : 1f));
        }
    }

    public override int DetermineMinDamage()
    {
        SpellCardLevelDefinition level = m_manager.GetLevelData(Mathf.Max(1, m_level));
        return Mathf.RoundToInt(m_definition.BaseSpellDamageMin * (level != null ? level.SpellDamageMinMultiplier : 1f));
    }

    public override int DetermineMaxDamage()
    {
        SpellCardLevelDefinition level = m_manager.GetLevelData(Mathf.Max(1, m_level));
        return Mathf.Max(DetermineMinDamage(), Mathf.RoundToInt(m_definition.BaseSpellDamageMax * (level != null ? level.SpellDamageMaxMultiplier : 1f)));
    }

    #endregion

    #region Profile

    private void SaveChange()
    {
        SingletonInstance<Profile>.Instance.QueueSave(m_manager);
    }

    public void SaveProfile()
    {
        DictionaryValue data = KeyValueStorage.GrabDictionary(m_profileKey);
        data.BulkClear();
        data.BulkSet("lvl", m_level);
        data.BulkSet("dup", m_duplicates);
        data.BulkSet("tot", m_totalDuplicatesAcquired);
        data.BulkSet("unl", m_isUnlocked);
        data.BulkSet("new", m_isNew);
        data.FinishBulk();
    }

    public void LoadProfile()
    {
        m_spell.StopAllEffects();
        m_level = 0;
        m_duplicates = 0;
        m_totalDuplicatesAcquired = 0;
        m_isUnlocked = false;
        m_isNew = false;

        DictionaryValue data;
        if (KeyValueStorage.TryGetKeyValue(m_profileKey, out data))
        {
            m_level = Mathf.Clamp(data.SafeGet("lvl", 0), 0, MaxLevel);
            m_duplicates = data.SafeGet("dup", 0);
            m_totalDuplicatesAcquired = data.SafeGet("tot", 0);
            m_isUnlocked = data.SafeGet("unl", false);
            m_isNew = data.SafeGet("new", false);
        }
        m_spell.RecalculateLevelMultipliers();
    }

    #endregion

    public override string ToString()
    {
        return string.Format("SpellCard {0} (lvl {1})", m_definition.ID, m_level);
    }
}
