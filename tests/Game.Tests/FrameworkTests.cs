using Player;
using UnityEngine;
using Xunit;

public class FrameworkTests
{
    [Fact]
    public void RestrictionsManagerLoadsTheDefaultRestrictionsFromTheShippedData()
    {
        new GamePlayer().Start();
        var manager = Engine.Place("RestrictionsManager", null, typeof(RestrictionsManager)).GetComponent<RestrictionsManager>();

        manager.LoadData(new ResourceDataLoader());

        Assert.Equal("default", manager.Restrictions.ID);
        Assert.Equal(50, manager.Restrictions.StartingPremiumCurrency);
        Assert.False(manager.IsGooglePlayGamesServicesAvailable);
    }
}
