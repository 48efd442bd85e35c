/// <summary>
/// A chest made in code around contents given directly (inbox rewards), with no chest of the database behind it,
/// so it is never kept in the profile.
/// </summary>
public class FakeChest : Chest
{
    public FakeChest(ChestType type, string id, ChestMode mode)
        : base(new ChestDefinition(id, type, mode))
    {
        IsSaveable = false;
    }

    public FakeChest(RewardContent content, EconomyTracking.Context context, ChestType type, string id, ChestMode mode)
        : this(type, id, mode)
    {
        AddContent(content, context);
    }
}
