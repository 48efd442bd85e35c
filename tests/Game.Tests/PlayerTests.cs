using System;
using Clicker.Core;
using Player;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PlayerTests : IDisposable
{
    // The tests that follow find a new profile
    public void Dispose()
    {
        TestData.Wipe();
    }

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

    [Fact]
    public void APressPassesTheButtonsArgumentSoTheHubsLeaderboardTabShowsItsRows()
    {
        GamePlayer player = TestData.NewGame();
        player.Execute("press RoomUIUnpurchasedState.OnBuyButton");
        player.Execute("wait 5");
        // The hub's button stays hidden until PvP opens
        Assert.Equal("The button of BottomBar.OnPvPHubClicked is hidden: the tap does nothing\n", player.Execute("press BottomBar.OnPvPHubClicked"));
        Assert.DoesNotContain("Popup: PvPHub", player.Execute("show"));
        TestData.OpenPvP();
        player.Execute("press BottomBar.OnPvPHubClicked");
        player.Execute("wait 3");
        Assert.DoesNotContain("m_scoreText", player.Execute("show"));

        Assert.Equal(string.Empty, player.Execute("press PVPHubPopupNew._TabPressed(1)"));
        player.Execute("wait 3");

        string screen = player.Execute("show");
        Assert.Contains("Popup: PvPHub", screen);
        Assert.Contains("m_rankText: 1", screen);
        Assert.Contains("m_scoreText: ", screen);
        Assert.StartsWith("No public handler", player.Execute("press PVPHubPopupNew._TabPressed(leaderboard)"));
    }

    [Fact]
    public void TypingFillsTheTappedInputFieldAndEndsItsEdit()
    {
        TestData.NewGame();
        var first = Engine.Place("First", null, typeof(InputField)).GetComponent<InputField>();
        var second = Engine.Place("Second", null, typeof(InputField)).GetComponent<InputField>();
        string changed = null;
        second.onValueChanged.AddListener(text => changed = text);
        var player = new GamePlayer();

        player.Execute("press InputField.ActivateInputField 1");
        player.Execute("type Grim Fang");

        Assert.Equal(string.Empty, first.text);
        Assert.Equal("Grim Fang", second.text);
        Assert.Equal("Grim Fang", changed);
    }

    private static Defender Imp => ManagerCollection.Get<CharacterManager>().GetDefenderByStringId("imp");

    private static Defender AssignedToTheFirstRoom => ManagerCollection.Get<DefenseSetupManager>().GetCurrentDefenseSetup().GetAssignedCharacter(0, 0);

    [Fact]
    public void ADefenderAssignedToARoomIsStillThereAfterQuitAndANewStart()
    {
        GamePlayer player = TestData.NewGame();
        player.Execute("press RoomUIUnpurchasedState.OnBuyButton");
        // An imp, as the first raid chest gives it
        Imp.AddDuplicates(1);

        foreach (string command in new[] { "press RoomUIPurchasedState.StartDefenderSelection", "press DefenderSelectItem.OnClicked", "press CollectableInfoPopup.SelectPressed" })
        {
            player.Execute(command);
            player.Execute("wait 1");
        }
        Assert.Same(Imp, AssignedToTheFirstRoom);

        player.Execute("quit");
        new GamePlayer().Start();

        Assert.NotNull(Imp);
        Assert.Same(Imp, AssignedToTheFirstRoom);
    }

    [Fact]
    public void GoingToTheBackgroundSchedulesTheNotificationsAndComingBackClearsThem()
    {
        var player = new GamePlayer();
        player.Start();
        var log = new System.IO.StringWriter();
        System.IO.TextWriter console = Console.Out;
        Console.SetOut(log);
        try
        {
            player.Execute("background");
            Assert.Contains("LocalNotifications | Scheduled", log.ToString());
            Assert.DoesNotContain("LocalNotifications | Cancelled", log.ToString());

            player.Execute("resume");
            Assert.Contains("LocalNotifications | Cancelled all", log.ToString());
            Assert.False(player.HasQuit);
        }
        finally
        {
            Console.SetOut(console);
        }
    }
}
