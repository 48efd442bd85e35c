using MelriLor.Localisation;

/// <summary>
/// Keys of the game's things (Get... return a key to translate; GetFull... return translated text) and fixed keys.
/// </summary>
public static class LocalisationStrings
{
    public const string Staff = "COLLECTABLE_TYPE_STAFF";
    public const string Trap = "COLLECTABLE_TYPE_TRAP";
    public const string Spell = "COLLECTABLE_TYPE_SPELL";
    public const string LimitedEdition = "COLLECTABLE_LIMITED_EDITION";
    public const string EarlyAccess = "COLLECTABLE_EARLY_ACCESS";
    public const string TournamentTier = "PVP_TOURNAMENT_TIER";
    public const string Version = "SETTINGS_VERSION";

    public static string GetLocationName(int locationIndex)
    {
        return string.Format("LOCATION_{0}_NAME", locationIndex);
    }

    public static string GetLocationNameNumbered(int locationIndex)
    {
        return string.Format("LOCATION_{0}_NAME_NUMBERED", locationIndex);
    }

    public static string GetRoomName(int locationIndex, int roomIndex)
    {
        return string.Format("ROOM_{0}_{1}_NAME", locationIndex, roomIndex);
    }

    public static string GetCharacterName(string id)
    {
        return "CHARACTER_" + KeyPart(id) + "_NAME";
    }

    public static string GetSpellCardName(string id)
    {
        return "SPELLCARD_" + KeyPart(id) + "_NAME";
    }

    public static string GetTrapName(string id)
    {
        return "TRAP_" + KeyPart(id) + "_NAME";
    }

    public static string GetArtifactName(string id)
    {
        return "RELIC_" + KeyPart(id) + "_NAME";
    }

    public static string GetArtifactDescription(string id)
    {
        return "RELIC_" + KeyPart(id) + "_DESCRIPTION";
    }

    public static string GetRarity(Rarity rarity)
    {
        return "RARITY_" + KeyPart(rarity.ToString());
    }

    public static string GetCollectableName(ICollectable collectable)
    {
        if (collectable is Defender)
        {
            return GetCharacterName(collectable.Id);
        }
        if (collectable is SpellCard)
        {
            return GetSpellCardName(collectable.Id);
        }
        if (collectable is global::Trap)
        {
            return GetTrapName(collectable.Id);
        }
        return collectable != null ? collectable.Id : string.Empty;
    }

    public static string GetCollectableType(ICollectable collectable)
    {
        if (collectable is SpellCard)
        {
            return Spell;
        }
        if (collectable is global::Trap)
        {
            return Trap;
        }
        return Staff;
    }

    public static string GetChestName(ChestType type)
    {
        return "CHEST_" + KeyPart(type.ToString()) + "_NAME";
    }

    public static string GetChestNameFull(ChestType type)
    {
        return "CHEST_" + KeyPart(type.ToString()) + "_NAME_FULL";
    }

    public static string GetFullChestName(ChestDefinition definition)
    {
        if (definition == null)
        {
            return string.Empty;
        }
        return Localisation.Instance.Translate(GetChestNameFull(definition.Type));
    }

    public static string GetFullChestName(Chest chest)
    {
        return chest != null ? GetFullChestName(chest.Definition) : string.Empty;
    }

    public static string GetFullSpellDescription(ISpellCaster caster, SpellDefinition spellDefinition, double durationOverride = -1.0d)
    {
        if (spellDefinition == null)
        {
            return SpellFormatter.GetSpellDescription(caster, null, string.Empty, durationOverride);
        }
        string format = Localisation.Instance.Translate(GetSpellDescriptionKey(spellDefinition));
        return SpellFormatter.GetSpellDescription(caster, spellDefinition, format, durationOverride);
    }

    /// <summary>
    /// The courier's wording of the spell, else its usual description.
    /// </summary>
    public static string GetFullCourierSpellDescription(ISpellCaster caster, SpellDefinition spellDefinition, double durationOverride = -1.0d)
    {
        if (spellDefinition == null)
        {
            return SpellFormatter.GetSpellDescription(caster, null, string.Empty, durationOverride);
        }
        string key = "SPELL_" + KeyPart(spellDefinition.ID) + "_COURIER_DESCRIPTION";
        string format = Localisation.Instance.Translate(key);
        if (format == key)
        {
            format = Localisation.Instance.Translate(GetSpellDescriptionKey(spellDefinition));
        }
        return SpellFormatter.GetSpellDescription(caster, spellDefinition, format, durationOverride);
    }

    private static string GetSpellDescriptionKey(SpellDefinition spellDefinition)
    {
        return "SPELL_" + KeyPart(spellDefinition.ID) + "_DESCRIPTION";
    }

    private static string KeyPart(string id)
    {
        return string.IsNullOrEmpty(id) ? "NONE" : id.Trim().Replace(' ', '_').Replace('-', '_').ToUpperInvariant();
    }
}
