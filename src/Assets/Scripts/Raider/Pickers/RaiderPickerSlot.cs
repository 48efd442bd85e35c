/*
 * A raid slot that shows a Character in a monster frame with rarity, health and, for Defenders,
 * status. RegisterEvents hooks the character's health change to a full Refresh and every defender
 * purchase to a frame-only redraw, and UnRegisterEvents removes both; clicks are forwarded as the
 * slot itself through Clicked.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using MelriLor.Localisation;

public class RaiderPickerSlot : ARaidingPickerSlot<Character>
{
    public Action<RaiderPickerSlot> Clicked;

    [SerializeField]
    private MonsterFrameDisplay m_monsterFrameDisplay = null;

    [SerializeField]
    private MonsterHealthDisplay m_monsterHealth = null;
    [SerializeField]
    private MonsterStatus m_monsterStatus = null;

    public override void RegisterEvents()
    {
        if(m_character != null)
        {
            // Any health change on the slotted character reruns the whole Refresh, not only the
            // health display.
            m_character.HealthChanged += Refresh;

            CharacterManager characterManager = ManagerCollection.Get<CharacterManager>();
            characterManager.OnDefenderPurchased += RefreshLevel;
        }
    }
    public override void UnRegisterEvents()
    {
        if(m_character != null)
        {
            m_character.HealthChanged -= Refresh;

            CharacterManager characterManager = ManagerCollection.Get<CharacterManager>();
            characterManager.OnDefenderPurchased -= RefreshLevel;
        }
    }

    public override void Refresh()
    {
        if (m_character != null)
        {
            // The frame is required here, while the rarity and health displays are optional and
            // skipped when unassigned.
            m_monsterFrameDisplay.SetDefender(m_character);

            if(m_monsterRarity != null)
            {
                m_monsterRarity.SetRarity(m_character.Definition.Rarity);
            }

            if (m_monsterHealth != null)
            {
                m_monsterHealth.SetDefender(m_character);
            }

            // Only Defenders update the status display; for other characters it keeps its previous
            // content.
            if (m_character is Defender)
            {
                m_monsterStatus.SetDefender(m_character as Defender);
            }
        }
    }

    /// <summary>
    /// Both arguments are ignored, so buying any defender redraws this slot's frame from its own
    /// character.
    /// </summary>
    public void RefreshLevel(Defender defender, int amount)
    {
        if(m_character != null)
        {
            if(m_monsterFrameDisplay != null)
            {
                m_monsterFrameDisplay.SetDefender(m_character);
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
