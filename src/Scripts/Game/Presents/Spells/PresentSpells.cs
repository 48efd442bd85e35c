/*
 * Runs at most MAX_SPELLS present spells cast by one shared caster, and persists them across
 * sessions. AddSpell creates a spell through SpellFactory, casts it and raises OnSpellStarted;
 * AddTime and UpdateTime advance every active spell, then drop any with no ongoing effects and
 * raise OnSpellEnded for each. SaveProfile writes a spell ID and a state dictionary per slot,
 * LoadProfile rebuilds spells from them without casting, and PostLoadProfile recasts them, so the
 * two loads must run in that order.
 */
using System;
using System.Collections.Generic;
using MelriLor.Core.Storage;

public sealed class PresentSpells
{
    /// <summary>
    /// Empty subclass that gives present spells their own non-character caster.
    /// </summary>
    public class PresentSpellCaster : NonCharacterCaster
    { 
    }

    public event Action OnSpellStarted;
    public event Action OnSpellEnded;

    private PresentSpellCaster m_caster = new PresentSpellCaster();
    public PresentSpellCaster Caster { get { return m_caster; } }

    //-----------------------------------------------------------------------------
    // Spell Handling
    //-----------------------------------------------------------------------------
    private const int MAX_SPELLS = 1;
    /// <summary>
    /// Exposed as the live list; PresentManager checks its Count to block a new IVI choice while a
    /// spell runs.
    /// </summary>
    private List<ISpell> m_activeSpells = new List<ISpell>();
    public List<ISpell> ActiveSpells { get { return m_activeSpells; } }

    //-----------------------------------------------------------------------------
    // Profile Handling
    //-----------------------------------------------------------------------------
    private readonly string m_profileSpellKey = "PresentSpells_SpellID";
    private readonly string m_profileSpellStateKey = "PresentSpells_SpellState";

    /// <summary>
    /// One ID key and one state key per slot, built in the constructor.
    /// </summary>
    private string[] m_profileSpellKeys = new string[MAX_SPELLS];
    private string[] m_profileSpellStateKeys = new string[MAX_SPELLS];

    //************************************************************************************************
    #region Initialisation

    public PresentSpells()
    {
        // With MAX_SPELLS at 1 this produces "PresentSpells_SpellID0" and
        // "PresentSpells_SpellState0".
        for (int i = 0; i < MAX_SPELLS; ++i)
        {
            m_profileSpellKeys[i] = m_profileSpellKey + i.ToString();
        }

        for (int i = 0; i < MAX_SPELLS; ++i)
        {
            m_profileSpellStateKeys[i] = m_profileSpellStateKey + i.ToString();
        }
    }

    #endregion

    //************************************************************************************************
    #region Spell Control

    private struct PresentSpell
    {
        public ISpell Spell;
        public DateTime StartTime;
    }

    /// <summary>
    /// Activate a spell given its definition, present is added to a queue, can only actively cast one spell
    /// </summary>
    /// <returns><c>true</c>, if spell was added, <c>false</c> otherwise.</returns>
    /// <param name="spell">Spell.</param>
    public bool AddSpell(SpellDefinition spell)
    {
        return ActivateSpell(spell);
    }

    private bool ActivateSpell(SpellDefinition spell)
    {
        // Fails when every slot is taken or the factory cannot build the spell; nothing is cast in
        // either case.
        if(m_activeSpells.Count >= MAX_SPELLS)
        {
            return false;
        }

        ISpell newSpell = SpellFactory.CreateFromDefinition(m_caster, spell);
        if (newSpell == null)
        {
            return false;
        }
        newSpell.PlayerCast();
        m_activeSpells.Add(newSpell);
        OnSpellStarted?.Invoke();

        return true;
    }

    public void AddTime(double deltaTime)
    {
        // Give time to the spells
        for (int i = 0; i < m_activeSpells.Count; ++i)
        {
            var spell = m_activeSpells[i];
            spell.AddTime(deltaTime);
        }

        // Removal runs after all spells are advanced and goes backwards so RemoveAt does not skip
        // entries.
        for (int i = m_activeSpells.Count - 1; i >= 0; --i)
        {
            var spell = m_activeSpells[i];
            if (!spell.HasOngoingEffects())
            {
                m_activeSpells.RemoveAt(i);
                OnSpellEnded?.Invoke();
            }
        }
    }

