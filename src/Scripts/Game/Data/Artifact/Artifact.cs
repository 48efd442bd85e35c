/*
 * Wraps one artifact definition as a levelled spell caster whose ability is built from the
 * definition's spell ID and is ticked only while the level is above zero. Buying, levelling,
 * resetting, profile loading and remote dungeon snapshots each stop the ability's effects before
 * the level changes, and restart it with OnTimer where the new level is positive. Saved state
 * lives under two keys derived from the definition ID, one for the level and one for the ability's
 * dictionary. LoadProfile must run before PostLoadProfile, which is what starts the ability after
 * a load.
 */
using UnityEngine;
using MelriLor.Core.Storage;
using MelriLor.Core;
using MelriLor.Localisation;
using Clicker.Core;

public sealed class Artifact : NonCharacterCaster, IWeighted
{
    private ArtifactDefinition m_definition;
    public ArtifactDefinition Definition { get { return m_definition; } }

    /// <summary>
    /// Zero means locked; IsUnlocked, UpdateTime and PostLoadProfile all depend on this.
    /// </summary>
    private int m_level;
    private string m_profileKey;
    private Sprite m_sprite;
    private string m_spriteKey;
    private string m_abilityProfileKey;

    public bool IsUnlocked { get { return m_level > 0; } }
    public override int Level { get { return m_level; } }
    public bool IsMaxLevel { get { return m_level >= Definition.MaxLevel; } }
    public int NextUpgradeCost
    {
        get
        {
            // The cost list is indexed by the current level, so with three entries levels 0 to 2
            // have a cost and level 3 or above returns int.MaxValue.
            if(m_level >= Definition.UpgradeCostPerLevel.Count)
            {
                return int.MaxValue;
            }

            return Definition.UpgradeCostPerLevel[m_level];
        }
    }

    private ISpell m_ability;

    private bool m_ownedByPlayer = true;
    public bool IsOwnedByPlayer { get { return m_ownedByPlayer; } }
    public Sprite Sprite {
        get
        {
            // Sprites backed by a localisation key are translated on first access and cached until
            // OnLocalise clears the cache.
            if(m_sprite == null)
            {
                m_sprite = Singleton<LocalisationImage>.Instance.Translate(m_spriteKey);
            }

            return m_sprite;
        }
    }

    public Artifact(ArtifactDefinition definition, SpellDatabase spellDatabase, SpellEffectDatabase spellEffectDatabase, ArtifactVisualDatabase visualDatabase)
    {
        m_ownedByPlayer = true;
        m_definition = definition;

        m_ability = SpellFactory.CreateFromDefinitionID(this, m_definition.SpellID);
        // For a definition ID "X" the keys become "ART-X" for the level and "ART-X_s" for the
        // ability state.
        m_profileKey = string.Format("ART-{0}", m_definition.ID);
        m_abilityProfileKey = string.Format("{0}_s", m_profileKey);

        if(visualDatabase != null)
        {
            ArtifactVisualDefinition visualDef = visualDatabase.GetDefinitionByStringId(m_definition.ID, false);

            if(visualDef != null)
            {
                // Only key-based sprites subscribe to language changes; a directly assigned sprite
                // is kept as it is and never retranslated.
                if(!string.IsNullOrEmpty(visualDef.SpriteKey))
                {
                    Localisation.OnLanguageChangedEvent += OnLocalise;
                    m_spriteKey = visualDef.SpriteKey;
                    m_sprite = null;
                }
                else
                {
                    m_spriteKey = null;
                    m_sprite = visualDef.Sprite;
                }
            }
            else
            {
                DKCLog.Error("Missing visual definition for " + definition.ID);
            }
        }
    }

    /// <summary>
    /// Used for weighted random selection when picking artifacts to unlock; play count is always
    /// reported as zero.
    /// </summary>
    public int ItemWeight()
    {
        return Definition.UnlockWeight;
    }

    public ushort ItemPlayCount()
    {
        return 0;
    }

