/// <summary>
/// Copies of one collectable (defender, trap or spell card) in a reward, and the levels that come with them.
/// </summary>
public class CharacterReward
{
    public enum RewardType
    {
        // Levels are added to the collectable's level (inbox "Add")
        Add,
        // Levels is the level the collectable is raised to (inbox "Set")
        Set,
        // From a chest: the collectable was not owned yet; Levels are the levels gained
        NewHire,
        // From a chest: more copies of an owned collectable; Levels is its level
        Duplicate
    }

    public string ID;
    public int Duplicates;
    public int Levels;
    public RewardType Type;

    public CharacterReward(string id)
    {
        ID = id;
        Type = RewardType.Add;
    }

    public CharacterReward(string id, int duplicates, int levels, RewardType type)
    {
        ID = id;
        Duplicates = duplicates;
        Levels = levels;
        Type = type;
    }

    public CharacterReward Clone()
    {
        return new CharacterReward(ID, Duplicates, Levels, Type);
    }
}

/// <summary>
/// The kinds of CharacterReward, as the chest summary names them.
/// </summary>
public static class CharacterRewardType
{
    public const CharacterReward.RewardType NewHire = CharacterReward.RewardType.NewHire;
    public const CharacterReward.RewardType Duplicate = CharacterReward.RewardType.Duplicate;
}
