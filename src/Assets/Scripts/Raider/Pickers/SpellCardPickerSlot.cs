/*
 * A raid slot that shows a SpellCard in a card frame with its rarity. RegisterEvents hooks every
 * spell card purchase to a frame redraw at the card's current level, and UnRegisterEvents removes
 * it; clicks are forwarded as the slot itself through Clicked.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using MelriLor.Localisation;

public class SpellCardPickerSlot : ARaidingPickerSlot<SpellCard>
{
    public Action<SpellCardPickerSlot> Clicked;

    [SerializeField]
    private SpellCardFrameDisplay m_frameDisplay = null;

    public override void RegisterEvents()
    {
        if(m_character != null)
        {
            SpellCardManager spellCardManager = ManagerCollection.Get<SpellCardManager>();
            spellCardManager.OnSpellCardPurchased += RefreshForLevelUp;
        }
    }

    public override void UnRegisterEvents()
    {
        if (m_character != null)
        {
            SpellCardManager spellCardManager = ManagerCollection.Get<SpellCardManager>();
            spellCardManager.OnSpellCardPurchased -= RefreshForLevelUp;
        }
    }

    /// <summary>
    /// Both arguments are ignored; any purchase redraws the slot's own card with its level passed
    /// in.
    /// </summary>
    public void RefreshForLevelUp(SpellCard spellCard, int amount)
    {
        if(m_frameDisplay != null && m_character != null)
        {
            m_frameDisplay.SetSpellCard(m_character, m_character.Level);
        }
    }

    public override void Refresh()
    {
        if (m_character != null)
        {
            // Uses the overload without a level, whereas purchase redraws pass the card's Level.
            m_frameDisplay.SetSpellCard(m_character);

            if(m_monsterRarity != null)
            {
                m_monsterRarity.SetRarity(m_character.Definition.Rarity);
            }
        }
    }

    public override void OnClicked()
    {
        if(Clicked != null)
        {
            Clicked(this);
        }
    }
}
