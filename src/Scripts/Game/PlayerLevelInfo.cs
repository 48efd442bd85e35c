/*
 * Wraps one player level definition and the spell created from its spell ID, acting as that
 * spell's caster at the definition's spell level. PlayerLevel activates, ticks and deactivates it,
 * and it persists the spell's state in a dictionary of its own.
 */
using Clicker.Core;
using MelriLor.Core.Storage;

public sealed class PlayerLevelInfo : NonCharacterCaster
{
    private ISpell m_spell;
    private PlayerLevelDefinition m_definition;
    private string m_spellProfileKey;

    public PlayerLevelInfo(PlayerLevelDefinition definition) 
    {
        m_definition = definition;
        m_spell = SpellFactory.CreateFromDefinitionID(this, definition.SpellID);
        // The key joins the definition ID and spell ID, so each level's spell state is stored
        // separately.
        m_spellProfileKey = string.Format("PL-{0}_s{1}", definition.ID, definition.SpellID);
    }

    public int RequiredLevel
    {
        get { return m_definition.PlayerLevel; }
    }

    public int NextLevelCost
    {
        get { return m_definition.NextLevelCost; }
    }

    public string SpellID
    {
        get { return m_definition.SpellID; }
    }

    public ISpell Spell
    {
        get { return m_spell; }
    }

    public override int Level
    {
        get { return m_definition.SpellLevel; }
    }

	#region Spell

    public void Activate()
    {
        // Activation is done by calling the spell's timer hook.
        m_spell.OnTimer();
    }

    public void UpdateTime(double deltaTime)
    {
        m_spell.UpdateTime(deltaTime);
    }

    public void Deactivate()
    {
        m_spell.StopAllEffects();
    }
	#endregion

	#region Profile
    public void SaveProfile()
    {
        // Nothing is written when the spell reports it cannot save.
        if (m_spell.CanSaveProfile())
        {
            DictionaryValue value = KeyValueStorage.GrabDictionary(m_spellProfileKey);
            value.BulkClear();
            m_spell.SaveProfile(value);
            value.FinishBulk();
        }      
    }

    public void LoadProfile()
    {
        DictionaryValue value;
        // The lookup result is not checked; whatever value comes back is passed straight to the
        // spell.
        KeyValueStorage.TryGetKeyValue(m_spellProfileKey, out value);
        m_spell.LoadProfile(value);
    }
	#endregion
}
