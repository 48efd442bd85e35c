using Player;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PlayerTests
{
    [Fact]
    public void PlayerRunsFramesAndQuits()
    {
        var player = new GamePlayer();
        player.Start();
        float before = Time.time;

        player.Execute("wait 1");
        Assert.InRange(Time.time - before, 0.99f, 1.01f);
        Assert.False(player.HasQuit);

        player.Execute("quit");
        Assert.True(player.HasQuit);
    }

    [Fact]
    public void CountBadgeShowsTheCountUpToNineThenNinePlus()
    {
        new GamePlayer().Start();
        var badge = Engine.Place("Badge", null, typeof(CountBadge)).GetComponent<CountBadge>();
        Text text = badge.GetComponentInChildren<Text>();

        badge.SetCount(9);
        Assert.Equal("9", text.text);

        badge.SetCount(10);
        Assert.Equal("9+", text.text);
    }
}
