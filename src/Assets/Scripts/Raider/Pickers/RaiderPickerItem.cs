/*
 * A picker list entry for a Character that drives a monster frame, a "new" badge and a rarity
 * display. Refresh draws the item and, only when it is a Defender, caches it, subscribes to
 * events, updates the badge and fills the rarity. OnEnable and OnDisable subscribe and unsubscribe
 * around the entry's active time. Portrait and check clicks go out through the Opened and Selected
 * callbacks.
 */
using UnityEngine;

public class RaiderPickerItem : APickerItem<Character>
{
    [SerializeField]
    protected MonsterFrameDisplay m_monsterFrameDisplay = null;

    [SerializeField]
    private GameObject m_newBadge = null;

    public System.Action<Defender> Selected;
    public System.Action<Defender> Opened;

    public Defender Defender { get { return m_defender; } }
    private Defender m_defender = null;

    /// <summary>
    /// Set by RegisterEvents and cleared by UnRegisterEvents, so calls from both Refresh and
    /// OnEnable add each handler only once.
    /// </summary>
    private bool m_hasRegisteredEvents = false;

    public override void Refresh()
    {
        if (m_item != null)
        {
            m_monsterFrameDisplay.SetDefender(m_item);
            // Other characters are drawn in the frame but get no badge, events or rarity, and
            // m_defender keeps whatever it held before.
            if(m_item is Defender)
            {
                m_defender = m_item as Defender;
                RegisterEvents();
                UpdateNewBadge();
                m_rarity.Populate(m_defender);
            }
        }
    }

    void OnEnable()
    {
        // Before the first Refresh m_defender is null and this does nothing; after a disable and
        // re-enable it restores the subscriptions and the badge.
        RegisterEvents();
        UpdateNewBadge();
    }

    void OnDisable()
    {
        UnRegisterEvents();
    }

    private void RegisterEvents()
    {
        if(m_defender != null && m_hasRegisteredEvents == false)
        {
            m_defender.NewStatusChanged += UpdateNewBadge;

            CharacterManager characterManager = ManagerCollection.Get<CharacterManager>();
            characterManager.OnDefenderPurchased += RefreshForLevelUp;
            m_hasRegisteredEvents = true;
        }
    }

    private void UnRegisterEvents()
    {
        if(m_defender != null && m_hasRegisteredEvents == true)
        {
            m_defender.NewStatusChanged -= UpdateNewBadge;

            CharacterManager characterManager = ManagerCollection.Get<CharacterManager>();
            characterManager.OnDefenderPurchased -= RefreshForLevelUp;
            m_hasRegisteredEvents = false;
        }
    }

    void UpdateNewBadge()
    {
        if(m_defender != null && m_newBadge != null)
        {
            m_newBadge.SetActive(m_defender.IsNew);

        }
    }

    public void OnPortraitClicked()
    {
        if(Opened != null)
        {
            // Passes null when the item is not a Defender.
            Opened(m_item as Defender);
        }
    }

    public void OnCheckClicked()
    {
        if(Selected != null)
        {
            Selected(m_item as Defender);
        }
    }

    /// <summary>
    /// Both arguments are ignored: a purchase of any defender redraws this entry's frame with its
    /// own defender's current level.
    /// </summary>
    public void RefreshForLevelUp(Defender defender, int amount)
    {
        if (m_monsterFrameDisplay != null && m_defender != null)
        {
            m_monsterFrameDisplay.SetDefender(m_defender, m_defender.Level);
        }
    }
}
