using System.Collections.Generic;
using Clicker.Core;
using UnityEngine;

/// <summary>
/// Loads the rewards (RewardDatabase), rolls a reward's contents (currencies and collectables picked by weight among
/// the unlocked ones) and gives contents to the player.
/// </summary>
public class RewardManager : MonoBehaviour, IDataLoadable
{
    private RewardDatabase m_database;
    private Dictionary<string, RewardDefinition> m_rewardLookup = new Dictionary<string, RewardDefinition>();

    public Dictionary<string, RewardDefinition> RewardLookup
    {
        get { return m_rewardLookup; }
    }

    public void LoadData(IDataLoader loader)
    {
        loader.Load<RewardDatabase>(RewardDatabase.ResourcesDataFile, ref m_database);
        m_rewardLookup.Clear();
        if (m_database == null)
        {
            return;
        }
        for (int i = 0; i < m_database.Count; i++)
        {
            RewardDefinition reward = m_database[i];
            if (!string.IsNullOrEmpty(reward.ID))
            {
                m_rewardLookup[reward.ID] = reward;
            }
        }
    }

    public RewardDefinition FindReward(string rewardId)
    {
        RewardDefinition reward;
        if (rewardId != null && m_rewardLookup.TryGetValue(rewardId, out reward))
        {
            return reward;
        }
        return null;
    }

    #region Creating contents

    public RewardContent CreateRewardContents(string rewardId, MultiplierTypes multipliers, LimitedTimeOffer offer = null)
    {
        RewardDefinition reward = FindReward(rewardId);
        if (reward == null)
        {
            DKCLog.Error("RewardManager: no reward with ID '{0}'", rewardId);
            return null;
        }
        return CreateRewardContents(reward, multipliers, offer);
    }

    // Rolls the reward's contents; gold given in minutes of production uses the output with these multipliers.
    // An offer's featured collectable is added with the reward's event card amounts.
    public RewardContent CreateRewardContents(RewardDefinition reward, MultiplierTypes multipliers, LimitedTimeOffer offer = null)
    {
        RewardContent content = new RewardContent();
        if (reward == null)
        {
            return content;
        }

        content.SoftCurrency = RollRange(reward.SoftCurrencyMin, reward.SoftCurrencyMax);
        double minutes = RollRange(reward.SoftCurrencyMinutesMin, reward.SoftCurrencyMinutesMax);
        if (minutes > 0.0)
        {
            CurrencyGeneratorManager generators = ManagerCollection.Get<CurrencyGeneratorManager>();
            if (generators != null)
            {
                content.SoftCurrency += minutes * 60.0 * generators.CalculateTotalMultipliedOutputPerSecond(multipliers);
            }
        }
        content.PremiumCurrency = RollRange(reward.PremiumCurrencyMin, reward.PremiumCurrencyMax);
        content.PrestigeCurrency = RollRange(reward.PrestigeCurrencyMin, reward.PrestigeCurrencyMax);
        content.RaidKeysCurrency = RollRange(reward.RaidKeysCurrencyMin, reward.RaidKeysCurrencyMax);
        content.PoisonCurrency = RollRange(reward.PoisonCurrencyMin, reward.PoisonCurrencyMax);

        CharacterManager characters = ManagerCollection.Get<CharacterManager>();
        TrapManager traps = ManagerCollection.Get<TrapManager>();
        SpellCardManager spellCards = ManagerCollection.Get<SpellCardManager>();

        List<RewardDefinition.CharacterRewardOption> characterOptions = reward.CreateListOfCharacterRewardOptions();
        List<RewardDefinition.CharacterRewardOption> trapOptions = reward.CreateListOfTrapRewardOptions();
        List<RewardDefinition.CharacterRewardOption> spellOptions = reward.CreateListOfSpellRewardOptions();

        if (offer != null && offer.EventData != null && !string.IsNullOrEmpty(offer.EventData.RewardID))
        {
            ICollectable featured = ICollectableUtils.GetCollectable(offer.EventData.RewardType, offer.EventData.RewardID);
            if (featured != null)
            {
                switch (offer.EventData.RewardType)
                {
                    case LimitedTimeOfferDefinition.LimitedTimeOfferType.Monster:
                        AddOption(characterOptions, reward.GetEventCharacterRewardOption(featured.Id, featured.Rarity));
                        break;
                    case LimitedTimeOfferDefinition.LimitedTimeOfferType.Trap:
                        AddOption(trapOptions, reward.GetEventTrapRewardOption(featured.Id, featured.Rarity));
                        break;
                    case LimitedTimeOfferDefinition.LimitedTimeOfferType.SpellCard:
                        AddOption(spellOptions, reward.GetEventSpellRewardOption(featured.Id, featured.Rarity));
                        break;
                }
            }
        }

        RollCollectables(content.Characters, characterOptions, characters != null ? characters.Defenders : null);
        RollCollectables(content.Traps, trapOptions, traps != null ? traps.Traps : null);
        RollCollectables(content.Spells, spellOptions, spellCards != null ? spellCards.SpellCards : null);
        return content;
    }

    private static void AddOption(List<RewardDefinition.CharacterRewardOption> options, RewardDefinition.CharacterRewardOption option)
    {
        if (option != null)
        {
            options.Add(option);
        }
    }

