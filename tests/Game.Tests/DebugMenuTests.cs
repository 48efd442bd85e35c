using System;
using System.Text.RegularExpressions;
using Player;
using UnityEngine;
using Xunit;

// The debug menu's jobs, played as the Player plays them: each test starts a new profile, boots the game and opens
// the menu with a press of SceneTransitionManager.ShowPopup(Debug), then the page with DebugMenuPopup.ShowTab.
public class DebugMenuTests : IDisposable
{
    private const int Raiding = 1, Defenders = 2, SpellCards = 3, Chests = 4, DailyLogin = 5;

    private static bool MenuOpen => Engine.FindAll<DebugMenuPopup>().Count > 0;

    private static void OpenMenu(GamePlayer player, int tab)
    {
        player.Execute("press SceneTransitionManager.ShowPopup(Debug)");
        player.Execute("press DebugMenuPopup.ShowTab(" + tab + ")");
    }

    // Types into the index-th input field shown
    private static void Type(GamePlayer player, int field, string text)
    {
        player.Execute("press InputField.ActivateInputField " + field);
        player.Execute("type " + text);
    }

    private static string Shown(GamePlayer player, string name)
    {
        Match match = Regex.Match(player.Execute("show"), "^" + name + ": (.*)$", RegexOptions.Multiline);
        return match.Success ? match.Groups[1].Value : null;
    }

    public void Dispose()
    {
        TestData.Wipe();
    }

    [Fact]
    public void TheWalletScreenSetsTheGemsTheTopBarShows()
    {
        GamePlayer player = TestData.NewGame();
        OpenMenu(player, 0);
        player.Execute("press Slider.set_value(500)");
        player.Execute("press DebugWalletScreen.DebugSetMoney(1)");

        Assert.Equal("500", Shown(player, "PremiumCurrencyText"));
        Assert.Equal(500.0, SingletonInstance<Profile>.Instance.GetWallet(Currency.PremiumCurrency).Value);
    }

    [Fact]
    public void TheRaidingScreenStartsAnAuditAndClosesTheMenuWhichOpensAgain()
    {
        GamePlayer player = TestData.NewGame();
        player.Execute("press RoomUIUnpurchasedState.OnBuyButton");
        OpenMenu(player, Raiding);
        RaidManager raids = ManagerCollection.Get<RaidManager>();
        Assert.False(raids.IsInRaid());

        player.Execute("press DebugRaidingScreen.StartRaid");

        Assert.True(raids.IsInRaid());
        Assert.False(MenuOpen);
        player.Execute("press SceneTransitionManager.ShowPopup(Debug)");
        Assert.True(MenuOpen);
    }

    [Fact]
    public void TheDefendersScreenPromotesTheChosenDefenderByTheLevelsTypedAndNotByText()
    {
        GamePlayer player = TestData.NewGame();
        OpenMenu(player, Defenders);
        player.Execute("press DebugDefendersScreen.UnlockAllDefenders");
        string first = Shown(player, "m_idText");
        player.Execute("press DebugDefendersScreen.ChangeDefender(true)");
        Defender defender = ManagerCollection.Get<CharacterManager>().GetDefenderByStringId(Shown(player, "m_idText"));
        Assert.NotEqual(first, defender.Definition.ID);
        player.Execute("press DebugDefendersScreen.AddDuplicates");
        Assert.Equal(1, defender.Level);
        int health = defender.MaxHealth;

        Type(player, 1, "3");
        player.Execute("press DebugDefendersScreen.PromoteDefender");

        Assert.Equal(4, defender.Level);
        Assert.True(defender.MaxHealth > health);
        Assert.Equal("4", Shown(player, "m_levelText"));
        Type(player, 1, "three");
        player.Execute("press DebugDefendersScreen.PromoteDefender");
        Assert.Equal(4, defender.Level);
    }

