/*
 * Shows one spell card in a PVP raid queue slot. SetItem hides the portrait for null, loads the
 * card into its picker slot, clears the triggered flag, restarts the call-to-action animation and
 * takes the send cooldown from the card's definition. Clicks are forwarded to whoever subscribed
 * to Clicked.
 */
using System;

using UnityEngine;

public class PVPSpellCardPortrait : PVPClickablePortrait<SpellCard> {

    [SerializeField] private SpellCardPickerSlot m_slotComponent = null;
    
    
    public override ARaidingPickerSlot<SpellCard> SlotComponent { get { return m_slotComponent; } }

    /// <summary>
    /// Starts as an empty lambda, so OnClicked can invoke it without a null check; listeners attach
    /// with +=.
    /// </summary>
    public Action<PVPSpellCardPortrait> Clicked = ( PVPSpellCardPortrait a ) => { };
    
    public override void SetItem(SpellCard spellCard ) {
        m_character = spellCard;
        gameObject.SetActive( null != m_character );
        m_slotComponent.gameObject.SetActive( true );
        m_slotComponent.SetItem( spellCard );
        
        m_triggered = false;
        if ( gameObject.activeSelf ) {
            m_animator.Play("Default", m_animator.GetLayerIndex("Touch"));
            m_animator.SetBool("CTA", true);
        }

        if ( null != spellCard ) {
            m_cooldownTotalSeconds = spellCard.Definition.GetSendNextCooldown();
        }
    }
    
    public override void OnClicked() {
        Clicked( this );
    }
}
