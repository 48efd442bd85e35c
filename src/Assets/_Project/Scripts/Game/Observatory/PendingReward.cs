/// <summary>
/// One reward to display; ChestOpenSummary treats a non-null CharacterReward as a collection item
/// and otherwise reads CurrencyReward.
/// </summary>
public struct PendingReward
{
    public CharacterReward CharacterReward;
    public PendingRewardType Type;
    public double CurrencyReward;

    public PendingReward(PendingRewardType type, CharacterReward reward, double currencyReward)
    {
        Type = type;
        CharacterReward = reward;
        CurrencyReward = currencyReward;
    }
}