    [Fact]
    public void TheSpellCardsScreenPromotesAnOwnedSpellCardByTheLevelsTyped()
    {
        GamePlayer player = TestData.NewGame();
        OpenMenu(player, SpellCards);
        player.Execute("press DebugSpellCardsScreen.UnlockAllSpellCards");
        SpellCard card = ManagerCollection.Get<SpellCardManager>().GetSpellCardByStringId(Shown(player, "m_idText"));
        Type(player, 1, "2");
        player.Execute("press DebugSpellCardsScreen.PromoteSpellCard");
        Assert.Equal(0, card.Level);

        Type(player, 0, "10");
        player.Execute("press DebugSpellCardsScreen.AddDuplicates");
        float power = card.DeterminePowerLevel();
        player.Execute("press DebugSpellCardsScreen.PromoteSpellCard");

        Assert.Equal(3, card.Level);
        Assert.True(card.DeterminePowerLevel() > power);
        Assert.StartsWith("3 / ", Shown(player, "m_levelText"));
        Type(player, 1, "x");
        player.Execute("press DebugSpellCardsScreen.PromoteSpellCard");
        Assert.Equal(3, card.Level);
    }

    [Fact]
    public void TheChestsScreenGrantsTheChestFilteredAndItsSummaryShowsWhatItGave()
    {
        GamePlayer player = TestData.NewGame();
        OpenMenu(player, Chests);
        Type(player, 0, "MonthlyCardChest");
        player.Execute("press DebugChestsScreen.FilterButtonPressed");
        Assert.Equal("MonthlyCardChest", Shown(player, "m_claimButtonText"));

        player.Execute("press DebugChestItem.ClaimButtonPressed");
        player.Execute("wait 1");

        Assert.False(MenuOpen);
        Assert.Equal(300.0, SingletonInstance<Profile>.Instance.GetWallet(Currency.PremiumCurrency).Value);
        string shown = player.Execute("show");
        Assert.StartsWith("Popup: ChestSummary", shown);
        Assert.Contains("m_premiumCurrencyText: +<img=premium/>300\n", shown);
    }

    [Fact]
    public void TheDailyLoginScreenResetsAClaimedCalendarSoItCanBeClaimedAgain()
    {
        GamePlayer player = TestData.NewGame();
        DailyLoginManager calendar = ManagerCollection.Get<DailyLoginManager>();
        for (int i = 0; i < 2; i++)
        {
            SingletonInstance<Profile>.Instance.GetWallet(Currency.SoftCurrency).Add(1000, EconomyTracking.Context.Debug);
            player.Execute("press RoomUIUnpurchasedState.OnBuyButton");
            player.Execute("wait 1");
        }
        player.Execute("press BottomBar.OnDailyLoginClicked");
        player.Execute("wait 1");
        player.Execute("press DailyLoginItem.ClaimButtonPressed");
        player.Execute("wait 1");
        player.Execute("press ChestOpenScreen._Close");
        player.Execute("wait 1");
        player.Execute("press DailyLoginPopup._Close");
        player.Execute("wait 1");
        Assert.Equal(1, calendar.NextRewardIndex);
        Assert.DoesNotContain("Exclamation: !", player.Execute("show"));

        OpenMenu(player, DailyLogin);
        player.Execute("press DebugDailyLoginScreen.ResetDailyLogin");
        player.Execute("wait 1");
        player.Execute("press DebugMenuPopup.Close");

        Assert.Contains("Exclamation: !", player.Execute("show"));
        player.Execute("press BottomBar.OnDailyLoginClicked");
        player.Execute("wait 1");
        Assert.Contains("DayNumber: Day 1\nRewardCount: 1\nType: Common Monster\nLabel: Claim\n", player.Execute("show"));
        player.Execute("press DailyLoginItem.ClaimButtonPressed");
        player.Execute("wait 1");
        Assert.Contains("Popup: ChestSummary", player.Execute("show"));
        Assert.Equal(1, calendar.NextRewardIndex);
    }
}
