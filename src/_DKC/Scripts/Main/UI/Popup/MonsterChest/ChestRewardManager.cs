using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Gives chests to the player: rolls their contents, gives the currencies and collectables, and shows what was won
/// in the chest summary popup.
/// </summary>
public class ChestRewardManager : MonoBehaviour
{
    public void ObtainChest(Chest chest, EconomyTracking.Context context, LimitedTimeOffer offer = null)
    {
        StartCoroutine(ObtainChestRoutine(chest, context, offer));
    }

    public IEnumerator ObtainChestRoutine(Chest chest, EconomyTracking.Context context, LimitedTimeOffer offer = null)
    {
        if (chest == null)
        {
            yield break;
        }

        PrepareChest(chest, offer, context);
        List<PendingReward> rewards = CollectChestRewards(chest);
        yield return StartCoroutine(ShowSummary(summary => summary.Initialise(rewards, null)));
    }

    // Rolls the chest's contents
    public void PrepareChest(Chest chest, LimitedTimeOffer offer, EconomyTracking.Context context)
    {
        chest.CreateChestContents(context, offer);
    }

    // Gives the chest's contents to the player (once), and returns what was given
    public List<PendingReward> CollectChestRewards(Chest chest)
    {
        List<PendingReward> rewards = new List<PendingReward>();
        if (chest == null || chest.IsCollected)
        {
            return rewards;
        }

        RewardManager rewardManager = ManagerCollection.Get<RewardManager>();
        for (int i = 0; i < chest.Contents.Count; i++)
        {
            RewardContent content = chest.Contents[i];
            AddPendingRewards(rewards, content);
            rewardManager.ApplyRewardContents(content, chest.GetContext(i));
        }
        chest.MarkCollected();

        MissionManager missions = ManagerCollection.Get<MissionManager>();
        if (missions != null && missions.Tracker != null)
        {
            missions.Tracker.OnChestOpened();
        }
        SingletonInstance<Profile>.Instance.ProcessSaveQueueNow(true, false);

        return rewards;
    }

    public IEnumerator ObtainDailyRewardsRoutine(List<LeaderboardDailyReward> dailyRewards, EconomyTracking.Context context)
    {
        ChestManager chestManager = ManagerCollection.Get<ChestManager>();
        for (int i = 0; i < dailyRewards.Count; i++)
        {
            LeaderboardDailyReward dailyReward = dailyRewards[i];
            Chest chest = dailyReward.Chest ?? chestManager.MakeChest(dailyReward.ChestID);
            if (chest == null)
            {
                DKCLog.Error("ChestRewardManager: no chest '{0}' for daily reward of day {1}", dailyReward.ChestID, dailyReward.Day);
                continue;
            }

            PrepareChest(chest, null, context);
            List<PendingReward> rewards = CollectChestRewards(chest);
            yield return StartCoroutine(ShowSummary(summary => summary.Initialise(rewards, dailyReward)));
        }
    }

    // Claiming several inbox messages at once: gives everything in claimAllChest, and shows the contents of
    // summaryChest with the monthly card payouts apart
    public void ObtainInboxMultipleRewards(Chest claimAllChest, List<RewardContent> monthlyCardRewards, Chest summaryChest)
    {
        StartCoroutine(ObtainInboxMultipleRewardsRoutine(claimAllChest, monthlyCardRewards, summaryChest));
    }

    private IEnumerator ObtainInboxMultipleRewardsRoutine(Chest claimAllChest, List<RewardContent> monthlyCardRewards, Chest summaryChest)
    {
        List<PendingReward> rewards = new List<PendingReward>();
        if (summaryChest != null)
        {
            AddPendingRewards(rewards, summaryChest.GetCombinedContent());
        }
        CollectChestRewards(claimAllChest);
        yield return StartCoroutine(ShowSummary(summary => summary.InitialiseFromClaimAll(rewards, monthlyCardRewards)));
    }

    private void AddPendingRewards(List<PendingReward> rewards, RewardContent content)
    {
        if (content == null)
        {
            return;
        }

        AddCurrency(rewards, PendingRewardType.SoftCurrency, content.SoftCurrency);
        AddCurrency(rewards, PendingRewardType.PremiumCurrency, content.PremiumCurrency);
        AddCurrency(rewards, PendingRewardType.PrestigeCurrency, content.PrestigeCurrency);
        AddCurrency(rewards, PendingRewardType.RaidKeyCurrency, content.RaidKeysCurrency);
        AddCurrency(rewards, PendingRewardType.PoisonCurrency, content.PoisonCurrency);

        CharacterManager characters = ManagerCollection.Get<CharacterManager>();
        TrapManager traps = ManagerCollection.Get<TrapManager>();
        SpellCardManager spellCards = ManagerCollection.Get<SpellCardManager>();
        for (int i = 0; i < content.Characters.Count; i++)
        {
            bool isNew = IsNew(characters.GetDefenderByStringId(content.Characters[i].ID));
            rewards.Add(new PendingReward(isNew ? PendingRewardType.NewCharacter : PendingRewardType.DuplicateCharacter, content.Characters[i], 0.0));
        }
        for (int i = 0; i < content.Traps.Count; i++)
        {
            bool isNew = IsNew(traps.GetTrapByStringId(content.Traps[i].ID));
            rewards.Add(new PendingReward(isNew ? PendingRewardType.NewTrap : PendingRewardType.DuplicateTrap, content.Traps[i], 0.0));
        }
        for (int i = 0; i < content.Spells.Count; i++)
        {
            bool isNew = IsNew(spellCards.GetSpellCardByStringId(content.Spells[i].ID));
            rewards.Add(new PendingReward(isNew ? PendingRewardType.NewSpellCard : PendingRewardType.DuplicateSpellCard, content.Spells[i], 0.0));
        }
    }

    // Not owned before the reward is given
    private static bool IsNew(ICollectable collectable)
    {
        return collectable != null && !collectable.IsOwned;
    }

    private static void AddCurrency(List<PendingReward> rewards, PendingRewardType type, double amount)
    {
        if (amount > 0.0)
        {
            rewards.Add(new PendingReward(type, null, amount));
        }
    }

    // Opens the chest summary popup, fills it and waits for it to close
    private IEnumerator ShowSummary(System.Action<ChestOpenSummary> populate)
    {
        SceneTransitionManager sceneManager = ManagerCollection.Get<SceneTransitionManager>();
        if (sceneManager == null)
        {
            yield break;
        }

        yield return StartCoroutine(sceneManager.LoadPopupAysnc(PopupType.ChestSummary));
        Popup popup = sceneManager.CurrentPopup;
        if (popup == null || sceneManager.CurrentPopupType != PopupType.ChestSummary)
        {
            yield break;
        }

        ChestOpenSummary summary = popup.GetComponentInChildren<ChestOpenSummary>(true);
        if (summary != null)
        {
            populate(summary);
        }
        yield return popup.WaitForClose();
    }
}
