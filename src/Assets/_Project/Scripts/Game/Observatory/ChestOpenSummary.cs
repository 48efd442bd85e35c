/*
 * Builds the reward summary shown after rewards are claimed, in one of two layouts. Initialise
 * fills the main collection and currency sections, plus an optional leaderboard daily-reward
 * header. InitialiseFromClaimAll fills the customer-service section and a monthly card payout row.
 * Both walk the reward list once: rewards with a CharacterReward become instantiated card cells up
 * to a cap, the rest set the matching currency line, and each reward raises a running highest
 * SoundType. After the walk each method toggles section parents from the counts and calls
 * PlayRewardSound, which needs the SoundManager that each initialiser fetches first.
 */
using System.Collections.Generic;
using MelriLor.Localisation;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Most serialized references are used without null checks, so they must be assigned in the
/// inspector; only m_raidKeyCurrencyText and m_poisonCurrencyText are tested before use.
/// </summary>
public class ChestOpenSummary : MonoBehaviour
{
    /// <summary>
    /// Header for the leaderboard daily reward; Initialise shows it only when a daily reward is
    /// passed.
    /// </summary>
    [SerializeField, Header("Daily Rewards")] private GameObject m_dailyRewardParent;
    [SerializeField] private LocaliseText m_summaryText;
    [SerializeField] private Text m_tierText;
    [SerializeField] private MelriLor.UI.SmartText m_rankText;

    /// <summary>
    /// Collection section for Initialise; InitialiseFromClaimAll places its cells in
    /// m_csCollectionGridParent instead, but still clones them from the three templates below.
    /// </summary>
    [SerializeField, Header("Collections")] private GameObject m_collectionTitle;
    [SerializeField] private GameObject m_collectionParent;
    [SerializeField] private GameObject m_collectionGridParent;
    /// <summary>
    /// Templates are cloned once per shown collection reward, and each clone is parented under
    /// whichever grid the calling initialiser uses.
    /// </summary>
    [SerializeField] private ChestOpenSpellCard m_spellCardTemplate;
    [SerializeField] private ChestOpenMonster m_monsterTemplate;
    [SerializeField] private ChestOpenTrap m_trapTemplate;

    /// <summary>
    /// Currency lines for Initialise; each container is shown only when a reward of its type is
    /// present.
    /// </summary>
    [SerializeField, Header("Currency")] private GameObject m_currencyTitle;
    [SerializeField] private GameObject m_currencyParent;
    [SerializeField] private GameObject m_premiumCurrencyContainer;
    [SerializeField] private MelriLor.UI.SmartText m_premiumCurrencyText;
    [SerializeField] private GameObject m_softCurrencyContainer;
    [SerializeField] private MelriLor.UI.SmartText m_softCurrencyText;
    [SerializeField] private GameObject m_prestigeCurrencyContainer;
    [SerializeField] private MelriLor.UI.SmartText m_prestigeCurrencyText;
    [SerializeField] private GameObject m_raidKeyCurrencyContainer;
    [SerializeField] private MelriLor.UI.SmartText m_raidKeyCurrencyText;
    [SerializeField] private GameObject m_poisonCurrencyContainer;
    [SerializeField] private MelriLor.UI.SmartText m_poisonCurrencyText;

    /// <summary>
    /// Monthly card row for InitialiseFromClaimAll: m_monthlyCardDays gets the day count and
    /// m_monthlyCardAmount the summed premium payout.
    /// </summary>
    [SerializeField, Header("Inbox Messages")] private GameObject m_monthlyCardRewardParent;
    [SerializeField] private MelriLor.UI.SmartText m_monthlyCardAmount;
    [SerializeField] private Text m_monthlyCardDays;

    /// <summary>
    /// Customer-service section used by InitialiseFromClaimAll; it is shown only when that method
    /// counts at least one collection or currency reward.
    /// </summary>
    [SerializeField] private GameObject m_customerServiceParent;
    [SerializeField] private GameObject m_csCollectionGridParent;
    [SerializeField] private GameObject m_csCurrencyParent;

    [SerializeField] private GameObject m_csSoftCurrencyContainer;
    [SerializeField] private MelriLor.UI.SmartText m_csSoftCurrencyText;
    [SerializeField] private GameObject m_csPremiumCurrencyContainer;
    [SerializeField] private MelriLor.UI.SmartText m_csPremiumCurrencyText;
    [SerializeField] private GameObject m_csPrestigeCurrencyContainer;
    [SerializeField] private MelriLor.UI.SmartText m_csPrestigeCurrencyText;
    [SerializeField] private GameObject m_csRaidKeyCurrencyContainer;
    [SerializeField] private MelriLor.UI.SmartText m_csRaidKeyCurrencyText;
    [SerializeField] private GameObject m_csPoisonCurrencyContainer;
    [SerializeField] private MelriLor.UI.SmartText m_csPoisonCurrencyText;

