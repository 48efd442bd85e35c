using UnityEngine;

/// <summary>
/// Responsible for tracking the amount of Gachas done per day for the free wheel.
/// </summary>
public class WheelCapManager : AbstractCapManager
{
    /// <summary>
    /// Storage key for the daily wheel count. Changing it drops counts saved under the old key.
    /// </summary>
    private const string PROFILE_KEY = "WheelCap";

    protected override string ProfileKey
    {
        get { return PROFILE_KEY; }
    }

    /// <summary>
    /// Runs after the profile loads. A WheelLimit of 0 leaves the cap disabled.
    /// </summary>
    public override void PostLoadProfile()
    {
        var restricions = ManagerCollection.Get<RestrictionsManager>();
        Cap = restricions.Restrictions.WheelLimit;
    }
}