    public override Teams Team
    {
        // Artifacts loaded from a remote dungeon have m_ownedByPlayer set to false, so they count
        // as Nemesis.
        get { return m_ownedByPlayer ? Teams.Ally : Teams.Nemesis; }
    }

    private void OnLocalise()
    {
        if (!string.IsNullOrEmpty(m_spriteKey))
        {
            m_sprite = null;
        }
    }

    /// <summary>
    /// Removes the language-change handler the constructor may have added, so the artifact stops
    /// reacting to language changes.
    /// </summary>
    public void Recycle()
    {
        Localisation.OnLanguageChangedEvent -= OnLocalise;
    }

    public void StopAllEffects()
    {
        m_ability.StopAllEffects();
    }

    public float DeterminePowerLevel()
    {
        // Zero while locked; for base 2, level 3 and multiplier 1.5 the result is 9.
        float powerLevel = Definition.BasePowerLevel * m_level * Definition.RelicPowerLevelMultiplier;
        return powerLevel;
    }

    public bool LevelUp()
    {
        if(IsUnlocked && m_level < Definition.MaxLevel)
        {
            // Effects are stopped before the level changes so nothing started at the old level
            // keeps running, then OnTimer restarts the ability and its level multipliers are
            // recomputed for the new level.
            m_ability.StopAllEffects();
            m_level ++;
            m_ability.OnTimer();
            m_ability.RecalculateLevelMultipliers();
            
            return true;
        }

        return false;
    }
    
    public bool Buy()
    {
        // Buying only works from level 0 and always lands on level 1; higher levels come from
        // LevelUp.
        if(!IsUnlocked)
        {
            m_ability.StopAllEffects();

            m_level = 1;
            m_ability.OnTimer();
            return true;
        }

        return false;
    }

    public void ResetArtifact()
    {
        m_level = 0;
        m_ability.StopAllEffects();
    }

    public void UpdateTime(double deltaTime)
    {
        if (IsUnlocked)
        {
            m_ability.UpdateTime(deltaTime);
        }
    }

    public void LoadRemoteDungeonState(AppServer.Relic userStateRelic, int playerLevel)
    {
        // Clearing ownership makes SaveProfile do nothing for this instance, so a viewed remote
        // dungeon never overwrites the player's saved level.
        m_profileKey = null;
        m_ownedByPlayer = false;
        int level = userStateRelic.lvl;

        if (m_ability.Definition.TargetLocation == SpellTargetLocation.PlayersDungeon)
        {
            // Abilities aimed at the player's dungeon are capped at the player's level: relic
            // level 10 with player level 6 gives 6.
            level = Mathf.Min(level, playerLevel);
        }

        m_ability.StopAllEffects();
        m_level = level;
        if (m_level > 0)
        {
            m_ability.OnTimer();
        }
    }

    public void LoadProfile()
    {
        m_ability.StopAllEffects();
        // The ability is not restarted here; PostLoadProfile calls OnTimer once the loaded level
        // is known to be positive.
        m_level = (int)KeyValueStorage.GetValue(m_profileKey, 0);

        DictionaryValue abilityStateData;
        if (KeyValueStorage.TryGetKeyValue<DictionaryValue>(m_abilityProfileKey, out abilityStateData))
        {
            m_ability.LoadProfile(abilityStateData);
        }
    }

    public void PostLoadProfile()
    {
        if (IsUnlocked)
        {
            m_ability.OnTimer();
        }
    }

    public void SaveProfile()
    {
        if (IsOwnedByPlayer)
        {
            KeyValueStorage.SetValue(m_profileKey, m_level);

            if(m_ability.CanSaveProfile())
            {
                // The stored dictionary is emptied and refilled between BulkClear and FinishBulk,
                // so entries from an earlier save do not survive.
                DictionaryValue abilityStateData = KeyValueStorage.GrabDictionary(m_abilityProfileKey);
                abilityStateData.BulkClear();
                m_ability.SaveProfile(abilityStateData);
                abilityStateData.FinishBulk();
            }
        }
    }
}