    public void UpdateTime(double deltaTime)
    {
        // Give time to the spells
        for (int i = 0; i < m_activeSpells.Count; ++i)
        {
            var spell = m_activeSpells[i];
            spell.UpdateTime(deltaTime);
        }
        
        // Same advance-then-prune pass as AddTime, using UpdateTime on each spell.
        for (int i = m_activeSpells.Count - 1; i >= 0; --i)
        {
            var spell = m_activeSpells[i];
            if (!spell.HasOngoingEffects())
            {
                m_activeSpells.RemoveAt(i);
                OnSpellEnded?.Invoke();
            }
        }
    }

    #endregion

    //************************************************************************************************
    #region Profile Handling

    public void LoadProfile()
    {
        // A spell ID stored under the unnumbered key is cast at once through ActivateSpell, which
        // also raises OnSpellStarted.
        if (KeyValueStorage.Contains(m_profileSpellKey))
        {
            string spellID = (string)KeyValueStorage.GetValue(m_profileSpellKey, string.Empty);

            if (spellID != string.Empty)
            {
                SpellDefinition spell = ManagerCollection.Get<CharacterManager>().SpellDatabase.GetDefinitionByStringId(spellID, true);

                ActivateSpell(spell);
                // The key is removed so the spell under it is only started by the first load that
                // finds it.
                KeyValueStorage.Remove(m_profileSpellKey);
            }
        }

        for (int i = 0; i < MAX_SPELLS; ++i)
        {
            var storedSpellId = (string)KeyValueStorage.GetValue(m_profileSpellKeys[i], string.Empty);
            if(storedSpellId != string.Empty)
            {
                SpellDefinition spell = ManagerCollection.Get<CharacterManager>().SpellDatabase.GetDefinitionByStringId(storedSpellId, true);
                ISpell newSpell = SpellFactory.CreateFromDefinition(m_caster, spell);
                if (newSpell != null)
                {
                    // Spells restored from slots are added without PlayerCast; PostLoadProfile
                    // recasts them once loading is done.
                    m_activeSpells.Add(newSpell);
                
                    // Set state
                    DictionaryValue spellStateData;
                    // State data is optional; without it the spell keeps the state SpellFactory
                    // gave it.
                    if(KeyValueStorage.TryGetKeyValue<DictionaryValue>(m_profileSpellStateKeys[i], out spellStateData))
                    {
                        newSpell.LoadProfile(spellStateData);
                    }
                }

            }
        }
    }

    public void PostLoadProfile()
    {
        ActivateSpells();
    }

    public void SaveProfile()
    {
        for (int i = 0; i < MAX_SPELLS; ++i)
        {
            // Slots beyond the active count are written as empty so a later load skips them.
            ISpell spell = (i < m_activeSpells.Count) ? m_activeSpells[i] : null;

            // A spell with no ongoing effects is saved as an empty ID and an emptied state
            // dictionary, so it is not restored.
            bool spellIsActive = spell != null && spell.HasOngoingEffects();
            string spellId = spellIsActive ? spell.Definition.ID : string.Empty;
            KeyValueStorage.SetValue(m_profileSpellKeys[i], spellId);

            // The dictionary is emptied before writing so state from an earlier save does not leak
            // into this one.
            DictionaryValue spellData = KeyValueStorage.GrabDictionary(m_profileSpellStateKeys[i]);
            spellData.BulkClear();
            if (spellIsActive)
            {
                spell.SaveProfile(spellData);
            }
            spellData.FinishBulk();
        }
    }
    
    private void ActivateSpells()
    {
        for (int i = 0; i < m_activeSpells.Count; ++i)
        {
            var spell = m_activeSpells[i];
            // Each restored spell is recast and raises OnSpellStarted once.
            spell.Recast();
            OnSpellStarted?.Invoke();
        }
    }
    #endregion

}
