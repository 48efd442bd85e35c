/*
 * Drives the raid chest shop panel every frame from RaidChestManager state. It shows either the
 * available chest or the sold-out container, rebuilds chest visuals only when the current chest
 * changes, and sets the buy button for the timer, affordable and unaffordable cases. Pressing buy
 * opens a chest info popup, which calls back into PurchaseChest when a purchase is offered.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MelriLor;

public class RaidChestPopulator : MonoBehaviour
{
    //serialized
    [SerializeField]
    DKCButton m_buyButton;
    [SerializeField]
    Text m_timerText;
    [SerializeField]
    Text m_nameText;
    [SerializeField]
    ChestImagePopulator m_chestPopulator;
    [SerializeField]
    GameObject m_chestAvailableContainer;
    [SerializeField]
    GameObject m_noMoreChestsContainer;

    //Private system
    RaidChestManager m_raidChestManager;
    double m_secondsRemaining;
    Chest m_chest;
    /// <summary>
    /// Filled once in Awake from child components; each is initialised with the chest definition
    /// whenever the chest changes.
    /// </summary>
    List<MonsterChestRarity> m_chestRaritys = new List<MonsterChestRarity>();

    private void Awake()
    {
        m_raidChestManager = ManagerCollection.Get<RaidChestManager>();
        GetComponentsInChildren(m_chestRaritys);
        // Refresh first runs here in Awake, before Start asks the manager to check for an event
        // change.
        Refresh();
    }

    private void Start()
    {
        m_raidChestManager.CheckForEventChange();
    }

    private void Update()
    {
        Refresh();
    }

    void Refresh()
    {
        bool showChest = !m_raidChestManager.HasPurchasedAllChests;
        m_chestAvailableContainer.SetActive(showChest);
        m_noMoreChestsContainer.SetActive(!showChest);
        if(!showChest)
        {
            return;
        }
        Chest chest = m_raidChestManager.CurrentChest;
        // Reference comparison, so the button text, image, name colour and rarity views are
        // rebuilt only for a new chest, not every frame.
        if(m_chest != chest)
        {
            m_chest = chest;
            m_buyButton.SetText("<img=attack_key/> " + m_chest.Definition.PurchaseCost.CurrencyToString(0));
            m_chestPopulator.SetChest(m_chest.Definition.Type);
            Color color = ManagerCollection.Get<ChestManager>().Visuals.GetColourForChestType(m_chest.Definition.Type);
            m_nameText.text = LocalisationStrings.GetFullChestName(m_chest);
            m_nameText.color = color;
            for(int i = 0; i < m_chestRaritys.Count; i++)
            {
                m_chestRaritys[i].Initialise(m_chest.Definition);
            }
        }
        if(m_raidChestManager.IsTimerActive)
        {
            m_buyButton.SetState(DKCButton.ButtonStates.Disabled);
            m_buyButton.gameObject.SetActive(true);
            //timer active
            if(m_secondsRemaining != m_raidChestManager.TimeRemaining)
            {
                // The text is rewritten only when the remaining time differs from the last shown
                // value.
                m_secondsRemaining = m_raidChestManager.TimeRemaining;
                m_timerText.SetText(m_secondsRemaining.TimeToString());
            }
        }
        else if(m_raidChestManager.CanAffordPurchase())
        {
            //sufficient currency
            m_buyButton.SetState(DKCButton.ButtonStates.CTA);
        }
        else
        {
            //can't afford
            m_buyButton.SetState(DKCButton.ButtonStates.Normal);
        }
    }

    public void _PurchaseButtonPressed()
    {
        // Checks for an event change first, so the popup reads CurrentChest after that check.
        m_raidChestManager.CheckForEventChange();
        if (m_raidChestManager.IsTimerActive)
        {
            // While the timer runs, the popup opens without a purchase option.
            ChestInfoPopup.ShowPopup(this, m_raidChestManager.CurrentChest);
        }
        else
        {
            ChestInfoPopup.ShowPopup(this, m_raidChestManager.CurrentChest, ChestInfoDisplayType.PurchaseWithKeys, PurchaseChest);
        }
    }

    public void PurchaseChest()
    {
        // Affordability is checked again at purchase time; if the player can't afford it, the
        // not-enough-keys popup shows instead.
        if (m_raidChestManager.CanAffordPurchase())
        {
            StartCoroutine(m_raidChestManager.PurchaseChestRoutine(m_raidChestManager.CurrentChest));
        }
        else
        {
            SceneTransitionManager scene = ManagerCollection.Get<SceneTransitionManager>();
            scene.ShowPopup(PopupType.NotEnoughRaidKeys);
        }
    }
}
