/*
 * Draws one day slot of the daily login screen, colouring and filling it from the owning
 * DailyLoginScreen. Initialize must be called with that screen before Populate, since every
 * colour, the icon table and the claim action come from it. Populate compares the slot's
 * zero-based day with the next reward index to choose between the claimed, countdown,
 * ready-to-claim and upcoming layouts. PopulateReward fills the reward visuals, either as a gem
 * amount for special slots or through the CollectionRarityPopulator and the screen's icon table.
 */
using Clicker.Core;


using MelriLor.Core;
using MelriLor.Localisation;
using MelriLor.UI;

using UnityEngine;
using UnityEngine.UI;

public class DailyLoginItem : MonoBehaviour
{
    [SerializeField] LocaliseText m_dayNumberLocalise = null;
    [SerializeField] private Text m_dayNumberText = null;
    [SerializeField] private CollectionRarityPopulator m_rarityPopulater = null;
    [SerializeField] private Image m_backgroundImage = null;
    [SerializeField] private Image m_rewardImage = null;
    [SerializeField] private SmartText m_gemsText = null;
    [SerializeField] private GameObject m_readyToClaimContainer = null;
    [SerializeField] private GameObject m_timerContainer = null;
    [SerializeField] private LocaliseText m_timerText = null;
    [SerializeField] private GameObject m_claimedContainer = null;

    private DailyLoginScreen m_screen;
    /// <summary>
    /// Set the first time this item shows ready-to-claim and never reset, so the impression event
    /// is sent at most once per item instance.
    /// </summary>
    private bool m_ctaImpressionSent;

    public void Initialize(DailyLoginScreen screen)
    {
        m_screen = screen;
    }

    /// <summary>
    /// nextRewardIndex is the day that can be claimed next; every earlier day counts as claimed.
    /// </summary>
    public void Populate(string rewardID, int day, int nextRewardIndex, double timeRemaining, bool special)
    {
        // For example, with nextRewardIndex 3, day 1 is claimed, day 3 is the current slot and day
        // 5 is still upcoming.
        bool isClaimed = nextRewardIndex > day;
        m_dayNumberText.SetColor(isClaimed ? m_screen.BackgroundRewardTitleClaimedTextColor : m_screen.BackgroundRewardTitleUnclaimedTextColor);
        // Days are zero-based here, so day 0 is displayed as 1.
        m_dayNumberLocalise.Parameters = new object[] { day + 1 };
        m_dayNumberLocalise.OnLocalise();

        // Populate specific reward visuals and hide visuals that may have already been shown.
        PopulateReward(rewardID, isClaimed, special);

        // If the chest is being shown and it's within the time when it's active, count this chest as being currently collectable.
        // Otherwise, it may have been collected. Last possibility is that it's not collectable yet.
        if (nextRewardIndex == day)
        {
            // Zero or negative time means the current slot can be claimed now.
            if(timeRemaining > 0)
            {
                m_readyToClaimContainer.Hide();
                m_claimedContainer.Hide();
                m_timerContainer.Show();

                string timerString = timeRemaining.TimeToString();
                m_timerText.Parameters = new object[] { timerString };
                m_timerText.OnLocalise();

                // Special slots keep their own background colour in every state.
                if (special == false)
                {
                    m_backgroundImage.SetColor(m_screen.BackgroundRewardColorTimer);
                }
            }
            else
            {   
                m_claimedContainer.Hide();
                m_timerContainer.Hide();
                m_readyToClaimContainer.Show();

                if (special == false)
                {
                    m_backgroundImage.SetColor(m_screen.BackgroundRewardColorReadyToClaim);
                }

                if (!m_ctaImpressionSent)
                {
                    m_ctaImpressionSent = true;
                    CTAAnalyticGenerator.SendDailyLoginCollectEvent(CTAAnalyticGenerator.CountType.Impression);
                }
            }
        }
        else if(isClaimed == true)
        {
            m_timerContainer.Hide();
            m_readyToClaimContainer.Hide();
            m_claimedContainer.Show();

            if (special == false)
            {
                m_backgroundImage.SetColor(m_screen.BackgroundRewardColorClaimed);
            }
        }
        else
        {
            m_timerContainer.Hide();
            m_readyToClaimContainer.Hide();
            m_claimedContainer.Hide();

            if (special == false)
            {
                m_backgroundImage.SetColor(m_screen.BackgroundRewardColorNormal);
            }
        }
    }

    /// <summary>
    /// Make a copy of the chest definition. Search for the contents, ignoring probabilities.
    /// Depending on found contents, decide on the sprite provided.
    /// </summary>
    public void PopulateReward(string rewardID, bool claimed, bool special)
    {
        ChestDefinition chestDefinition = ManagerCollection.Get<ChestManager>().GetChestDefinition(rewardID);

        // If special then set up and populate the Gems Text.
        if (special)
        { 
            // Special slots show only the reward's minimum premium currency; the rarity populator
            // and the reward image are not touched.
            RewardDefinition reward =  ManagerCollection.Get<RewardManager>().RewardLookup[chestDefinition.RewardID];
            m_gemsText.SetText(string.Format("<img=premium/> {0}", reward.PremiumCurrencyMin));
        }
        else
        {
            // Populate must run first, because the loop below matches on the type and rarity it
            // sets.
            m_rarityPopulater.Populate(chestDefinition);
            m_rarityPopulater.SetMonsterTextColor(claimed ? m_screen.BackgroundRewardRewardClaimedColor : m_screen.BackgroundRewardRewardUnclaimedColor);

            // Loop through the other sprite visual options to get the correct sprite.                                                                          
            for (int i = 0; i < m_screen.RewardImageList.Count; i++)
            {
                DailyLoginScreen.VisualIconMap iconMap = m_screen.RewardImageList[i];
                CollectableType type = iconMap.CollectableType;
                if (type == m_rarityPopulater.PopulatedType)
                {
                    // These types carry no rarity, so a matching type is enough for them.
                    bool hasNoRarity = type == CollectableType.Unknown ||
                        type == CollectableType.PremiumCurrency ||
                        type == CollectableType.RaidKeyCurrency ||
                        type == CollectableType.CashCurrency ||
                        type == CollectableType.MonsterMetal;

                    if (hasNoRarity || iconMap.CollectableRarity == m_rarityPopulater.PopulatedRarity)
                    {
                        // A localised image for the key is used when there is one, with the map's
                        // default sprite as the fallback. The first matching entry wins, and if
                        // none match, the sprite stays unchanged.
                        m_rewardImage.sprite = MelriLor.Core.Singleton<LocalisationImage>.Instance.Translate(iconMap.ImageKey) ?? iconMap.Image;
                        break;
                    }
                }
            }
        }
    }

    public void ClaimButtonPressed()
    {
        // The screen handles the claim itself; the conversion event is sent afterwards.
        m_screen.ClaimButtonPressed();
        CTAAnalyticGenerator.SendDailyLoginCollectEvent(CTAAnalyticGenerator.CountType.Conversion);
    }
}
