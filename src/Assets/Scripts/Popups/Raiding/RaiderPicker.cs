/*
 * Lets the player fill a fixed set of raider slots and spell card slots from owned defenders and
 * spell cards. The slots hold the selection: RefreshPicked rebuilds the picked lists from them,
 * re-marks every list item and recalculates the party power text. Item views are pooled and reused
 * by index against the sorted owned lists, and two tabs switch which list is shown. Slot contents
 * are restored from key-value storage in Awake and written back in OnDisable. Selecting an item,
 * from the list or from an info popup, toggles it out of its slot or into the first free one.
 */
using System.Collections;
using System.Collections.Generic;
using MelriLor;
using MelriLor.UI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Pairs a tab state with its active and inactive visuals; ChangeTabState shows one object of the
/// pair and hides the other.
/// </summary>
[System.Serializable]
public class TabGroup
{
    public TabState TabState;
    public GameObject TabActive;
    public GameObject TabDisabled;
}


public class RaiderPicker : MonoBehaviour
{
    /// <summary>
    /// Storage list key for raider slot IDs; spell card slot IDs use a separate key.
    /// </summary>
    private const string PROFILE_KEY = "RaiderPicker";

    [SerializeField]
    private PVPHubPopupNew m_pvpHub;
    [SerializeField]
    private RaiderPickerSlot[] m_slots;
    [SerializeField]
    private SpellCardPickerSlot[] m_spellCardSlots;
    [SerializeField]
    private RectTransform m_raiderContainer;
    [SerializeField]
    private RectTransform m_spellCardContainer;
    [SerializeField]
    private GameObject m_noSpellsText;
    [SerializeField]
    private RaiderPickerItem m_itemTemplate;
    [SerializeField]
    private SpellCardPickerItem m_spellCardTemplate;
    [SerializeField]
    private DKCButton m_continueButton;
    [SerializeField]
    private SmartText m_partyPowerText;
    [SerializeField]
    private List<TabGroup> m_tabs;
    
    /// <summary>
    /// Null until the first ChangeTabState; while it is null, Populate logs an error and leaves
    /// container visibility alone.
    /// </summary>
    private TabGroup m_tabState;
    /// <summary>
    /// Rebuilt from the slots by RefreshPicked, in slot order with empty slots skipped; the
    /// capacity is only an initial size.
    /// </summary>
    private List<Character> m_pickedCharacters = new List<Character>(8);
    private List<SpellCard> m_pickedSpellCards = new List<SpellCard>(8);
    /// <summary>
    /// Pooled list views. Entry i shows the defender at index i of the sorted m_allDefenders, and
    /// the pool only grows.
    /// </summary>
    private List<RaiderPickerItem> m_pickableMonsters = new List<RaiderPickerItem>(60);
    private List<SpellCardPickerItem> m_pickableSpellCards = new List<SpellCardPickerItem>(60);
    private List<SpellCard> m_allSpellCards = new List<SpellCard>();
    private List<Defender> m_allDefenders = new List<Defender>();

    /// <summary>
    /// These flags make the slot click handlers subscribe once, although Populate runs on every
    /// enable and tab change.
    /// </summary>
    private bool m_initialisedSpellSlots = false;
    private bool m_initialisedRaiderSlots = false;

    /// <summary>
    /// Refreshes before returning, and returns the same list instance that later refreshes clear
    /// and refill.
    /// </summary>
    public List<Character> PickedRaiders
    {
        get 
        {
            RefreshPicked();
            return m_pickedCharacters;
        }
    }

    public List<SpellCard> PickedSpellCards
    {
        get 
        {
            RefreshPicked();
            return m_pickedSpellCards;
        }
    }

    void Awake()
    {
        // Slots are restored before the first tab change, since that change calls Populate and
        // marks the restored picks.
        LoadProfile();
        ChangeTabState(TabState.Staff);
    }

