using System;
using System.IO;
using Player;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The settings jobs (settings and inbox tabs, volume, language, credits, cloud conflict, rate prompt), played as the
// Player plays them: each test starts a new profile and boots the game.
public class SettingsTests : IDisposable
{
    private static Wallet Gold => SingletonInstance<Profile>.Instance.GetWallet(Currency.SoftCurrency);

    private static string CloudFile => Path.Combine(Application.persistentDataPath, "cloud", "profile.json");

    private static GamePlayer NewGame()
    {
        Wipe();
        TestData.PastFirstTutorial();
        return TestData.Boot();
    }

    public void Dispose()
    {
        Wipe();
    }

    private static void Wipe()
    {
        // As a new process starts in the default language
        MelriLor.Localisation.Localisation.Instance.SetLanguage("English");
        TestData.Wipe();
    }

    private static GamePlayer Restart(GamePlayer player)
    {
        player.Execute("quit");
        return TestData.Boot();
    }

    [Fact]
    public void SettingsShowsItsTabAndTheInboxTabAndBackReturnsToSettingsThenCloses()
    {
        GamePlayer player = NewGame();
        player.Execute("press TopBar.OnSettingsClicked");
        player.Execute("wait 1");
        string shown = player.Execute("show");
        Assert.Contains("Popup: Settings", shown);
        Assert.Contains("Label: Music\n", shown);
        Assert.DoesNotContain("Text: No messages", shown);

        player.Execute("press SettingsPopup.ShowTab(1)");
        shown = player.Execute("show");
        Assert.Contains("Text: No messages", shown);
        Assert.DoesNotContain("Label: Music\n", shown);

        player.Execute("back");
        shown = player.Execute("show");
        Assert.Contains("Popup: Settings", shown);
        Assert.Contains("Label: Music\n", shown);

        player.Execute("back");
        player.Execute("wait 1");
        Assert.DoesNotContain("Popup: Settings", player.Execute("show"));
    }

    [Fact]
    public void MovingTheMusicSliderAndMutingSoundsAreKeptAfterARestart()
    {
        GamePlayer player = NewGame();
        player.Execute("press TopBar.OnSettingsClicked");
        player.Execute("wait 1");
        player.Execute("press Slider.set_value(0.25) 0");
        player.Execute("press Toggle.set_isOn(true) 1");
        player.Execute("press SettingsPopup.OnCloseClicked");
        player.Execute("wait 1");

        player = Restart(player);
        AudioManager audio = ManagerCollection.Get<AudioManager>();
        Assert.Equal(0.25f, audio.GetChannel(VolumeControl.Channel.Music).GetVolumePercent(), 3);
        Assert.False(audio.MusicMuted);
        Assert.True(audio.SoundsMuted);
        player.Execute("press TopBar.OnSettingsClicked");
        player.Execute("wait 1");
        Assert.Equal(0.25f, Engine.FindAll<Slider>()[0].value, 3);
        Assert.True(Engine.FindAll<Toggle>()[1].isOn);
    }

    [Fact]
    public void TheMusicSliderMovedToItsEndSilencesTheMusic()
    {
        GamePlayer player = NewGame();
        player.Execute("press TopBar.OnSettingsClicked");
        player.Execute("wait 1");
        player.Execute("press Slider.set_value(0) 0");
        Assert.Equal(0f, ManagerCollection.Get<AudioManager>().GetChannel(VolumeControl.Channel.Music).GetVolumePercent(), 2);
    }

    [Fact]
    public void PickingFrenchShowsTheFrenchTextsAndKeepsThemAfterARestart()
    {
        GamePlayer player = NewGame();
        player.Execute("press TopBar.OnSettingsClicked");
        player.Execute("wait 1");
        player.Execute("press SettingsTab.OnLanguage");
        player.Execute("wait 1");
        string shown = player.Execute("show");
        Assert.Contains("LanguageName: English\nLanguageName: Français", shown);
        Assert.Contains("RoomName: Lair", shown);

        player.Execute("press LanguageToggle.OnClicked 1");
        shown = player.Execute("show");
        Assert.Contains("RoomName: Antre", shown);
        Assert.Contains("LocationName: 1. Le Donjon", shown);
        Assert.Contains("Label: Musique", shown);

        player = Restart(player);
        Assert.Contains("RoomName: Antre", player.Execute("show"));
    }

