using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps every ongoing spell effect in play and hands out their ids. When an effect ends it is taken off
/// everything it was applied to. Also works out the multipliers the player's effects give beyond their
/// targets: tap damage, wheel and dungeon dollars.
/// </summary>
public class CharacterEffectManager : MonoBehaviour
{
    // Ids start at 1: an effect with id 0 is not ongoing
    private ulong m_nextOngoingEffectId = 1;

    private readonly List<OngoingEffect> m_ongoingEffects = new List<OngoingEffect>();

    public ulong TakeNextOngoingEffectId()
    {
        return m_nextOngoingEffectId++;
    }

    public void AddOngoingEffect(OngoingEffect effect)
    {
        if (effect != null && !m_ongoingEffects.Contains(effect))
        {
            m_ongoingEffects.Add(effect);
        }
    }

    public void RemoveOngoingEffect(OngoingEffect effect)
    {
        if (effect == null || !m_ongoingEffects.Remove(effect))
        {
            return;
        }

        for (int i = 0; i < effect.Targets.Count; i++)
        {
            if (effect.Targets[i] != null)
            {
                effect.Targets[i].ClearOngoingEffect(effect.Id);
            }
        }

        if (effect.InitialTarget != null)
        {
            effect.InitialTarget.ClearOngoingEffect(effect.Id);
        }

        RaidManager raidManager = ManagerCollection.Get<RaidManager>();
        if (raidManager != null)
        {
            raidManager.ClearOngoingEffect(effect.Id);
        }

        SpellVisualsManager visualsManager = ManagerCollection.Get<SpellVisualsManager>();
        if (visualsManager != null)
        {
            visualsManager.End(effect);
        }
    }

    #region Tap damage

    // Tap damage multiplier of the player's effects on the whole dungeon being played in
    public float GlobalTapDamageMultiplier(bool inOwnDungeon)
    {
        float multiplier = 1.0f;
        for (int i = 0; i < m_ongoingEffects.Count; i++)
        {
            OngoingEffect effect = m_ongoingEffects[i];
            if (IsGlobalPlayerEffect(effect, inOwnDungeon) && IsMultiplier(effect, effect.Definition.TapDamageMultiplier))
            {
                multiplier *= effect.LevelledMultiply(effect.Definition.TapDamageMultiplier);
            }
        }
        return multiplier;
    }

    public bool HasGlobalTapDamageMultiplier(bool inOwnDungeon)
    {
        for (int i = 0; i < m_ongoingEffects.Count; i++)
        {
            OngoingEffect effect = m_ongoingEffects[i];
            if (IsGlobalPlayerEffect(effect, inOwnDungeon) && IsMultiplier(effect, effect.Definition.TapDamageMultiplier))
            {
                return true;
            }
        }
        return false;
    }

    // Tap damage multiplier of the effects cast on a room (or on its whole location)
    public float RoomTapDamageMultiplier(int environmentIndex, int roomIndex)
    {
        float multiplier = 1.0f;
        for (int i = 0; i < m_ongoingEffects.Count; i++)
        {
            OngoingEffect effect = m_ongoingEffects[i];
            if (effect.SpellDefinition == null || effect.CastEnvironmentIndex != environmentIndex || !IsMultiplier(effect, effect.Definition.TapDamageMultiplier))
            {
                continue;
            }

            SpellTargetLocation location = effect.SpellDefinition.TargetLocation;
            bool inRoom = (location == SpellTargetLocation.Location)
                || ((location == SpellTargetLocation.Room || location == SpellTargetLocation.TrapZone) && effect.CastRoomIndex == roomIndex);
            if (inRoom)
            {
                multiplier *= effect.LevelledMultiply(effect.Definition.TapDamageMultiplier);
            }
        }
        return multiplier;
    }

    #endregion

    #region Economy

    public double GlobalWheelMultiplier()
    {
        double multiplier = 1.0;
        for (int i = 0; i < m_ongoingEffects.Count; i++)
        {
            OngoingEffect effect = m_ongoingEffects[i];
            if (IsPlayerEffect(effect) && IsMultiplier(effect, effect.Definition.WheelMultiplier))
            {
                multiplier *= effect.LevelledMultiply(effect.Definition.WheelMultiplier);
            }
        }
        return multiplier;
    }

    public double GlobalDungeonDollarsPrestigeMultiplier()
    {
        double multiplier = 1.0;
        for (int i = 0; i < m_ongoingEffects.Count; i++)
        {
            OngoingEffect effect = m_ongoingEffects[i];
            if (IsPlayerEffect(effect) && IsMultiplier(effect, effect.Definition.DungeonDollarPrestigeMultiplier))
            {
                multiplier *= effect.LevelledMultiply(effect.Definition.DungeonDollarPrestigeMultiplier);
            }
        }
        return multiplier;
    }

    // Extra dungeon dollars per raid won: PvP raids count the effects on the enemy's dungeon,
    // audits the effects on the player's dungeon, both count the global ones.
    public double GlobalDungeonDollarsAddOn(bool pvp)
    {
        double addOn = 0.0;
        for (int i = 0; i < m_ongoingEffects.Count; i++)
        {
            OngoingEffect effect = m_ongoingEffects[i];
            if (!IsPlayerEffect(effect) || !IsMultiplier(effect, effect.Definition.DungeonDollarBonusIncrease))
            {
                continue;
            }

            SpellTargetLocation location = effect.SpellDefinition != null ? effect.SpellDefinition.TargetLocation : SpellTargetLocation.Global;
            if ((pvp && location != SpellTargetLocation.PlayersDungeon) || (!pvp && location != SpellTargetLocation.EnemyDungeon))
            {
                addOn += effect.LevelledMultiply(effect.Definition.DungeonDollarBonusIncrease);
            }
        }
        return addOn;
    }

    #endregion

    private static bool IsMultiplier(OngoingEffect effect, float value)
    {
        return effect.Definition != null && SpellHelper.IsValidMultiplier(value);
    }

    private static bool IsPlayerEffect(OngoingEffect effect)
    {
        return effect.Caster != null && effect.Caster.Team == Teams.Player;
    }

    // A power-up of the player's side on a whole dungeon: their own when defending, the enemy's when attacking
    private static bool IsGlobalPlayerEffect(OngoingEffect effect, bool inOwnDungeon)
    {
        if (!IsPlayerEffect(effect) || effect.SpellDefinition == null)
        {
            return false;
        }

        switch (effect.SpellDefinition.TargetLocation)
        {
            case SpellTargetLocation.Global:
                return true;
            case SpellTargetLocation.PlayersDungeon:
                return inOwnDungeon;
            case SpellTargetLocation.EnemyDungeon:
                return !inOwnDungeon;
            default:
                return false;
        }
    }
}
