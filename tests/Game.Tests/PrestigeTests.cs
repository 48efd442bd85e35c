using System;
using Clicker.Core;
using Player;
using UnityEngine;
using Xunit;

// Prestige and relics, played as the Player plays them: each test starts a new profile and boots the game.
public class PrestigeTests : IDisposable
{
    private static Wallet Gold => SingletonInstance<Profile>.Instance.GetWallet(Currency.SoftCurrency);

    private static Wallet DungeonDollars => SingletonInstance<Profile>.Instance.GetWallet(Currency.PrestigeCurrency);

    private static PrestigeMenuScreen Menu => ManagerCollection.Get<SceneTransitionManager>().GetCurrentPopup<PrestigeMenuScreen>();

    public void Dispose()
    {
        TestData.Wipe();
    }

    // The relic views' field that refers to their own prestige screen points at it, as in the scene file
    [Fact]
    public void ThePrestigePopupHoldsOnePrestigeScreen()
    {
        GamePlayer player = TestData.NewGame();
        player.Execute("press BottomBar.OnPrestigeClicked");
        player.Execute("wait 1");
        Assert.Single(Engine.FindAll<PrestigeMenuScreen>());
    }

    // The first location's six rooms bought earn one dungeon dollar, five none
    private static void BuyRooms(GamePlayer player, int rooms)
    {
        Gold.Add(2000000, EconomyTracking.Context.Debug);
        for (int i = 0; i < rooms; i++)
        {
            player.Execute("press RoomUIUnpurchasedState.OnBuyButton");
        }
        Assert.Equal(rooms, ManagerCollection.Get<CurrencyGeneratorManager>().GeneratorsUnlocked);
    }

    // Taps the tutorial's speech away, line by line
    private static void TapThroughSpeech(GamePlayer player)
    {
        for (int i = 0; i < 5 && player.Execute("show").Contains("SpeechText:"); i++)
        {
            player.Execute("wait 1");
            player.Execute("press TutorialPopup.OnInteraction");
        }
        player.Execute("wait 1");
    }

    private static void OpenPrestige(GamePlayer player)
    {
        player.Execute("press BottomBar.OnPrestigeClicked");
        Assert.True(Engine.RunUntil(() => Menu != null, 5f));
    }

    // With nothing to earn the menu disables its prestige button, which takes no press
    [Fact]
    public void WithoutARewardThePrestigeButtonIsDisabledAndTakesNoPress()
    {
        GamePlayer player = TestData.NewGame();
        BuyRooms(player, 5);
        OpenPrestige(player);
        player.Execute("wait 1");
        TapThroughSpeech(player);
        Assert.Contains("m_RewardText: 0.00", player.Execute("show"));

        Assert.Equal("The button of PrestigeMenuScreen.Prestige is disabled: the tap does nothing\n", player.Execute("press PrestigeMenuScreen.Prestige"));
        player.Execute("press PrestigeMenuScreen.ConfirmPrestige");
        Assert.Equal(5, ManagerCollection.Get<CurrencyGeneratorManager>().GeneratorsUnlocked);
        Assert.Equal(0, DungeonDollars.Value);
    }

    [Fact]
    public void PrestigeOnceTheEntryHasPlayedResetsGoldAndRoomsAndGrantsDungeonDollars()
    {
        GamePlayer player = TestData.NewGame();
        BuyRooms(player, 6);
        OpenPrestige(player);

        // Before its entry animation has played the menu takes no presses
        Assert.Equal(PrestigeMenuScreen.State.Entry, Menu.CurrentState);
        player.Execute("press PrestigeMenuScreen.Prestige");
        player.Execute("press PrestigeMenuScreen.ConfirmPrestige");
        Assert.Equal(0, DungeonDollars.Value);
        Assert.Equal(6, ManagerCollection.Get<CurrencyGeneratorManager>().GeneratorsUnlocked);

        // Entering the boss room the first time, the tutorial tells what prestige does
        player.Execute("wait 1");
        Assert.Contains("SpeechText: This is the Boss Room", player.Execute("show"));
        TapThroughSpeech(player);
        Assert.True(ManagerCollection.Get<TutorialManager>().IsTutorialFinished("BOSSROOM_ENTER"));

        player.Execute("press PrestigeMenuScreen.Prestige");
        player.Execute("wait 1");
        Assert.Equal(PrestigeMenuScreen.State.Confirm, Menu.CurrentState);
        player.Execute("press PrestigeMenuScreen.ConfirmPrestige");
        player.Execute("wait 1");

        Assert.Equal(1, DungeonDollars.Value);
        Assert.Equal(Profile.DefaultSoftCurrency, Gold.Value);
        Assert.Equal(0, ManagerCollection.Get<CurrencyGeneratorManager>().GeneratorsUnlocked);
        Assert.Equal(PrestigeMenuScreen.State.Completed, Menu.CurrentState);
        // With dungeon dollars to spend, the tutorial asks for the first relic
        Assert.Contains("SpeechText: You have Dungeon Dollars!", player.Execute("show"));
    }

    [Fact]
    public void ConjuringARelicSpendsDungeonDollarsLevellingItSpendsMoreAndRaisesItsBonusAndRelicsSurviveARestart()
    {
        GamePlayer player = TestData.NewGame();
        DungeonDollars.Add(3, EconomyTracking.Context.Debug);
        OpenPrestige(player);
        player.Execute("wait 1");
        TapThroughSpeech(player);

        player.Execute("press PrestigeMenuScreen.OpenConjure");
        player.Execute("press PrestigeMenuScreen.OpenConjureNewArtifact");
        Assert.True(Engine.RunUntil(() => ManagerCollection.Get<SceneTransitionManager>().CurrentPopupOrSectionType == PopupType.ArtifactConjured, 5f));
        Assert.Equal(2, DungeonDollars.Value);
        Artifact relic = Assert.Single(ManagerCollection.Get<ArtifactManager>().OwnedArtifacts);
        Assert.Equal(1, relic.Level);
        // Once its opening has played, back closes the conjured popup
        player.Execute("wait 1");
        player.Execute("back");
        player.Execute("wait 1");
        Assert.Equal(PopupType.Prestige, ManagerCollection.Get<SceneTransitionManager>().CurrentPopupOrSectionType);

        player.Execute("press ArtifactSelectItem.ArtifactPressed");
        string before = player.Execute("show");
        float power = relic.DeterminePowerLevel();
        player.Execute("press ArtifactItemView.LevelUpPressed");
        Assert.Equal(0, DungeonDollars.Value);
        Assert.Equal(2, relic.Level);
        Assert.True(relic.DeterminePowerLevel() > power);
        Assert.NotEqual(before, player.Execute("show"));

        player.Execute("quit");
        player = new GamePlayer();
        player.Start();
        relic = Assert.Single(ManagerCollection.Get<ArtifactManager>().OwnedArtifacts);
        Assert.Equal(2, relic.Level);
        Assert.Equal(0, DungeonDollars.Value);
    }
}
