/*
 * Holds one monthly subscription card: when it was last processed, when its next daily reward
 * falls due, and how many daily rewards are left. Due rewards are counted day by day from
 * NextRewardTime up to ProcessedTime. Each one is sent as an inbox message with a chest and lowers
 * the count. The subscription definition is found through the store product's "sub_id" property
 * and cached. It supplies the chest and the three buff spells that Cast starts and Stop ends.
 * State persists under a per-product dictionary key that SaveProfile, TryLoadProfile and
 * ClearProfile all share.
 */
using System;
using Clicker.Core;
using UnityEngine;
using MelriLor.Core.Scripting;
using MelriLor.Core.Storage;
using Clicker.Core.Analytics;
using MelriLor.PCubed;

public class MonthlyCard
{
    /// <summary>
    /// Passed as the duration of each inbox reward message.
    /// </summary>
    static readonly int MESSAGE_DURATION = 30;

    public string ProductID { get; private set; }
    private DateTime m_processedTimeStamp;
    public DateTime ProcessedTime { get { return m_processedTimeStamp; } set { m_processedTimeStamp = value; } }

    private DateTime m_nextRewardTimeStamp;
    public DateTime NextRewardTime { get { return m_nextRewardTimeStamp; } set { m_nextRewardTimeStamp = value; } }

    private int m_rewardsRemaining;
    public int DailyRewardsRemaining { get { return m_rewardsRemaining; } set { m_rewardsRemaining = value; } }

    SubscriptionDefinition m_definition;
    /// <summary>
    /// Three spell slots, filled from the definition's SpellId1 to SpellId3 by Cast.
    /// </summary>
    ISpell[] m_spell = new ISpell[3];

    enum CheckRewardsBehaviour {
        Get,
        Commit
    }

    private MonthlyCard()
    {
        // Every slot starts as a spell built from an empty definition ID with no caster. Stop,
        // UpdateTime and AddTime loop over the slots until Cast replaces them.
        m_spell[0] = SpellFactory.CreateFromDefinitionID(null, string.Empty);        
        m_spell[1] = SpellFactory.CreateFromDefinitionID(null, string.Empty);        
        m_spell[2] = SpellFactory.CreateFromDefinitionID(null, string.Empty);
    }

    private static DateTime ConvertTimeStampToDate(long timeStamp)
    {
        return Helpers.EpochTimeToUTCTime(timeStamp);
    }
    private static long ConvertDateToTimeStamp(DateTime date)
    {        
        // Whole seconds since the epoch. The cast to long drops any fractional second.
        long timeStamp = (long)(date - Helpers.EpochTimeStamp).TotalSeconds;
        return timeStamp;
    }

    #region Constructors/Profile Manipulation

    public static MonthlyCard ConstructFromID(string productID)
    {
        DateTime initialTime = DKCTime.GetCurrentServerTime();
        // If server time is not trusted, local UTC time is used instead, so a card bought offline
        // still gets a start time.
        if (!DKCTime.ShouldTrustServerTime())
        {
            initialTime = DKCTime.UtcNow;
        }

        MonthlyCard card = new MonthlyCard()
        {
            ProductID = productID,
            m_processedTimeStamp = initialTime,
            m_nextRewardTimeStamp = initialTime.AddDays(1),
           m_rewardsRemaining = MonthlyCardManager.DAYS_IN_MONTH
        };

        return card;
    }

    public static MonthlyCard ConstructFromProfile(string productID)
    {
        MonthlyCard card = new MonthlyCard() { ProductID = productID };
        if (card.TryLoadProfile())
        {
            return card;
        }
        return null;
    }

    /// <summary>
    /// Only the reward count grows. NextRewardTime stays as it is, so the extra month follows on
    /// from the days already queued.
    /// </summary>
    public void ExtendByMonth()
    {
        m_rewardsRemaining += MonthlyCardManager.DAYS_IN_MONTH;
    }

    public void ShortenByMonth() {
       
        m_rewardsRemaining -= MonthlyCardManager.DAYS_IN_MONTH;
    }

    #endregion


    #region Reward Checks

    /// <summary>
    /// Checks how many days rewards are due
    /// </summary>
    public int CheckRewardsDue() {
        return CheckRewardsDueInternal(CheckRewardsBehaviour.Get);
    }