    /// <summary>
    /// Fetched at the start of each initialiser and used by PlayRewardSound, so no sound can play
    /// before an initialiser has run.
    /// </summary>
    private SoundManager m_soundManager;

    /// <summary>
    /// Cap on collection cards in Initialise only; InitialiseFromClaimAll uses its own limit of 3.
    /// With the default 6, a seventh and any later collection reward is skipped.
    /// </summary>
    public int MaxDisplayCards = 6;

    /// <summary>
    /// Declaration order is the sound priority: each reward raises the running value with a &lt;
    /// comparison, so the latest-declared type seen wins. For example, a character plus a soft
    /// currency reward yields Soft.
    /// </summary>
    private enum SoundType
    {
        None,
        Character,
        SpellCard,
        Trap,
        Soft,
        Premium,
        Prestige,
        RaidKey, 
        Poison
    }
    
    /// <summary>
    /// Builds the claim-all layout from pending rewards and monthly card payouts; either list may
    /// be null and is then treated as empty.
    /// </summary>
    public void InitialiseFromClaimAll(List<PendingReward> rewards, List<RewardContent> monthlyRewards)
    {
        m_soundManager = App.Get<SoundManager>();

        rewards = rewards ?? new List<PendingReward>();
        monthlyRewards = monthlyRewards ?? new List<RewardContent>();

        // Hides every currency line and section first so only the types found below show; the main
        // layout's containers are hidden too because this layout does not fill them.
        m_poisonCurrencyContainer.SetActive(false);
        m_raidKeyCurrencyContainer.SetActive(false);
        m_prestigeCurrencyContainer.SetActive(false);
        m_premiumCurrencyContainer.SetActive(false);
        m_softCurrencyContainer.SetActive(false);
        m_collectionParent.SetActive(false);
        m_currencyParent.SetActive(false);

        m_csSoftCurrencyContainer.SetActive(false);
        m_csPremiumCurrencyContainer.SetActive(false);
        m_csPrestigeCurrencyContainer.SetActive(false);
        m_csRaidKeyCurrencyContainer.SetActive(false);
        m_csPoisonCurrencyContainer.SetActive(false);
        
        m_csCollectionGridParent.SetActive(false);

        int collectionCount = 0;
        int currencyCount = 0;

        SoundType highestSound = SoundType.None;
        // Only the first three collection rewards get a cell; later ones are skipped, but currency
        // rewards after them are still processed.
        int maxShowRewards = 3;

        for (int i = 0; i < rewards.Count; i++)
        {
            PendingReward reward = rewards[i];

            if (reward.CharacterReward != null)
            {
                if (collectionCount >= maxShowRewards)
                {
                    continue;
                }

                // The count rises before the type is matched, so a CharacterReward whose type
                // matches none of the cases still uses one of the three slots.
                collectionCount++;

                switch (reward.Type)
                {
                    case PendingRewardType.NewCharacter:
                    case PendingRewardType.DuplicateCharacter:
                        // The grid is activated on the first card and again after the loop
                        // whenever collectionCount is positive.
                        m_csCollectionGridParent.SetActive(true);
                        ChestOpenMonster monsterCell = Instantiate(m_monsterTemplate, m_csCollectionGridParent.transform, false);
                        // The second argument marks the card as new for the New types and as a
                        // duplicate for the Duplicate types.
                        monsterCell.ShowMonster(reward.CharacterReward, reward.Type == PendingRewardType.NewCharacter);
                        highestSound = highestSound < SoundType.Character ? SoundType.Character : highestSound;
                        break;
                    case PendingRewardType.NewTrap:
                    case PendingRewardType.DuplicateTrap:
                        m_csCollectionGridParent.SetActive(true);
                        ChestOpenTrap trapCell = Instantiate(m_trapTemplate, m_csCollectionGridParent.transform, false);
                        trapCell.ShowTrap(reward.CharacterReward, reward.Type == PendingRewardType.NewTrap);
                        highestSound = highestSound < SoundType.Trap ? SoundType.Trap : highestSound;
                        break;
                    case PendingRewardType.NewSpellCard:
                    case PendingRewardType.DuplicateSpellCard:
                        m_csCollectionGridParent.SetActive(true);
                        ChestOpenSpellCard spellCardCell = Instantiate(m_spellCardTemplate, m_csCollectionGridParent.transform, false);
                        spellCardCell.ShowSpellCard(reward.CharacterReward, reward.Type == PendingRewardType.NewSpellCard);
                        highestSound = highestSound < SoundType.SpellCard ? SoundType.SpellCard : highestSound;
                        break;
                }
            }
            else
            {
                if (reward.Type == PendingRewardType.SoftCurrency)
                {
                    currencyCount++;
                    
                    m_csSoftCurrencyContainer.SetActive(true);
                    // Soft currency passes 2 as the formatter's second argument, where the other
                    // currencies pass 0. A second reward of the same currency type overwrites this
                    // text, so only the last amount shows while currencyCount still counts both.
                    m_csSoftCurrencyText.text = "+<img=soft/>" + NumberFormatterExtensions.CurrencyToString(reward.CurrencyReward, 2, false, false);
                    highestSound = highestSound < SoundType.Soft ? SoundType.Soft : highestSound;
                }
                else if (reward.Type == PendingRewardType.PremiumCurrency)
                {
                    currencyCount++;
                    
                    m_csPremiumCurrencyContainer.SetActive(true);
                    m_csPremiumCurrencyText.text = "+<img=premium/>" + NumberFormatterExtensions.CurrencyToString(reward.CurrencyReward, 0, false, false);
                    highestSound = highestSound < SoundType.Premium ? SoundType.Premium : highestSound;
                }
                else if (reward.Type == PendingRewardType.PrestigeCurrency)
                {
                    currencyCount++;
                    
                    m_csPrestigeCurrencyContainer.SetActive(true);
                    m_csPrestigeCurrencyText.text = "+<img=prestige/>" + NumberFormatterExtensions.CurrencyToString(reward.CurrencyReward, 0, false, false);
                    highestSound = highestSound < SoundType.Prestige ? SoundType.Prestige : highestSound;
                }
                else if (reward.Type == PendingRewardType.RaidKeyCurrency && m_raidKeyCurrencyText != null)
                {
                    currencyCount++;
                    
                    m_csRaidKeyCurrencyContainer.SetActive(true);
                    m_csRaidKeyCurrencyText.text = "+<img=attack_key/>" + NumberFormatterExtensions.CurrencyToString(reward.CurrencyReward, 0, false, false);
                    highestSound = highestSound < SoundType.RaidKey ? SoundType.RaidKey : highestSound;
                }

                // Poison sits in its own if rather than in the else-if chain; since Type holds one
                // value, at most one currency branch still runs per reward.
                if (reward.Type == PendingRewardType.PoisonCurrency && m_poisonCurrencyText != null)
                {
                    currencyCount++;
                    m_csPoisonCurrencyContainer.SetActive(true);
                    m_csPoisonCurrencyText.text = "+<img=poison/>" + NumberFormatterExtensions.CurrencyToString(reward.CurrencyReward, 0, false, false);
                    highestSound = highestSound < SoundType.Poison ? SoundType.Poison : highestSound;
                }
            }
        }
        
        // The section is hidden first and re-shown if either count is positive, so an empty reward
        // list leaves it hidden.
        m_customerServiceParent.SetActive(false);

        if (collectionCount > 0)
        {
            m_customerServiceParent.SetActive(true);
            m_csCollectionGridParent.SetActive(true);
        }

        if (currencyCount > 0)
        {
            m_customerServiceParent.SetActive(true);
            m_csCurrencyParent.SetActive(true);
        }
        
        // Each monthly reward entry counts as one day of payout, and their premium amounts are
        // summed. For three entries of 100, the row shows the plural days text with 3 and a +300
        // premium amount.
        int totalMonthlyCardReward = monthlyRewards.Count;
        int totalMonthlyCardAmount = 0;
        for (int i = 0; i < monthlyRewards.Count; ++i)
        {
            totalMonthlyCardAmount += monthlyRewards[i].PremiumCurrency;
        }
        
        if (totalMonthlyCardReward > 0)
        {
            m_monthlyCardRewardParent.SetActive(true);
            
            // Show the number of days the monthly card can be claimed for (multiple can be claimed at a time if 
            // client has not had access to inbox for a period)
            if (totalMonthlyCardReward == 1)
            {
                m_monthlyCardDays.text = 
                    Localisation.Instance.TranslateWithParameter("MONTHLY_CARD_SINGLEDAY_OF_MONTHLY_CARD_PAYOUT",
                        totalMonthlyCardReward);
            } else
            {
                m_monthlyCardDays.text = 
                    Localisation.Instance.TranslateWithParameter("MONTHLY_CARD_DAYS_OF_MONTHLY_CARD_PAYOUT",
                        totalMonthlyCardReward);
            }
            
            // Display premium payout for Monthly Card
            m_monthlyCardAmount.text = 
                "+<img=premium/>" + NumberFormatterExtensions.CurrencyToString(totalMonthlyCardAmount, 0, false, false);
        }
        else
        {
            m_monthlyCardRewardParent.SetActive(false);
        }
        
        // Plays one sound for the whole summary, chosen by the highest-priority reward type seen.
        PlayRewardSound(highestSound);
    }
    