    public void OnEnable()
    {
        ManagerCollection.Get<SceneTransitionManager>().ToggleUI(SceneTransitionManager.UIState.ShowNoBars);
        Populate();
    }

    public void OnDisable()
    {
        // The saved slot contents are read back by LoadProfile in the next Awake.
        SaveProfile();
    }

    public void Populate()
    {
        // Items are created or rebound before RefreshPicked, so its pick marks reach every item,
        // including new ones.
        PopulateCharacters();
        PopulateSpellCards();

        RefreshPicked();

        if(m_tabState == null)
        {
            DKCLog.Error("No Tab State assigned");
        }
        else if(m_tabState.TabState == TabState.Staff)
        {
            m_raiderContainer.Show();
            m_spellCardContainer.Hide();
            m_noSpellsText.Hide();

            ManagerCollection.Get<CharacterManager>().MarkAllSeenInCollection();
        }
        else if(m_tabState.TabState == TabState.Spells)
        {
            m_raiderContainer.Hide();

            // With no owned spell cards, the empty-state text shows in place of the list.
            if(m_pickableSpellCards.Count == 0)
            {
                m_noSpellsText.Show();
                m_spellCardContainer.Hide();
            }
            else
            {
                m_noSpellsText.Hide();
                m_spellCardContainer.Show();
            }

            ManagerCollection.Get<SpellCardManager>().MarkAllSeenInCollection();
        }
        else
        {
            DKCLog.Error("Unknown Tab State " + m_tabState.TabState);
        }
        
        // Only picked raiders enable continuing; spell cards alone leave the button disabled.
        m_continueButton.SetState(m_pickedCharacters.Count > 0 ? DKCButton.ButtonStates.Normal : DKCButton.ButtonStates.Disabled);
    }

    private void PopulateSpellCards()
    {
        m_allSpellCards = ManagerCollection.Get<SpellCardManager>().OwnedSpellCards();
        // Sorting with SortSpellCardsGenerally also fixes which pooled item shows which card.
        m_allSpellCards.Sort(SortSpellCardsGenerally);
        for (int i = 0; i < m_allSpellCards.Count; i++)
        {
            SpellCard sc = m_allSpellCards[i];

            SpellCardPickerItem slot = null;
            if (i < m_pickableSpellCards.Count)
            {
                slot = m_pickableSpellCards[i];
            }
            else
            {
                // New items are parented, then given zero local position and unit scale, since
                // SetParent keeps the world transform by default. Events are hooked only here, so
                // reused items aren't subscribed twice.
                slot = Instantiate(m_spellCardTemplate);
                slot.transform.SetParent(m_spellCardContainer);
                slot.transform.localPosition = Vector3.zero;
                slot.transform.localScale = Vector3.one;
                slot.Selected += SelectSpellCard;
                slot.Opened += OpenSpellCard;

                m_pickableSpellCards.Add(slot);
            }

            slot.Initialise(sc);
            slot.MarkPicked(m_pickedSpellCards);
        }

        if (!m_initialisedSpellSlots)
        {
            for (int i = 0; i < m_spellCardSlots.Length; i++)
            {
                m_spellCardSlots[i].SetIndex(i);
                // A click on any spell slot clears it through ClearSlot, using the spell card
                // lists.
                m_spellCardSlots[i].Clicked += (SpellCardPickerSlot slot) => { ClearSlot(slot, m_spellCardSlots, m_pickableSpellCards, m_pickedSpellCards); };
            }
            m_initialisedSpellSlots = true;
        }
    }

