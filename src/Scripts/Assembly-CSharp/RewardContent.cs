using System.Collections.Generic;

/// <summary>
/// What a reward gives: amounts of each currency and copies of collectables (defenders, traps, spell cards).
/// </summary>
public class RewardContent
{
    public double SoftCurrency;
    public int PremiumCurrency;
    public int PrestigeCurrency;
    public int RaidKeysCurrency;
    public int PoisonCurrency;

    public List<CharacterReward> Characters = new List<CharacterReward>();
    public List<CharacterReward> Traps = new List<CharacterReward>();
    public List<CharacterReward> Spells = new List<CharacterReward>();

    // Adds the other content's currencies and collectables to this one (copies of the same collectable are combined)
    public void AddContents(RewardContent other)
    {
        if (other == null)
        {
            return;
        }

        SoftCurrency += other.SoftCurrency;
        PremiumCurrency += other.PremiumCurrency;
        PrestigeCurrency += other.PrestigeCurrency;
        RaidKeysCurrency += other.RaidKeysCurrency;
        PoisonCurrency += other.PoisonCurrency;
        AddRewards(Characters, other.Characters);
        AddRewards(Traps, other.Traps);
        AddRewards(Spells, other.Spells);
    }

    private static void AddRewards(List<CharacterReward> rewards, List<CharacterReward> toAdd)
    {
        for (int i = 0; i < toAdd.Count; i++)
        {
            CharacterReward reward = toAdd[i];
            CharacterReward existing = rewards.Find(r => r.ID == reward.ID && r.Type == reward.Type);
            if (existing != null)
            {
                existing.Duplicates += reward.Duplicates;
                existing.Levels = existing.Type == CharacterReward.RewardType.Add ? existing.Levels + reward.Levels : System.Math.Max(existing.Levels, reward.Levels);
            }
            else
            {
                rewards.Add(reward.Clone());
            }
        }
    }
}