    /// <summary>
    /// Walks day by day from NextRewardTime and counts each day that is not after ProcessedTime,
    /// never more than the rewards left. For example, with the next reward at day 1 10:00,
    /// processed at day 3 12:00 and 30 left, days 1 to 3 count, day 4 10:00 stops the walk, and 3
    /// is returned. Commit moves NextRewardTime to day 4 10:00, while Get leaves it unchanged.
    /// </summary>
    private int CheckRewardsDueInternal(CheckRewardsBehaviour behaviour) {
        int count = 0;
        DateTime nextRewardTime = NextRewardTime;

        for (int i = m_rewardsRemaining; i > 0; --i)
        {
            if (nextRewardTime > ProcessedTime)
            { 
                break;
            }

            count++;
            nextRewardTime = nextRewardTime.AddDays(1);
        }

        if (behaviour == CheckRewardsBehaviour.Commit) {
            NextRewardTime = nextRewardTime;
        }

        return count;
    }

  
    #endregion


    #region Rewarding
    public void RewardAllDailyChestsDue(SubscriptionDatabase subDatabase) {
        // The count is committed first, so calling this again with the same ProcessedTime finds no
        // days due and gives nothing twice.
        int daysDue = CheckRewardsDueInternal(CheckRewardsBehaviour.Commit);

        if (daysDue > 0) {
            DKCLog.Log("MonthlyCard: Days due: {0}", daysDue);
            DKCLog.Log("MonthlyCard: Rewards given at {0}", ProcessedTime);

            for (int i = 0; i < daysDue; ++i) {
                RewardDailyChest(subDatabase);
            }
        }
    }

    void CacheDefinition(SubscriptionDatabase subDatabase) {
        if (m_definition == null) {
            var manager = ManagerCollection.Get<PurchaseManager>();

            manager.Catalogue.TryGetProduct(ProductID, out var product);

            string id = null;

            if (product != null) {
                product.Properties.TryGetValue("sub_id", out id);
            }

            // Without a "sub_id" property the lookup uses "UNDEFINED". A null result is not
            // cached, so the lookup is tried again on the next call.
            if (id == null) {
                id = "UNDEFINED";
            }

            m_definition = subDatabase.GetDefinitionByStringId(id, true);
        }
    }

    public void RewardDailyChest(SubscriptionDatabase subDatabase)
    {     
        // The count is lowered before the message is built, so the text shows the days left after
        // this reward, and it is lowered even when no chest is sent. Going from 8 to 7 adds the
        // expiring-soon note, and going from 1 to 0 uses the top-up note instead.
        m_rewardsRemaining--;
        CacheDefinition(subDatabase);

        if (m_definition != null && !string.IsNullOrEmpty(m_definition.DailyChestId))
        {
            string messageSubject = MelriLor.Core.Singleton<MelriLor.Localisation.Localisation>.Instance.Translate("STORE_IAP_NAME_MONTHLY_CARD");

            string messageBody = MelriLor.Core.Singleton<MelriLor.Localisation.Localisation>.Instance.Translate("DAYS_REMAINING");

            if (m_rewardsRemaining == 1) messageBody = MelriLor.Core.Singleton<MelriLor.Localisation.Localisation>.Instance.Translate("SINGLEDAY_REMAINING");

            messageBody = $"{m_rewardsRemaining} {messageBody}.";


            if (m_rewardsRemaining <= MonthlyCardManager.UPSELL_DAYS) {
                string topUp = MelriLor.Core.Singleton<MelriLor.Localisation.Localisation>.Instance.Translate("MONTHLY_CARD_EXPIRE_SOON");

                if(m_rewardsRemaining == 0) {
                    topUp = MelriLor.Core.Singleton<MelriLor.Localisation.Localisation>.Instance.Translate("MONTHLY_CARD_TOP_UP");
                }
                
                messageBody += " " + topUp;
            }
            
            var message = InboxManagerHelpers.MonthlyCardMessage(messageSubject, messageBody, m_definition.DailyChestId, MESSAGE_DURATION);

            var im = ManagerCollection.Get<InboxManager>();
            im.AddClientOnlyMessage(message);
        }

        DKCLog.Debug("MonthlyCard: {0} sent! {1} rewards remaining", ProductID, m_rewardsRemaining);
    }
    #endregion