    [Fact]
    public void TheCreditsListTheirTitlesAndNames()
    {
        GamePlayer player = NewGame();
        player.Execute("press TopBar.OnSettingsClicked");
        player.Execute("wait 1");
        player.Execute("press SettingsTab.OnCredits");
        player.Execute("wait 1");
        string shown = player.Execute("show");
        Assert.Contains("Popup: Credits", shown);
        Assert.Contains("Title: Development Team\nName: Programming\n", shown);
        Assert.Contains("Name: All rights reserved.", shown);
    }

    [Fact]
    public void AnotherProfileInTheCloudIsOfferedBesideTheDevicesAndPickingItLoadsItForGood()
    {
        GamePlayer player = NewGame();
        player.Execute("quit");
        string cloudCopy = File.ReadAllText(CloudFile);

        player = TestData.Boot();
        Gold.Add(5000, EconomyTracking.Context.Debug);
        player.Execute("quit");
        File.WriteAllText(CloudFile, cloudCopy);

        player = TestData.Boot();
        string shown = player.Execute("show");
        Assert.Contains("Popup: CloudConflict", shown);
        Assert.Contains("m_cashText: 5,00", shown);
        Assert.Contains("m_cashText: 1.00", shown);
        player.Execute("press CloudConflictPopup.SelectCloudSave");
        player.Execute("press CloudConflictPopup.ConfirmSelection");
        player.Execute("wait 1");
        Assert.True(App.CurrentLoadStep == App.LoadStep.Completed);
        Assert.InRange(Gold.Value, 1.0, 100.0);

        player = Restart(player);
        Assert.DoesNotContain("Popup: CloudConflict", player.Execute("show"));
        Assert.InRange(Gold.Value, 1.0, 100.0);
    }

    // Another device's cloud copy brings that profile's PCubed user, which the backend (every device's) lets log in here
    [Fact]
    public void AnotherDevicesCloudCopyPickedHereLogsInAsItsPCubedUserAndGetsTheInbox()
    {
        string thisDevice = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
        UseDevice(thisDevice + "-other");
        GamePlayer player = NewGame();
        long otherUser = ManagerCollection.Get<OnlineServiceManager>().GetPCubedService<MelriLor.PCubed.Services.UserService>().CurrentUser.PCubedID;
        player.Execute("quit");
        string cloudCopy = File.ReadAllText(CloudFile);
        Wipe();

        UseDevice(thisDevice);
        player = NewGame();
        Gold.Add(5000, EconomyTracking.Context.Debug);
        player.Execute("quit");
        File.WriteAllText(CloudFile, cloudCopy);
        player = TestData.Boot();
        player.Execute("press CloudConflictPopup.SelectCloudSave");
        player.Execute("press CloudConflictPopup.ConfirmSelection");
        player.Execute("quit");
        string boot = Logged(() => player = TestData.Boot());
        Assert.Contains("Logged in with user " + otherUser + "\n", boot);
        Assert.Contains("InboxManager: Received", boot);
    }