    /// <summary>
    /// Builds the main layout; rewards must not be null here, and dailyReward may be null to omit
    /// the leaderboard header.
    /// </summary>
    public void Initialise(List<PendingReward> rewards, LeaderboardDailyReward dailyReward)
    {
        m_soundManager = App.Get<SoundManager>();
        
        m_poisonCurrencyContainer.SetActive(false);
        m_raidKeyCurrencyContainer.SetActive(false);
        m_prestigeCurrencyContainer.SetActive(false);
        m_premiumCurrencyContainer.SetActive(false);
        m_softCurrencyContainer.SetActive(false);
        // Hides the grid and currency lines so only the types present in rewards show; the section
        // parents are set after the loop from the counts.
        m_collectionGridParent.SetActive(false);

        int collectionCount = 0;
        SoundType highestSound = SoundType.None;

        int currencyCount = 0;

        for (int i = 0; i < rewards.Count; i++)
        {
            PendingReward reward = rewards[i];

            if (reward.CharacterReward != null)
            {
                // Capped by MaxDisplayCards; as in the claim-all path, the slot is counted before
                // the type is matched.
                if (collectionCount >= MaxDisplayCards)
                {
                    continue;
                }

                collectionCount++;

                switch (reward.Type)
                {
                    case PendingRewardType.NewCharacter:
                    case PendingRewardType.DuplicateCharacter:
                        m_collectionGridParent.SetActive(true);
                        ChestOpenMonster monsterCell = Instantiate(m_monsterTemplate, m_collectionGridParent.transform, false);
                        monsterCell.ShowMonster(reward.CharacterReward, reward.Type == PendingRewardType.NewCharacter);
                        highestSound = highestSound < SoundType.Character ? SoundType.Character : highestSound;
                        break;
                    case PendingRewardType.NewTrap:
                    case PendingRewardType.DuplicateTrap:
                        m_collectionGridParent.SetActive(true);
                        ChestOpenTrap trapCell = Instantiate(m_trapTemplate, m_collectionGridParent.transform, false);
                        trapCell.ShowTrap(reward.CharacterReward, reward.Type == PendingRewardType.NewTrap);
                        highestSound = highestSound < SoundType.Trap ? SoundType.Trap : highestSound;
                        break;
                    case PendingRewardType.NewSpellCard:
                    case PendingRewardType.DuplicateSpellCard:
                        m_collectionGridParent.SetActive(true);
                        ChestOpenSpellCard spellCardCell = Instantiate(m_spellCardTemplate, m_collectionGridParent.transform, false);
                        spellCardCell.ShowSpellCard(reward.CharacterReward, reward.Type == PendingRewardType.NewSpellCard);
                        highestSound = highestSound < SoundType.SpellCard ? SoundType.SpellCard : highestSound;
                        break;
                }
            }
            else
            {
                if (reward.Type == PendingRewardType.PremiumCurrency)
                {
                    currencyCount++;

                    m_premiumCurrencyContainer.SetActive(true);
                    m_premiumCurrencyText.text = "+<img=premium/>" + NumberFormatterExtensions.CurrencyToString(reward.CurrencyReward, 0, false, false);
                    highestSound = highestSound < SoundType.Premium ? SoundType.Premium : highestSound;
                }
                else if (reward.Type == PendingRewardType.SoftCurrency)
                {
                    currencyCount++;

                    m_softCurrencyContainer.SetActive(true);
                    m_softCurrencyText.text = "+<img=soft/>" + NumberFormatterExtensions.CurrencyToString(reward.CurrencyReward, 2, false, false);
                    highestSound = highestSound < SoundType.Soft ? SoundType.Soft : highestSound;
                }
                else if (reward.Type == PendingRewardType.PrestigeCurrency)
                {
                    currencyCount++;

                    m_prestigeCurrencyContainer.SetActive(true);
                    m_prestigeCurrencyText.text = "+<img=prestige/>" + NumberFormatterExtensions.CurrencyToString(reward.CurrencyReward, 0, false, false);
                    highestSound = highestSound < SoundType.Prestige ? SoundType.Prestige : highestSound;
                }
                else if (reward.Type == PendingRewardType.RaidKeyCurrency && m_raidKeyCurrencyText != null)
                {
                    currencyCount++;

                    m_raidKeyCurrencyContainer.SetActive(true);
                    m_raidKeyCurrencyText.text = "+<img=attack_key/>" + NumberFormatterExtensions.CurrencyToString(reward.CurrencyReward, 0, false, false);
                    highestSound = highestSound < SoundType.RaidKey ? SoundType.RaidKey : highestSound;
                }

                if (reward.Type == PendingRewardType.PoisonCurrency && m_poisonCurrencyText != null)
                {
                    currencyCount++;

                    m_poisonCurrencyContainer.SetActive(true);
                    m_poisonCurrencyText.text = "+<img=poison/>" + NumberFormatterExtensions.CurrencyToString(reward.CurrencyReward, 0, false, false);
                    highestSound = highestSound < SoundType.Poison ? SoundType.Poison : highestSound;
                }
            }
        }

        // A section's parent and title show only when it has at least one entry.
        if (collectionCount == 0)
        {
            m_collectionParent.SetActive(false);
        } else
        {
            m_collectionParent.SetActive(true);
            m_collectionTitle.SetActive(true);
        }

        if (currencyCount == 0)
        {
            m_currencyParent.SetActive(false);
        } else
        {
            m_currencyParent.SetActive(true);
            m_currencyTitle.SetActive(true);
        }

        m_dailyRewardParent.SetActive(dailyReward != null);
        if (dailyReward != null)
        {
            int day = dailyReward.Day;

            // The day number is passed as the localisation parameter, and OnLocalise re-renders
            // the text with it.
            m_summaryText.Parameters = new object[] { day };
            m_summaryText.OnLocalise();

            string tierString = Localisation.Instance.TranslateWithParameter("PVP_TOURNAMENT_TIER", dailyReward.Tier);
            string payout = Localisation.Instance.Translate("PVP_TOURNAMENT_PAYOUT");
            // The tier text is the translated tier with its parameter, followed by the translated
            // payout word and separated by a space.
            m_tierText.text = string.Format("{0} {1}", tierString, payout);

            string rankArrow = string.Empty;
            // A larger rank number means a lower position: previous rank 5 and rank 12 show a down
            // arrow, while 12 then 5 shows an up arrow. No arrow shows when the ranks are equal or
            // PreviousRank is 0 or below.
            if (dailyReward.PreviousRank > 0 && dailyReward.PreviousRank < dailyReward.Rank)
            {
                rankArrow = "<img=rank/><img=down_arrow/>";
            } else if (dailyReward.PreviousRank > 0 && dailyReward.PreviousRank > dailyReward.Rank)
            {
                rankArrow = "<img=rank/><img=up_arrow/>";
            }

            // The n0 format adds group separators with no decimals, so rank 12345 shows as #12,345
            // under a culture that uses commas.
            string rankString = string.Format("{0:n0}", dailyReward.Rank);
            m_rankText.SetText(rankArrow + "#" + rankString);

            // Runs after the section titles were shown above, so with a daily reward the
            // collection and currency titles stay hidden even when those sections have entries.
            m_collectionTitle.SetActive(false);
            m_currencyTitle.SetActive(false);
        }

        PlayRewardSound(highestSound);
    }

    /// <summary>
    /// Maps the priority winner to a sound effect; Prestige and RaidKey reuse the premium currency
    /// sound, and None or a type without a case plays nothing.
    /// </summary>
    private void PlayRewardSound(SoundType soundType)
    {
        switch (soundType)
        {
            case SoundType.Character:
                m_soundManager.PlaySoundType(SFXAudioKey.ChestFlow_MonsterCard);
                break;
            case SoundType.Soft:
                m_soundManager.PlaySoundType(SFXAudioKey.ChestFlow_SoftCurrency);
                break;
            case SoundType.Premium:
                m_soundManager.PlaySoundType(SFXAudioKey.ChestFlow_PremiumCurrency);
                break;
            case SoundType.Prestige:
                m_soundManager.PlaySoundType(SFXAudioKey.ChestFlow_PremiumCurrency);
                break;
            case SoundType.RaidKey:
                m_soundManager.PlaySoundType(SFXAudioKey.ChestFlow_PremiumCurrency);
                break;
        }
    }
}
