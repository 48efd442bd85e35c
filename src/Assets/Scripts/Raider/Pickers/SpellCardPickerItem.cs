/*
 * A picker list entry for a SpellCard that drives a card frame, a "new" badge and a rarity
 * display. Refresh draws the item, caches it, fills the rarity, subscribes to the card's
 * new-status change and to the spell card manager's purchase event, then shows the badge. OnEnable
 * and OnDisable subscribe and unsubscribe around the entry's active time, and a flag keeps each
 * handler attached once. Clicks go out through Opened and Selected.
 */
using UnityEngine;

public class SpellCardPickerItem : APickerItem<SpellCard>
{
    [SerializeField]
    protected SpellCardFrameDisplay m_spellCardFrameDisplay = null;

    [SerializeField]
    private GameObject m_newBadge = null;

    public System.Action<SpellCard> Selected;
    public System.Action<SpellCard> Opened;

    public SpellCard SpellCard { get { return m_spellCard; } }
    private SpellCard m_spellCard = null;

    /// <summary>
    /// Guards against double subscription, since both Refresh and OnEnable call RegisterEvents.
    /// </summary>
    private bool m_hasRegisteredEvents = false;

    public override void Refresh()
    {
        if (m_item != null)
        {
            m_spellCardFrameDisplay.SetSpellCard(m_item);
            if(m_item != null)
            {
                m_spellCard = m_item;
                m_rarity.Populate(m_spellCard);
                RegisterEvents();
                UpdateNewBadge();
            }
        }
    }

    void OnEnable()
    {
        // Does nothing until Refresh has cached a card; after a re-enable it reattaches the
        // handlers and refreshes the badge.
        RegisterEvents();
        UpdateNewBadge();
    }

    void OnDisable()
    {
        UnRegisterEvents();
    }

    private void RegisterEvents()
    {
        if(m_spellCard != null && m_hasRegisteredEvents == false)
        {
            m_spellCard.NewStatusChanged += UpdateNewBadge;

            SpellCardManager spellCardManager = ManagerCollection.Get<SpellCardManager>();
            spellCardManager.OnSpellCardPurchased += RefreshForLevelUp;
            m_hasRegisteredEvents = true;
        }
    }

    private void UnRegisterEvents()
    {
        if(m_spellCard != null && m_hasRegisteredEvents == true)
        {
            m_spellCard.NewStatusChanged -= UpdateNewBadge;

            SpellCardManager spellCardManager = ManagerCollection.Get<SpellCardManager>();
            spellCardManager.OnSpellCardPurchased -= RefreshForLevelUp;
            m_hasRegisteredEvents = false;
        }
    }

    void UpdateNewBadge()
    {
        if(m_spellCard != null && m_newBadge != null)
        {
            m_newBadge.SetActive(m_spellCard.IsNew);

        }
    }

    /// <summary>
    /// Both arguments are ignored: any spell card purchase redraws this entry's frame with its own
    /// card's current level.
    /// </summary>
    public void RefreshForLevelUp(SpellCard spellCard, int amount)
    {
        if (m_spellCardFrameDisplay != null)
        {
            m_spellCardFrameDisplay.SetSpellCard(m_spellCard, m_spellCard.Level);
        }
    }

    public void OnPortraitClicked()
    {
        if(Opened != null)
        {
            Opened(m_item);
        }
    }

    public void OnCheckClicked()
    {
        if(Selected != null)
        {
            Selected(m_item);
        }
    }
}
