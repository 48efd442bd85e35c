/// <summary>
/// Tracks the chests bought with premium currency each day, capped by the restrictions' gacha limit (0 = no cap).
/// </summary>
public class ChestCapManager : AbstractCapManager
{
    private const string PROFILE_KEY = "ChestCap";

    protected override string ProfileKey
    {
        get { return PROFILE_KEY; }
    }

    public override void PostLoadProfile()
    {
        var restrictions = ManagerCollection.Get<RestrictionsManager>();
        Cap = restrictions.Restrictions.GachaLimit;
        ResetCounterIfNewDay();
    }

    public void ResetChestCounterIfNewDay()
    {
        ResetCounterIfNewDay();
    }
}