    private static void RollCollectables<T>(List<CharacterReward> rewards, List<RewardDefinition.CharacterRewardOption> options, List<T> collectables) where T : class, ICollectable
    {
        if (collectables == null)
        {
            return;
        }

        for (int i = 0; i < options.Count; i++)
        {
            RewardDefinition.CharacterRewardOption option = options[i];
            if (option.Chance < 1f && UnityEngine.Random.value > option.Chance)
            {
                continue;
            }

            T collectable = option.HasSpecifiedCharacter ? collectables.Find(c => c.Id == option.ID) : PickByRarity(collectables, option.Rarity);
            int duplicates = UnityEngine.Random.Range(option.MinDuplicates, option.MaxDuplicates + 1);
            if (collectable == null || duplicates <= 0)
            {
                continue;
            }

            CharacterReward existing = rewards.Find(r => r.ID == collectable.Id);
            if (existing != null)
            {
                existing.Duplicates += duplicates;
            }
            else if (collectable.IsOwned)
            {
                rewards.Add(new CharacterReward(collectable.Id, duplicates, collectable.Level, CharacterReward.RewardType.Duplicate));
            }
            else
            {
                rewards.Add(new CharacterReward(collectable.Id, duplicates, 0, CharacterReward.RewardType.NewHire));
            }
        }
    }

    // A random unlocked collectable of this rarity, by its (first time) weight
    private static T PickByRarity<T>(List<T> collectables, Rarity rarity) where T : class, ICollectable
    {
        List<T> candidates = collectables.FindAll(c => c.IsUnlocked && c.Rarity == rarity && (c.IsOwned ? c.Weight : c.FirstTimeWeight) > 0);
        return candidates.Count > 0 ? ICollectableUtils.GetRandom(candidates) : null;
    }

    private static int RollRange(int min, int max)
    {
        return max > min ? UnityEngine.Random.Range(min, max + 1) : min;
    }

    private static double RollRange(double min, double max)
    {
        return max > min ? min + (max - min) * UnityEngine.Random.value : min;
    }

    #endregion

    #region Giving contents

    public void ApplyReward(RewardDefinition reward, MultiplierTypes multipliers, EconomyTracking.Context context)
    {
        ApplyRewardContents(CreateRewardContents(reward, multipliers), context);
    }

    // Adds the currencies to the wallets and the copies (and levels) to the collectables
    public void ApplyRewardContents(RewardContent content, EconomyTracking.Context context)
    {
        if (content == null)
        {
            return;
        }

        Profile profile = SingletonInstance<Profile>.Instance;
        AddCurrency(profile, Currency.SoftCurrency, content.SoftCurrency, context);
        AddCurrency(profile, Currency.PremiumCurrency, content.PremiumCurrency, context);
        AddCurrency(profile, Currency.PrestigeCurrency, content.PrestigeCurrency, context);
        AddCurrency(profile, Currency.RaidKeyCurrency, content.RaidKeysCurrency, context);
        AddCurrency(profile, Currency.PoisonCurrency, content.PoisonCurrency, context);

        CharacterManager characters = ManagerCollection.Get<CharacterManager>();
        TrapManager traps = ManagerCollection.Get<TrapManager>();
        SpellCardManager spellCards = ManagerCollection.Get<SpellCardManager>();
        for (int i = 0; i < content.Characters.Count; i++)
        {
            ApplyCollectable(characters.GetDefenderByStringId(content.Characters[i].ID), content.Characters[i]);
        }
        for (int i = 0; i < content.Traps.Count; i++)
        {
            ApplyCollectable(traps.GetTrapByStringId(content.Traps[i].ID), content.Traps[i]);
        }
        for (int i = 0; i < content.Spells.Count; i++)
        {
            ApplyCollectable(spellCards.GetSpellCardByStringId(content.Spells[i].ID), content.Spells[i]);
        }

        profile.QueueSave(characters);
        profile.QueueSave(traps);
        profile.QueueSave(spellCards);
    }

    private static void AddCurrency(Profile profile, Currency currency, double amount, EconomyTracking.Context context)
    {
        if (amount > 0.0)
        {
            profile.GetWallet(currency).Add(amount, context);
        }
    }

    private static void ApplyCollectable(ICollectable collectable, CharacterReward reward)
    {
        if (collectable == null)
        {
            DKCLog.Error("RewardManager: no collectable with ID '{0}'", reward.ID);
            return;
        }

        int level = collectable.Level;
        if (reward.Duplicates > 0)
        {
            AddDuplicates(collectable, reward.Duplicates);
        }
        else if (!collectable.IsOwned && reward.Levels > 0)
        {
            AddDuplicates(collectable, 1);
        }

        switch (reward.Type)
        {
            case CharacterReward.RewardType.Add:
            case CharacterReward.RewardType.NewHire:
                if (reward.Levels > 0)
                {
                    SetLevel(collectable, Mathf.Max(collectable.Level, level + reward.Levels));
                }
                break;
            case CharacterReward.RewardType.Set:
                if (reward.Levels > collectable.Level)
                {
                    SetLevel(collectable, reward.Levels);
                }
                break;
        }
    }

    private static void AddDuplicates(ICollectable collectable, int amount)
    {
        if (collectable is Defender)
        {
            ((Defender)collectable).AddDuplicates(amount);
        }
        else if (collectable is Trap)
        {
            ((Trap)collectable).AddDuplicates(amount);
        }
        else if (collectable is SpellCard)
        {
            ((SpellCard)collectable).AddDuplicates(amount);
        }
    }

    private static void SetLevel(ICollectable collectable, int level)
    {
        if (collectable is Defender)
        {
            ((Defender)collectable).SetLevel(level);
        }
        else if (collectable is Trap)
        {
            ((Trap)collectable).SetLevel(level);
        }
        else if (collectable is SpellCard)
        {
            ((SpellCard)collectable).SetLevel(level);
        }
    }

    #endregion
}
