using System;
using UnityEngine;

/// <summary>
/// A monster waiting in the PvP raid's send queue.
/// </summary>
public class PVPMonsterPortrait : PVPClickablePortrait<Character>
{
    [SerializeField]
    private RaiderPickerSlot m_slotComponent = null;

    public override ARaidingPickerSlot<Character> SlotComponent { get { return m_slotComponent; } }

    public Action<PVPMonsterPortrait> Clicked = (PVPMonsterPortrait a) => { };

    public override void SetItem(Character character)
    {
        m_character = character;
        gameObject.SetActive(null != m_character);
        m_slotComponent.gameObject.SetActive(true);
        m_slotComponent.SetItem(character);

        m_triggered = false;
        if (gameObject.activeSelf)
        {
            m_animator.Play("Default", m_animator.GetLayerIndex("Touch"));
            m_animator.SetBool("CTA", true);
        }

        if (null != character)
        {
            m_cooldownTotalSeconds = GetSendNextCooldown(character.Definition.Rarity);
        }
    }

    public override void OnClicked()
    {
        Clicked(this);
    }

    private static float GetSendNextCooldown(Rarity rarity)
    {
        PVPRaidValues values = ManagerCollection.Get<DatabaseManager>().PVPRaidValues;
        switch (rarity)
        {
            case Rarity.Common:
                return values.RadierCooldownSecondsCommon;
            case Rarity.Rare:
                return values.RaiderCooldownSecondsRare;
            default:
                return values.RaiderCooldownSecondsEpic;
        }
    }
}
