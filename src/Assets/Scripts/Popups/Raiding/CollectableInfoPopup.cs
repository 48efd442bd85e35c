using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The card of a monster, trap or spell card, opened from a picker or the store. Steps through the list it was opened
/// with, and offers to pick (or assign) the card shown, or to take it back out, when opened from a picker.
/// </summary>
public class CollectableInfoPopup : Popup
{
    [SerializeField]
    private CollectablePopulator m_collectablePopulator = null;

    [SerializeField]
    private MonsterSkillsDisplay m_skillsDisplay = null;

    [SerializeField]
    private GameObject m_previousButton = null;

    [SerializeField]
    private GameObject m_nextButton = null;

    [SerializeField]
    private GameObject m_selectButton = null;

    [SerializeField]
    private GameObject m_deselectButton = null;

    [SerializeField]
    private GameObject m_levelUpButton = null;

    private readonly List<ICollectable> m_collectables = new List<ICollectable>();
    private int m_index = 0;
    private SelectMenu m_menu;
    private Action<ICollectable> m_onSelect = null;
    private Func<ICollectable, bool> m_isSelected = null;

    private ICollectable Current
    {
        get { return m_index >= 0 && m_index < m_collectables.Count ? m_collectables[m_index] : null; }
    }

    public void PopulateDefender(List<Defender> defenders, Defender defender, SelectMenu menu, Action<Defender> onSelect, List<Character> picked, int environmentIndex = -1, int roomIndex = -1)
    {
        Action<ICollectable> select = null;
        if (onSelect != null)
        {
            select = c => onSelect(c as Defender);
        }

        Setup(defenders, defender, menu, select, c =>
        {
            Defender d = c as Defender;
            if (d == null)
            {
                return false;
            }
            if (picked != null)
            {
                return picked.Contains(d);
            }
            return environmentIndex >= 0 && d.GetActiveEnvironmentIndex() == environmentIndex && d.GetActiveRoomIndex() == roomIndex;
        });
    }

    public void PopulateSpellCard(List<SpellCard> spellCards, SpellCard spellCard, SelectMenu menu, Action<SpellCard> onSelect, List<SpellCard> picked = null)
    {
        Action<ICollectable> select = null;
        if (onSelect != null)
        {
            select = c => onSelect(c as SpellCard);
        }

        Setup(spellCards, spellCard, menu, select, c =>
        {
            SpellCard s = c as SpellCard;
            return s != null && picked != null && picked.Contains(s);
        });
    }

    public void PopulateTrap(List<Trap> traps, Trap trap, SelectMenu menu, Action<Trap> onSelect, int environmentIndex = -1, int roomIndex = -1)
    {
        Action<ICollectable> select = null;
        if (onSelect != null)
        {
            select = c => onSelect(c as Trap);
        }

        Setup(traps, trap, menu, select, c =>
        {
            Trap t = c as Trap;
            return t != null && environmentIndex >= 0 && t.EnvironmentIndex == environmentIndex && t.RoomIndex == roomIndex;
        });
    }

    private void Setup<T>(List<T> list, T current, SelectMenu menu, Action<ICollectable> onSelect, Func<ICollectable, bool> isSelected) where T : class, ICollectable
    {
        m_collectables.Clear();
        if (list != null)
        {
            for (int i = 0; i < list.Count; i++)
            {
                m_collectables.Add(list[i]);
            }
        }

        m_index = m_collectables.IndexOf(current);
        if (m_index < 0 && current != null)
        {
            m_collectables.Insert(0, current);
            m_index = 0;
        }

        m_menu = menu;
        m_onSelect = onSelect;
        m_isSelected = isSelected;

        Refresh();
    }

    //Called By Button
    public void NextPressed()
    {
        if (m_collectables.Count > 1)
        {
            m_index = (m_index + 1) % m_collectables.Count;
            Refresh();
        }
    }

    //Called By Button
    public void PreviousPressed()
    {
        if (m_collectables.Count > 1)
        {
            m_index = (m_index + m_collectables.Count - 1) % m_collectables.Count;
            Refresh();
        }
    }

    //Called By Button: pick (or assign) the card shown, or take it back out
    public void SelectPressed()
    {
        ICollectable current = Current;
        if (current == null || m_onSelect == null)
        {
            return;
        }

        m_onSelect(current);
        Close();
    }

    //Called By Button: levels the card shown up, spending its copies
    public void LevelUpPressed()
    {
        ICollectable current = Current;
        if (CanLevelUp(current))
        {
            current.LevelUp();
            Refresh();
        }
    }

    private static bool CanLevelUp(ICollectable collectable)
    {
        return collectable != null && collectable.IsReadyToLevel;
    }

    private void Refresh()
    {
        ICollectable current = Current;
        if (current == null)
        {
            return;
        }

        if (m_collectablePopulator != null)
        {
            m_collectablePopulator.Populate(current);
        }

        if (m_skillsDisplay != null)
        {
            if (current is Defender)
            {
                m_skillsDisplay.SetDefender(current as Defender);
            }
            else if (current is Trap)
            {
                m_skillsDisplay.SetTrap(current as Trap);
            }
            else if (current is SpellCard)
            {
                m_skillsDisplay.SetSpellCard(current as SpellCard);
            }
        }

        bool canStep = m_collectables.Count > 1;
        if (m_previousButton != null)
        {
            m_previousButton.SetActive(canStep);
        }
        if (m_nextButton != null)
        {
            m_nextButton.SetActive(canStep);
        }

        bool canSelect = m_onSelect != null && m_menu != SelectMenu.FomoStore;
        bool isSelected = canSelect && m_isSelected != null && m_isSelected(current);
        if (m_selectButton != null)
        {
            m_selectButton.SetActive(canSelect && !isSelected);
        }
        if (m_deselectButton != null)
        {
            m_deselectButton.SetActive(canSelect && isSelected);
        }
        if (m_levelUpButton != null)
        {
            m_levelUpButton.SetActive(CanLevelUp(current));
        }
    }
}