    /// <summary>
    /// Sets the visibility of the GameObject behind each component in the list.
    /// </summary>
    private void ToggleSlotsVisibility<T>(List<T> slots, bool visible) where T : Component
    {
        for (var slotIndex = 0; slotIndex < slots.Count; slotIndex++)
        {
            slots[slotIndex].gameObject.SetVisible(visible);
        }
    }
    private void PopulateCharacters()
    {
        m_allDefenders = ManagerCollection.Get<CharacterManager>().GetOwnedDefenders();
        m_allDefenders.Sort(DefenderSelection.SortDefendersGenerally);
        for (int i = 0; i < m_allDefenders.Count; i++)
        {
            Defender defender = m_allDefenders[i];

            RaiderPickerItem slot = null;
            if (i < m_pickableMonsters.Count)
            {
                slot = m_pickableMonsters[i];
            }
            else
            {
                slot = Instantiate(m_itemTemplate);
                slot.transform.SetParent(m_raiderContainer);
                slot.transform.localPosition = Vector3.zero;
                slot.transform.localScale = Vector3.one;
                slot.Selected += SelectRaider;
                slot.Opened += OpenRaider;

                m_pickableMonsters.Add(slot);
            }

            slot.Initialise(defender);
            slot.MarkPicked(m_pickedCharacters);
            slot.gameObject.SetVisible(true);
        }

        // Pooled items beyond the owned count are hidden. For example, with 12 pooled items and 10
        // defenders, items 10 and 11 are hidden.
        for (int i = m_allDefenders.Count; i < m_pickableMonsters.Count; i++)
        {
            m_pickableMonsters[i].gameObject.SetVisible(false);
        }

        if (!m_initialisedRaiderSlots)
        {
            for (int i = 0; i < m_slots.Length; i++)
            {
                m_slots[i].SetIndex(i);
                m_slots[i].Clicked += (RaiderPickerSlot slot) => { ClearSlot(slot, m_slots, m_pickableMonsters, m_pickedCharacters); };
            }
            m_initialisedRaiderSlots = true;
        }
    }
    public void RefreshPicked()
    {
        // Both lists are rebuilt from scratch, so the slots alone decide what counts as picked.
        // For example, raider slots holding A, empty, B give [A, B].
        m_pickedCharacters.Clear();
        m_pickedSpellCards.Clear();

        for (int i = 0; i < m_slots.Length; i++)
        {
            if (m_slots[i].Item != null)
            {
                m_pickedCharacters.Add(m_slots[i].Item);
            }
        }

        for (int i = 0; i < m_pickableMonsters.Count; i++)
        {
            m_pickableMonsters[i].MarkPicked(m_pickedCharacters);
        }

        for (int i = 0; i < m_spellCardSlots.Length; i++)
        {
            if (m_spellCardSlots[i].Item != null)
            {
                m_pickedSpellCards.Add(m_spellCardSlots[i].Item);
            }
        }

        for (int i = 0; i < m_pickableSpellCards.Count; i++)
        {
            m_pickableSpellCards[i].MarkPicked(m_pickedSpellCards);
        }

        // Party power is the raider power plus the spell card power, shown after the power icon
        // tag.
        float attackPower = PowerLevel.CalculateForAttackers(m_pickedCharacters);
        float spellPower = PowerLevel.CalculateForSpellCards(m_pickedSpellCards);
        float totalPower = attackPower + spellPower;

        m_partyPowerText.text = "<img=power_level/> " + totalPower.ToStringStandard();
    }

    public void AutoChoose()
    {
        // Walks the sorted items in order, and the owned-count bound skips hidden pooled items.
        // The count bound reads m_pickedCharacters as it stands, and each candidate not already in
        // that list goes into the first empty slot.
        for (int i = 0; i < m_pickableMonsters.Count && i < m_allDefenders.Count && m_pickedCharacters.Count < m_slots.Length; i++)
        {
            RaiderPickerItem item = m_pickableMonsters[i];
            if (m_pickedCharacters.Contains(item.Item))
            {
                continue;
            }

            for (int j = 0; j < m_slots.Length; j++)
            {
                if (m_slots[j].Item == null)
                {
                    m_slots[j].SetItem(item.Item);
                    break;
                }
            }
        }

        // Spell cards follow the same rule against the spell card slots.
        for (int i = 0; i < m_pickableSpellCards.Count && m_pickedSpellCards.Count < m_spellCardSlots.Length; i++)
        {
            SpellCardPickerItem item = m_pickableSpellCards[i];
            if (m_pickedSpellCards.Contains(item.Item))
            {
                continue;
            }

            for (int j = 0; j < m_spellCardSlots.Length; j++)
            {
                if (m_spellCardSlots[j].Item == null)
                {
                    m_spellCardSlots[j].SetItem(item.Item);
                    break;
                }
            }
        }

        // Populate then rebuilds the picked lists and marks from the filled slots.
        Populate();
    }