    #region Spell Casting and Management
    public void Cast(SubscriptionDatabase database, ISpellCaster caster) {
        if (m_spell[0] != null) {
            // Spells already running are stopped before the slots are replaced, so recasting does
            // not leave the old effects active.
            Stop();
        }

        CacheDefinition(database);

        if (m_definition != null) {
            m_spell[0] = SpellFactory.CreateFromDefinitionID(caster, m_definition.SpellId1);
            m_spell[1] = SpellFactory.CreateFromDefinitionID(caster, m_definition.SpellId2);
            m_spell[2] = SpellFactory.CreateFromDefinitionID(caster, m_definition.SpellId3);
        }
        else {
            m_spell[0] = SpellFactory.CreateFromDefinitionID(caster, string.Empty);
            m_spell[1] = SpellFactory.CreateFromDefinitionID(caster, string.Empty);
            m_spell[2] = SpellFactory.CreateFromDefinitionID(caster, string.Empty);

            DKCLog.Error($"MonthlyCard: No spell definition found for product '{ProductID}'");
        }

        DKCLog.Debug($"MonthlyCard: Casting {ProductID}");

        // OnTimer is called on all three slots, including empty-ID spells when no definition was
        // found.
        for(int i = 0; i < m_spell.Length; ++i) { m_spell[i].OnTimer(); }
    }

    public void Stop() {
        DKCLog.Debug($"MonthlyCard: Stopping {ProductID}"); 

        for(int i = 0; i < m_spell.Length; ++i) { m_spell[i].StopAllEffects(); }
    }
    #endregion



    #region Updating

    /// <summary>
    /// Manager + Spellcaster interface. This is for update and spellcaster related actions (for SC) - i.e. triggering buffs over time!
    /// </summary>
    public void UpdateTime(double deltaTime) {
        // Buffs first! we need to make these before the re-grab the list
        for (int i = 0; i < m_spell.Length; ++i) { m_spell[i].UpdateTime(deltaTime); }        

        // Now repeat to the new list (which is a collection that exists outside of this class and has been updated already)
        for (int i = 0; i < m_spell.Length; ++i) { m_spell[i].OnTimer(); }
    }
    

    /// <summary>
    /// Only for spellcaster interface. This is for when a new cast is made from a bulk call like offline progress
    /// </summary>
    public void AddTime(double deltaTime) {
        for (int i = 0; i < m_spell.Length; ++i) { m_spell[i].AddTime(deltaTime); }
        for (int i = 0; i < m_spell.Length; ++i) { m_spell[i].OnTimer(); }
    }    
    #endregion

    #region Saving and Profile Utility

    public void SaveProfile() {
        // The key is "monthlyCards:card:" plus the product ID, the same key TryLoadProfile and
        // ClearProfile use.
        DictionaryValue card = MelriLor.Core.Storage.KeyValueStorage.GrabDictionary("monthlyCards:card:"+ProductID);
        card.BulkClear();
        card.BulkSet("processedTimeStamp", m_processedTimeStamp);
        card.BulkSet("nextRewardTimeStamp", m_nextRewardTimeStamp);
        card.BulkSet("rewardsRemaining", m_rewardsRemaining);
        card.FinishBulk();
    }

    private bool TryLoadProfile() {
        bool cardExists = MelriLor.Core.Storage.KeyValueStorage.TryGetKeyValue("monthlyCards:card:" + ProductID, out DictionaryValue card);

        // Missing fields fall back to the current UTC time and to zero rewards.
        m_processedTimeStamp = card.SafeGet("processedTimeStamp", DKCTime.UtcNow);
        m_nextRewardTimeStamp = card.SafeGet("nextRewardTimeStamp", DKCTime.UtcNow);
        m_rewardsRemaining = card.SafeGet("rewardsRemaining", 0);

        return cardExists;
    }

    public static void ClearProfile(string productID) {
        if (MelriLor.Core.Storage.KeyValueStorage.TryGetKeyValue("monthlyCards:card:" + productID, out DictionaryValue card)) {
            card.Clear();
        }
    }

    #endregion
}
