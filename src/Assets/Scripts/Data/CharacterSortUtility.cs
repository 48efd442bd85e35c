using MelriLor.Localisation;

/// <summary>
/// Comparisons ordering character definitions by name, rarity, unlock location or monster type (then by ID).
/// </summary>
public static class CharacterSortUtility
{
    public static int SortByName<T>(T a, T b) where T : CharacterDefinition
    {
        int result = string.Compare(TranslatedName(a), TranslatedName(b), System.StringComparison.CurrentCultureIgnoreCase);
        return result != 0 ? result : SortByID(a, b);
    }

    public static int SortByRarity<T>(T a, T b) where T : CharacterDefinition
    {
        int result = a.Rarity.CompareTo(b.Rarity);
        return result != 0 ? result : SortByID(a, b);
    }

    public static int SortByLocation<T>(T a, T b) where T : CharacterDefinition
    {
        int result = string.CompareOrdinal(a.UnlockLocation ?? string.Empty, b.UnlockLocation ?? string.Empty);
        return result != 0 ? result : SortByID(a, b);
    }

    public static int SortByType<T>(T a, T b) where T : CharacterDefinition
    {
        int result = string.CompareOrdinal(a.MonsterType ?? string.Empty, b.MonsterType ?? string.Empty);
        return result != 0 ? result : SortByID(a, b);
    }

    private static int SortByID(CharacterDefinition a, CharacterDefinition b)
    {
        return string.CompareOrdinal(a.ID ?? string.Empty, b.ID ?? string.Empty);
    }

    private static string TranslatedName(CharacterDefinition definition)
    {
        return Localisation.Instance.Translate(LocalisationStrings.GetCharacterName(definition.ID));
    }
}