    public void Clear()
    {
        // Empties every slot and both picked lists, re-marks the raider items against the now
        // empty list and disables continuing.
        m_pickedCharacters.Clear();
        m_pickedSpellCards.Clear();

        for (int i = 0; i < m_slots.Length; i++)
        {
            m_slots[i].SetItem(null);
        }

        for (int i = 0; i < m_spellCardSlots.Length; i++)
        {
            m_spellCardSlots[i].SetItem(null);
        }

        for (int i = 0; i < m_pickableMonsters.Count; i++)
        {
            m_pickableMonsters[i].MarkPicked(m_pickedCharacters);
        }

        m_continueButton.SetState(m_pickedCharacters.Count > 0 ? DKCButton.ButtonStates.Normal : DKCButton.ButtonStates.Disabled);
    }

    public void OpenRaider(Defender defender)
    {
        //Sfx
        ManagerCollection.Get<SoundManager>().PlaySoundType(SFXAudioKey.MonsterSelectInfoPopup);
        
        //Poke
        var soundManager = ManagerCollection.Get<CollectionSoundManager>();
        soundManager.PlayPokeSound(defender, CollectionAudioKey.Poke);
        
        // The sounds play at once; the info popup loads over later frames in a coroutine.
        StartCoroutine(DisplayDefenderInfo(defender));
    }

    public IEnumerator DisplayDefenderInfo(Defender defender)
    {
        var sceneManager = ManagerCollection.Get<SceneTransitionManager>();
        yield return StartCoroutine(sceneManager.LoadPopupAysnc(PopupType.CollectableInfo));
        var infoPopup = sceneManager.GetCurrentPopup<CollectableInfoPopup>();
        // If the current popup is not a CollectableInfoPopup, nothing more happens.
        if (infoPopup == null)
        {
            yield break;
        }

        if (infoPopup != null)
        {
            // Passes the full sorted list, the current picks and SelectRaider as the callback, so
            // choosing from the popup toggles a slot the same way a list tap does.
            infoPopup.PopulateDefender(m_allDefenders, defender, SelectMenu.RaidSelect, SelectRaider, m_pickedCharacters);
        }
    }

    public void OpenSpellCard(SpellCard spellCard)
    {
        ManagerCollection.Get<SoundManager>().PlaySoundType(SFXAudioKey.MonsterSelectInfoPopup);
        StartCoroutine(DisplaySpellInfo(spellCard));
    }

    public IEnumerator DisplaySpellInfo(SpellCard spellCard)
    {
        var sceneManager = ManagerCollection.Get<SceneTransitionManager>();
        yield return StartCoroutine(sceneManager.LoadPopupAysnc(PopupType.CollectableInfo));
        var infoPopup = sceneManager.GetCurrentPopup<CollectableInfoPopup>();
        if (infoPopup == null)
        {
            yield break;
        }

        if (infoPopup != null)
        {
            // Same as the defender case, with SelectSpellCard as the callback.
            infoPopup.PopulateSpellCard(m_allSpellCards, spellCard, SelectMenu.RaidSelect, SelectSpellCard, m_pickedSpellCards);
        }
    }

    public void SelectRaider(Defender defender)
    {
        Toggle(defender, m_slots);
    }

