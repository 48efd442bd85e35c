using System.Collections.Generic;

/// <summary>
/// Works out power levels: of a defense setup (its defenders and traps, plus the relics of the dungeon's owner),
/// of the player's dungeon, and of a raiding party's monsters and spell cards.
/// </summary>
public static class PowerLevel
{
    public static float CalculateForSetup(DefenseSetupType setupType, Character.Side side)
    {
        DefenseSetup setup = ManagerCollection.Get<DefenseSetupManager>().GetDefenseSetup(setupType);
        float powerLevel = setup != null ? setup.CalculatePowerLevel(side) : 0.0f;

        ArtifactManager artifactManager = ManagerCollection.Get<ArtifactManager>();
        if (artifactManager != null)
        {
            powerLevel += setupType == DefenseSetupType.OpponentPvPDefense ? artifactManager.CalculateOpponentRelicPowerLevel() : artifactManager.CalculateRelicPowerLevel();
        }
        return powerLevel;
    }

    // The player's own dungeon, as it stands against audits
    public static float CalculateForDungeon()
    {
        return CalculateForSetup(DefenseSetupType.OwnAuditDefense, Character.Side.Defense);
    }

    public static float CalculateForAttackers(List<Character> attackers)
    {
        float powerLevel = 0.0f;
        for (int i = 0; i < attackers.Count; i++)
        {
            if (attackers[i] != null)
            {
                powerLevel += attackers[i].DeterminePowerLevel(Character.Side.Attack);
            }
        }
        return powerLevel;
    }

    public static float CalculateForSpellCards(List<SpellCard> spellCards)
    {
        float powerLevel = 0.0f;
        for (int i = 0; i < spellCards.Count; i++)
        {
            if (spellCards[i] != null)
            {
                powerLevel += spellCards[i].DeterminePowerLevel();
            }
        }
        return powerLevel;
    }
}