    private static void UseDevice(string dataFolder)
    {
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataFolder);
        MelriLor.CloudSave.CloudSaveManager.Shutdown();
    }

    [Fact]
    public void BuyingTheSecondLocationOpensTheRatePromptAndBackClosesIt()
    {
        GamePlayer player = NewGame();
        player.Execute("press RoomUIUnpurchasedState.OnBuyButton");
        player.Execute("press TopBar.NavigationRightPressed");
        player.Execute("wait 1");
        Gold.Add(251000, EconomyTracking.Context.Debug);
        player.Execute("press EnvironmentUI._OnUnlockLocation");
        player.Execute("wait 1");
        Assert.Contains("Popup: RateGame", player.Execute("show"));

        player.Execute("back");
        player.Execute("wait 1");
        Assert.DoesNotContain("Popup: RateGame", player.Execute("show"));
    }

    private const string Messages = @"{""Messages"": [
      {""GUID"": ""gift-50"", ""RecipientType"": 0, ""MessageType"": 1, ""ExpiryTime"": 4102444800,
       ""Data"": {""title"": ""A gift"", ""text"": ""Fifty gems"", ""PremiumCurrency"": 50}},
      {""GUID"": ""gift-20"", ""RecipientType"": 0, ""MessageType"": 1, ""ExpiryTime"": 0,
       ""Data"": {""title"": ""Another gift"", ""text"": ""Twenty gems"", ""PremiumCurrency"": 20}},
      {""GUID"": ""gift-5"", ""RecipientType"": 0, ""MessageType"": 0, ""ExpiryTime"": 0,
       ""Data"": {""title"": ""Sorry"", ""text"": ""Five gems"", ""PremiumCurrency"": 5}},
      {""GUID"": ""gift-expired"", ""RecipientType"": 0, ""MessageType"": 1, ""ExpiryTime"": 1000000000,
       ""Data"": {""title"": ""Too late"", ""text"": ""Expired gems"", ""PremiumCurrency"": 999}},
      {""GUID"": ""gm-gold"", ""RecipientType"": 0, ""MessageType"": 2, ""ExpiryTime"": 0,
       ""Data"": {""title"": ""GM"", ""text"": ""Gold set"", ""Command"": ""4"", ""CommandParameter"": ""12345""}}
    ]}";

    private static Wallet Gems => SingletonInstance<Profile>.Instance.GetWallet(Currency.PremiumCurrency);

    [Fact]
    public void GiftsShowInTheInboxWithABadgeAndClaimingGrantsEachOnceAndAGMCommandRunsOnce()
    {
        TestData.PCubedFile("Messages.json", Messages);
        try
        {
            GamePlayer player = NewGame();
            player.Execute("wait 2");
            Assert.Contains("BadgeCount: 4", player.Execute("show"));
            player.Execute("press TopBar.OnSettingsClicked");
            player.Execute("wait 1");
            player.Execute("press SettingsPopup.ShowTab(1)");
            string shown = player.Execute("show");
            Assert.Contains("Title: A gift\nBody: Fifty gems", shown);
            Assert.Contains("Title: GM\nBody: Gold set", shown);
            Assert.DoesNotContain("Too late", shown);

            player.Execute("press InboxItem.CollectPressed 0");
            Assert.Equal(50.0, Gems.Value);
            player.Execute("press InboxItem.CollectPressed 2");
            Assert.Equal(12345.0, Gold.Value);
            Gold.Add(1000, EconomyTracking.Context.Debug);

            player.Execute("press SettingsPopup.OnClaimAllClicked");
            player.Execute("press SettingsPopup.OnClaimAllClicked");
            Assert.Equal(75.0, Gems.Value);
            Assert.Contains("Text: No messages", player.Execute("show"));

            player = Restart(player);
            player.Execute("press TopBar.OnSettingsClicked");
            player.Execute("wait 1");
            player.Execute("press SettingsPopup.ShowTab(1)");
            Assert.Contains("Text: No messages", player.Execute("show"));
            Assert.Equal(75.0, Gems.Value);
            Assert.True(Gold.Value >= 13345.0);
        }
        finally
        {
            TestData.PCubedFile("Messages.json", null);
        }
    }

    [Fact]
    public void AGMCommandWhoseParameterIsNoNumberLeavesTheGoldAndStaysInTheInbox()
    {
        TestData.PCubedFile("Messages.json", @"{""Messages"": [{""GUID"": ""gm-bad"", ""RecipientType"": 0, ""MessageType"": 2, ""ExpiryTime"": 0,
            ""Data"": {""title"": ""GM"", ""text"": ""Gold set"", ""Command"": ""4"", ""CommandParameter"": ""lots""}}]}");
        try
        {
            GamePlayer player = NewGame();
            player.Execute("wait 2");
            Gold.Add(1000, EconomyTracking.Context.Debug);
            double gold = Gold.Value;
            player.Execute("press TopBar.OnSettingsClicked");
            player.Execute("wait 1");
            player.Execute("press SettingsPopup.ShowTab(1)");
            player.Execute("press InboxItem.CollectPressed 0");
            Assert.Equal(gold, Gold.Value);
            Assert.Contains("Title: GM\nBody: Gold set", player.Execute("show"));
        }
        finally
        {
            TestData.PCubedFile("Messages.json", null);
        }
    }

    [Fact]
    public void TheGoButtonOfAGMCommandRunsIt()
    {
        TestData.PCubedFile("Messages.json", @"{""Messages"": [{""GUID"": ""gm-go"", ""RecipientType"": 0, ""MessageType"": 2, ""ExpiryTime"": 0,
            ""Data"": {""title"": ""GM"", ""text"": ""Gold set"", ""Command"": ""4"", ""CommandParameter"": ""12345""}}]}");
        try
        {
            GamePlayer player = NewGame();
            player.Execute("wait 2");
            player.Execute("press TopBar.OnSettingsClicked");
            player.Execute("wait 1");
            player.Execute("press SettingsPopup.ShowTab(1)");
            player.Execute("press InboxItem.GoPressed 0");
            Assert.Equal(12345.0, Gold.Value);
            Assert.Contains("Text: No messages", player.Execute("show"));
        }
        finally
        {
            TestData.PCubedFile("Messages.json", null);
        }
    }

    private static string Logged(Action action) => TestData.Logged(action);

    [Fact]
    public void TheDungeonMusicPlaysOnBootOnceUnlockedAndATapOnASoundingButtonPlaysItsSound()
    {
        GamePlayer player = NewGame();
        player.Execute("press RoomUIUnpurchasedState.OnBuyButton");
        player.Execute("wait 1");
        player.Execute("quit");
        string boot = Logged(() => player = TestData.Boot());
        Assert.Contains("AudioSource | Music_Dungeon plays music_dungeon", boot);
        Assert.Equal(MusicKey.Dungeon, ManagerCollection.Get<MusicManager>().CurrentTrackType);

        string tapped = Logged(() => player.Execute("press TopBar.OnSettingsClicked"));
        Assert.Contains("plays ui_button_generic", tapped);
        player.Execute("wait 1");
        Assert.Contains("Popup: Settings", player.Execute("show"));
    }

    [Fact]
    public void TheTrackingProvidersGetTheGamesEventsAndPassOnThoseTheirRulesPick()
    {
        TestData.Wipe();
        TestData.PastFirstTutorial();
        GamePlayer player = null;
        string boot = Logged(() => player = TestData.Boot());
        Assert.Contains("Analytics | funnel.boot Step=1,", boot);
        Assert.DoesNotContain("[AppsFlyer]", boot);

        // Buying the second location: its environment unlock goes on to both, once
        player.Execute("press RoomUIUnpurchasedState.OnBuyButton");
        player.Execute("press TopBar.NavigationRightPressed");
        player.Execute("wait 1");
        Gold.Add(251000, EconomyTracking.Context.Debug);
        string unlocked = Logged(() => player.Execute("press EnvironmentUI._OnUnlockLocation"));
        Assert.Single(unlocked.Split('\n'), line => line.Contains("[Facebook] App event environment_unlock_1"));
        Assert.Single(unlocked.Split('\n'), line => line.Contains("[AppsFlyer] In-app event environment_unlock_1"));
        player.Execute("back");
        player.Execute("wait 1");

        // A watched video goes on to AppsFlyer
        player.Execute("press IVIDisplay.OnSuperChargerClicked");
        player.Execute("wait 1");
        Assert.Contains("[AppsFlyer] In-app event IVICompleted", Logged(() => player.Execute("press SuperChargerPopup.WatchVideo")));
    }
}