    public void SelectSpellCard(SpellCard spell)
    {
        Toggle(spell, m_spellCardSlots);
    }

    public void ClearSlot<T, Y>(ARaidingPickerSlot<T> slot, ARaidingPickerSlot<T>[] slots, List<Y> pickables, List<T> picked) where Y : APickerItem<T>
    {
        // Only a filled slot does anything. Toggling its item removes it, since the item is
        // already in a slot, and then every pickable is re-marked against the picked list.
        if (slot.Item != null)
        {
            Toggle(slot.Item, slots);

            for (int i = 0; i < pickables.Count; i++)
            {
                pickables[i].MarkPicked(picked);
            }
        }
    }

    /// <summary>
    /// Removal is tried first, so selecting a picked item unpicks it. Otherwise the item fills the
    /// first empty slot, and with all slots full nothing changes.
    /// </summary>
    private void Toggle<T>(T character, ARaidingPickerSlot<T>[] slots)
    {
        bool result = RemoveFromSlot(character, slots);
        if (!result)
        {
            result = FillSlot(character, slots);
        }

        // The continue state depends on raiders only, even when spell cards are toggled.
        m_continueButton.SetState(m_pickedCharacters.Count > 0 ? DKCButton.ButtonStates.Normal : DKCButton.ButtonStates.Disabled);
    }

    /// <summary>
    /// Fills only the first empty slot, then plays the assign sound and refreshes picks once.
    /// Returns false when no slot is empty.
    /// </summary>
    private bool FillSlot<T>(T character, ARaidingPickerSlot<T>[] slots)
    {
        bool result = false;
        for(int i = 0; i < slots.Length; i++)
        {
            if (slots[i].Item == null)
            {
                result = true;
                slots[i].SetItem(character);
                var soundManager = ManagerCollection.Get<SoundManager>();
                soundManager.PlaySoundType(SFXAudioKey.MonsterSelectAssign);

                RefreshPicked();

                break;
            }
        }
        return result;
    }

    /// <summary>
    /// Clears every slot holding an equal item, not only the first, and refreshes once if any slot
    /// changed. The item must not be null, since Equals is called on it.
    /// </summary>
    private bool RemoveFromSlot<T>(T character, ARaidingPickerSlot<T>[] slots)
    {
        bool result = false;
        for(int i = 0; i < slots.Length; i++)
        {
            if (character.Equals(slots[i].Item))
            {
                result = true;
                slots[i].SetItem(default(T));
            }
        }

        if (result)
        {
            RefreshPicked();
        }

        return result;
    }

    private void SaveProfile()
    {
        MelriLor.Core.Storage.ListValue raidingPartyListValue = MelriLor.Core.Storage.KeyValueStorage.GrabList(PROFILE_KEY);
        MelriLor.Core.Storage.ListValue raidingSpellsListValue = MelriLor.Core.Storage.KeyValueStorage.GrabList("RaiderPicker.SpellCards");
        // Each list is cleared here and refilled below before its FinishBulk call.
        raidingPartyListValue.BulkClear();
        raidingSpellsListValue.BulkClear();

        // One entry per slot, with an empty string for an empty slot, so each ID keeps its slot
        // position.
        for (int i = 0; i < m_slots.Length; i++)
        {
            RaiderPickerSlot slot = m_slots[i];
            raidingPartyListValue.Add(slot.Item == null ? string.Empty : slot.Item.Definition.ID);
            
            
        }
        raidingPartyListValue.FinishBulk();

        for(int i = 0; i < m_spellCardSlots.Length; i++)
        {
            SpellCardPickerSlot slot = m_spellCardSlots[i];
            raidingSpellsListValue.Add(slot.Item == null ? string.Empty : slot.Item.Definition.ID);
        }
        raidingSpellsListValue.FinishBulk();
    }

