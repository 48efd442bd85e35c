/*
 * Database of character definitions with in-place sorts driven by CharacterSortUtility
 * comparisons.
 */
using System;
using UnityEngine;

public class CharacterDatabase : SerializableDatabase<CharacterDefinition>
{
    public const string ResourcesDataFile = "Data/CharacterDatabase";

    /// <summary>
    /// Each sort replaces the previous order. List.Sort is unstable, so entries that compare equal
    /// may change places.
    /// </summary>
    public void SortByName()
    {
        this.m_definitions.Sort(new Comparison<CharacterDefinition>(CharacterSortUtility.SortByName<CharacterDefinition>));
    }

    public void SortByRarity()
    {
        this.m_definitions.Sort(new Comparison<CharacterDefinition>(CharacterSortUtility.SortByRarity<CharacterDefinition>));
    }

    public void SortByLocation()
    {
        this.m_definitions.Sort(new Comparison<CharacterDefinition>(CharacterSortUtility.SortByLocation<CharacterDefinition>));
    }

    public void SortByType()
    {
        this.m_definitions.Sort(new Comparison<CharacterDefinition>(CharacterSortUtility.SortByType<CharacterDefinition>));
    }
}
