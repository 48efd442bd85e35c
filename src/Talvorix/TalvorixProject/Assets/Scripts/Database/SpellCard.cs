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
    private CollectionState m_collection;

    public event Action NewStatusChanged;

    public SpellCard(SpellCardManager manager, SpellCardDefinition definition, SpellCardVisualDefinition visualDefinition, SpellCardUnlockDefinition unlock)
    {
        m_manager = manager;
        m_definition = definition;
        m_visualDefinition = visualDefinition;
        m_unlock = unlock;
        m_collection = new CollectionState(manager, "SPC-" + definition.ID, true, RaiseNewStatusChanged, () => m_manager.RaiseNewStatusChanged());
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
        get { return m_collection.IsNew; }
    }

    public bool IsUnlocked
    {
        get { return m_collection.IsUnlocked; }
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
        return m_collection.TotalDuplicatesAcquired;
    }

    #endregion

    public int MaxLevel
    {
        get { return m_definition.MaxLevel; }
    }

    public bool CanBeUnlocked
    {
        get { return !m_collection.IsUnlocked && m_definition.CanBeOwned; }
    }

    public int Duplicates
    {
        get { return m_collection.Duplicates; }
    }

    public bool IsReadyToLevel
    {
        get { return IsOwned && m_level < MaxLevel && m_collection.Duplicates >= DuplicatesRequiredForNextLevel(); }
    }

    #region Collection

    public bool Unlock()
    {
        return CanBeUnlocked && m_collection.Unlock();
    }

    public bool Adopt()
    {
        if (IsOwned)
        {
            return false;
        }

        m_level = 1;
        m_spell.RecalculateLevelMultipliers();
        m_collection.Adopt();
        m_manager.OnSpellCardAdopted(this);
        return true;
    }

    // The first copy of an unowned card adopts it, the others are duplicates towards its next levels
    public void AddDuplicates(int amount)
    {
        m_collection.AddDuplicates(amount, IsOwned, Adopt);
    }

    public int DuplicatesRequiredForNextLevel()
    {
        SpellCardLevelDefinition level = m_manager.GetLevelData(Mathf.Max(1, m_level));
        if (level == null)
        {
            return int.MaxValue;
        }
        return CollectionState.DuplicatesByRarity(m_definition.Rarity, level.NextLevelCostCommon, level.NextLevelCostRare, level.NextLevelCostEpic);
    }

    public bool LevelUp()
    {
        return m_collection.LevelUp(IsOwned && m_level < MaxLevel, DuplicatesRequiredForNextLevel, RaiseLevel, () => m_manager.OnSpellCardLevelledUp(this));
    }

    private void RaiseLevel()
    {
        m_level++;
        m_spell.RecalculateLevelMultipliers();
    }

    public void SetLevel(int level)
    {
        m_level = Mathf.Clamp(level, 0, MaxLevel);
        m_spell.RecalculateLevelMultipliers();
        m_collection.SaveChange();
    }

    public void MarkSeen()
    {
        m_collection.MarkSeen();
    }

    private void RaiseNewStatusChanged()
    {
        if (NewStatusChanged != null)
        {
            NewStatusChanged();
        }
        m_manager.RaiseNewStatusChanged();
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

    public void SaveProfile()
    {
        m_collection.SaveProfile(m_level, null);
    }

    public void LoadProfile()
    {
        m_spell.StopAllEffects();
        DictionaryValue data;
        m_level = m_collection.LoadProfile(MaxLevel, out data);
        m_spell.RecalculateLevelMultipliers();
    }

    #endregion

    public override string ToString()
    {
        return string.Format("SpellCard {0} (lvl {1})", m_definition.ID, m_level);
    }
}