    private void LoadProfile()
    {
        MelriLor.Core.Storage.ListValue raidersList = MelriLor.Core.Storage.KeyValueStorage.GrabList(PROFILE_KEY);
        MelriLor.Core.Storage.ListValue raiderSpellsList = MelriLor.Core.Storage.KeyValueStorage.GrabList("RaiderPicker.SpellCards");
        // Entry i restores slot i. Entries beyond the slot count are skipped, and an empty ID
        // clears the slot.
        for(int i = 0; i < raidersList.Count; i++)
        {
            if(i >= m_slots.Length)
            {
                continue;
            }
            string id = (string)raidersList[i];
            if(string.IsNullOrEmpty(id))
            {
                m_slots[i].SetItem(null);
            }
            else
            {
                // Non-empty IDs are looked up through the manager, and the result goes into the
                // slot as returned.
                Character character = ManagerCollection.Get<CharacterManager>().GetDefenderByStringId(id);
                m_slots[i].SetItem(character);
            }
        }
        
        for (int i = 0; i < raiderSpellsList.Count; i++)
        {
            if (i >= m_spellCardSlots.Length)
            {
                continue;
            }
            string id = (string)raiderSpellsList[i];
            if (string.IsNullOrEmpty(id))
            {
                m_spellCardSlots[i].SetItem(null);
            }
            else
            {
                SpellCard character = ManagerCollection.Get<SpellCardManager>().GetSpellCardByStringId(id);
                m_spellCardSlots[i].SetItem(character);
            }
        }
    }

    /// <summary>
    /// Reads the cached picked list without refreshing it first.
    /// </summary>
    public bool IsThisCharacterPicked(Character character)
    {
        bool hasBeenPicked = false;
        if (m_pickedCharacters.Contains(character))
        {
            hasBeenPicked = true;
        }

        return hasBeenPicked;
    }

    /// <summary>
    /// True only when no raider slot is empty; with zero slots it is true.
    /// </summary>
    public bool isPickedListFull()
    {
        bool isListFull = true;
        for (int i = 0; i < m_slots.Length; i++)
        {
            if(m_slots[i].Item == null)
            {
                isListFull = false;
            }
        }
        return isListFull;
    }

    /// <summary>
    /// Does nothing when the state is already active; a state with no entry in m_tabs leaves the
    /// current tab unchanged.
    /// </summary>
    private void ChangeTabState(TabState state)
    {
        if (m_tabState != null && m_tabState.TabState == state)
        {
            return;
        }
        for (int i = 0; i < m_tabs.Count; i++)
        {
            if (m_tabs[i].TabState == state)
            {
                if (m_tabState != null)
                {
                    m_tabState.TabActive.Hide();
                    m_tabState.TabDisabled.Show();
                }

                m_tabState = m_tabs[i];
                m_tabState.TabActive.Show();
                m_tabState.TabDisabled.Hide();

                // Repopulates after switching, so container visibility follows the new tab.
                Populate();

                break;
            }
        }
    }

    public void StaffButtonPressed()
    {
        ChangeTabState(TabState.Staff);
    }

    public void SpellsButtonPressed()
    {
        ChangeTabState(TabState.Spells);
    }

    public void BackButtonPressed()
    {
        m_pvpHub.BackPressed();
    }
    
    /// <summary>
    /// Orders by rarity descending, then level descending, then ID in reverse string order. For
    /// example, when a has rarity 3 and b has rarity 1, the result is 1 - 3 = -2, so a sorts first.
    /// </summary>
    public static int SortSpellCardsGenerally(SpellCard a, SpellCard b)
    {
        // Sort by rarity
        var rarityComparison = (int)b.Definition.Rarity - (int)a.Definition.Rarity;
        if (rarityComparison != 0)
        {
            return rarityComparison;
        }
        
        var levelComparison = b.Level - a.Level;
        if (levelComparison != 0)
        {
            return levelComparison;
        }

        return b.Definition.ID.CompareTo(a.Definition.ID);
    }
}
