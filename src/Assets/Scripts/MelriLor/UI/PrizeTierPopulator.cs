/*
 * Fills one prize-tier row of a leaderboard event: the tier name and text, the final-reward
 * chest's icon and rarities, the daily-reward currency amounts, and an event collectable taken
 * from the reward event that matches this tier. Populate builds all of this from its arguments. It
 * keeps the final reward and the chosen collectable, which OnChestPressed later uses to open a
 * chest info popup. ShowSpinner and Populate switch the row between its loading state and its
 * populated state.
 */
using UnityEngine.Serialization;
using MelriLor.Localisation;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class PrizeTierPopulator : MonoBehaviour
{
    [SerializeField]
    private LocaliseText m_tierNameText = null;

    [SerializeField]
    private Text m_tierText = null;

    [SerializeField]
    private Image m_tierIcon = null;

    [SerializeField]
    private GameObject m_spinner = null;

    [SerializeField]
    private GameObject m_populatedState = null;

    /// <summary>
    /// FormerlySerializedAs lets values saved under the old field name load into this field, so
    /// scene and prefab references survive the rename.
    /// </summary>
    [SerializeField]
    [FormerlySerializedAs("m_currentTierFlag")]
    private GameObject m_currentTierImage = null;

    /// <summary>
    /// When true, the icon uses the chest type's small sprite; otherwise it uses the closed sprite.
    /// </summary>
    [SerializeField]
    private bool m_useSmallTierImage = false;

    [SerializeField]
    private CollectablePopulator m_collectablePopulator = null;

    /// <summary>
    /// Each entry is initialised from the final chest's definition when a chest is made, and hidden
    /// when none is made.
    /// </summary>
    [SerializeField]
    private MonsterChestRarity[] m_rarities = null;

    [SerializeField]
    private GameObject m_dailyRewardContainer = null;

    [SerializeField]
    private Text m_softCurrenctText = null;

    [SerializeField]
    private GameObject m_softCurrenctContainer = null;

    [SerializeField]
    private Text m_premCurrenctText = null;

    [SerializeField]
    private GameObject m_premCurrenctContainer = null;

    [SerializeField]
    private Text m_keysCurrenctText = null;

    [SerializeField]
    private GameObject m_keysCurrenctContainer = null;

    [SerializeField]
    private Text m_poisonCurrenctText = null;

    [SerializeField]
    private GameObject m_poisonCurrenctContainer = null;

    /// <summary>
    /// These are kept from the last Populate call. OnChestPressed reads the final reward and the
    /// collectable, so Populate must already have run with a non-null tier.
    /// </summary>
    private LeaderboardTier m_tier = null;
    private ICollectable m_collectable = null;
    private LeaderboardDailyReward m_finalReward = null;

    /// <summary>
    /// eventData is scanned for an event whose tier data names this tier and has an event card.
    /// dailyReward is optional, and when it is null the daily reward section is hidden.
    /// </summary>
    public virtual void Populate(LeaderboardTier tier, LeaderboardDailyReward finalReward, List<LimitedTimeOfferFactory.LeaderboardReward> eventData, LeaderboardDailyReward dailyReward = null)
    {
        // A null tier returns before anything changes, so the row keeps its previous contents and
        // its loading state.
        if (tier == null)
            return;

        m_tier = tier;
        m_finalReward = finalReward;

        // This undoes ShowSpinner. Either object may be unassigned, so each is checked before use.
        if (m_spinner != null)
        {
            m_spinner.SetActive(false);
        }

        if (m_populatedState != null)
        {
            m_populatedState.SetActive(true);
        }

        if (m_tierNameText != null)
        {
            // The tier number is set as the format parameter before the key, and OnLocalise then
            // redraws the text using both.
            m_tierNameText.Parameters = new object[] { m_tier.Tier };
            m_tierNameText.SetKey(LocalisationStrings.TournamentTier);
            m_tierNameText.OnLocalise();
        }

        if (m_tierText != null)
        {
            LeaderboardEntryPopulator.PopulateTierText(tier, m_tierText, false);
        }

        ChestManager chestManager = ManagerCollection.Get<ChestManager>();
        // MakeChest may return null. The icon, the rarities and the collectable below all depend
        // on a chest, and with no chest the icon is left in whatever state it had.
        var chest = chestManager.MakeChest(finalReward.ChestID);
        if (m_tierIcon != null && chest != null)
        {
            m_tierIcon.Show();
            if (m_useSmallTierImage)
            {
                m_tierIcon.sprite = chestManager.Visuals.GetSmallSpriteForChestType(chest.Definition.Type);
            }
            else
            {
                m_tierIcon.sprite = chestManager.Visuals.GetClosedSpriteForChestType(chest.Definition.Type);
            }
        }

        if (chest != null)
        {
            for (int i = 0; i < m_rarities.Length; i++)
            {
                m_rarities[i].Initialise(chest.Definition);
            }
        }
        else
        {
            for (int i = 0; i < m_rarities.Length; i++)
            {
                m_rarities[i].Hide();
            }
        }

        // The break leaves only the inner loop, so the outer loop keeps going. If several events
        // match this tier, the last matching one in eventData is kept.
        LimitedTimeOfferFactory.LeaderboardReward rewardRef = null;
        for (int i = 0; i < eventData.Count; i++)
        {
            LimitedTimeOfferFactory.LeaderboardReward rewardEvent = eventData[i];
            for (int j = 0; j < rewardEvent.RewardTierData.Count; j++)
            {
                LimitedTimeOfferDefinition.RewardTierData tierData = rewardEvent.RewardTierData[j];

                if (tierData.TopEmployeeTier == m_tier.Tier && tierData.HasEventCard == true)
                {
                    rewardRef = rewardEvent;
                    break;
                }
            }
        }

        // The daily section is shown exactly when a daily reward was passed in.
        m_dailyRewardContainer.SetActive(dailyReward != null);

        if (dailyReward != null)
        {
            var dailyChestDef = chestManager.GetChestDefinition(dailyReward.ChestID);
            var dailyChestReward = ManagerCollection.Get<RewardManager>().FindReward(dailyChestDef.RewardID);

            // Each currency container is shown only when its minimum amount is above zero, but its
            // text is set either way. For example, a reward with SoftCurrencyMin 0 and
            // PremiumCurrencyMin 50 shows only the premium amount.
            m_softCurrenctContainer.gameObject.SetActive(dailyChestReward.SoftCurrencyMin > 0);
            m_softCurrenctText.SetText(NumberFormatterExtensions.CurrencyToString(dailyChestReward.SoftCurrencyMin, 2, true));

            m_premCurrenctContainer.gameObject.SetActive(dailyChestReward.PremiumCurrencyMin > 0);
            m_premCurrenctText.SetText(NumberFormatterExtensions.CurrencyToString(dailyChestReward.PremiumCurrencyMin, 0, true));

            m_keysCurrenctContainer.gameObject.SetActive(dailyChestReward.RaidKeysCurrencyMin > 0);
            m_keysCurrenctText.SetText(NumberFormatterExtensions.CurrencyToString(dailyChestReward.RaidKeysCurrencyMin, 0, true));

            m_poisonCurrenctContainer.gameObject.SetActive(dailyChestReward.PoisonCurrencyMin > 0);
            m_poisonCurrenctText.SetText(NumberFormatterExtensions.CurrencyToString(dailyChestReward.PoisonCurrencyMin, 0, true));
        }

        // A collectable is looked up only when an event matched and a chest exists. In every type
        // case, the chest's reward definition must hold an event option for this ID and rarity
        // with both duplicate bounds at zero or more. A missing option, or one with MinDuplicates
        // -1, clears the collectable so none is shown.
        ICollectable collectable = null;
        if (rewardRef != null && chest != null)
        {
            var id = rewardRef.RewardID;
            RewardDefinition chestReward = null;
            RewardDefinition.CharacterRewardOption rewardOption = null;
            switch (rewardRef.RewardType)
            {
                case LimitedTimeOfferDefinition.LimitedTimeOfferType.Monster:
                    collectable = ManagerCollection.Get<CharacterManager>().GetCollectableById(id);
                    chestReward = ManagerCollection.Get<RewardManager>().FindReward(chest.Definition.RewardID);
                    rewardOption = chestReward.GetEventCharacterRewardOption(id, collectable.Rarity);
                    if(rewardOption == null || rewardOption.MinDuplicates < 0 || rewardOption.MaxDuplicates < 0)
                    {
                        collectable = null;
                    }
                    break;
                case LimitedTimeOfferDefinition.LimitedTimeOfferType.Trap:
                    collectable = ManagerCollection.Get<TrapManager>().GetCollectableById(id);
                    chestReward = ManagerCollection.Get<RewardManager>().FindReward(chest.Definition.RewardID);
                    rewardOption = chestReward.GetEventCharacterRewardOption(id, collectable.Rarity);
                    if (rewardOption == null || rewardOption.MinDuplicates < 0 || rewardOption.MaxDuplicates < 0)
                    {
                        collectable = null;
                    }
                    break;
                case LimitedTimeOfferDefinition.LimitedTimeOfferType.SpellCard:
                    collectable = ManagerCollection.Get<SpellCardManager>().GetCollectableById(id);
                    chestReward = ManagerCollection.Get<RewardManager>().FindReward(chest.Definition.RewardID);
                    rewardOption = chestReward.GetEventCharacterRewardOption(id, collectable.Rarity);
                    if (rewardOption == null || rewardOption.MinDuplicates < 0 || rewardOption.MaxDuplicates < 0)
                    {
                        collectable = null;
                    }
                    break;
                default:
                    // An unhandled reward type is logged and leaves the collectable null.
                    DKCLog.Error("Unknown Type for LTO Offer {0}", rewardRef.RewardType.ToString());
                    break;
            }
        }

        // Stored so that OnChestPressed passes the same collectable to the chest info popup.
        m_collectable = collectable;

        // The collectable view is hidden when nothing qualified; otherwise it is shown and filled.
        if (m_collectable == null)
        {
            m_collectablePopulator.SetVisible(false);
        }
        else
        {
            m_collectablePopulator.SetVisible(true);
            m_collectablePopulator.Populate(m_collectable);
        }

    }

    /// <summary>
    /// Toggles the marker for the player's current tier. The pay grades tab calls this for each row
    /// after Populate.
    /// </summary>
    public void SetCurrentTier(bool value)
    {
        m_currentTierImage.SetActive(value);
    }

    /// <summary>
    /// Puts the row into its loading state, the reverse of the switch at the start of Populate.
    /// </summary>
    public void ShowSpinner()
    {
        if (m_spinner != null)
        {
            m_spinner.SetActive(true);
        }

        if (m_populatedState != null)
        {
            m_populatedState.SetActive(false);
        }
    }

    /// <summary>
    /// Each press makes a fresh chest from the stored final reward's ID and shows it info-only,
    /// together with the collectable chosen in Populate, which may be null.
    /// </summary>
    public void OnChestPressed()
    {
        string chestID = m_finalReward.ChestID;
        Chest chest = ManagerCollection.Get<ChestManager>().MakeChest(chestID);
        ChestInfoPopup.ShowPopup(this, chest, ChestInfoDisplayType.InfoOnly, null, m_collectable);
    }
}
