using System;
using MelriLor.Core.Storage;
using Player;
using UnityEngine;
using Xunit;

// The tutorial, played as the Player plays it: its speech, its finger and darkening, and the operators' skip message.
public class TutorialTests : IDisposable
{
    private static TutorialManager Tutorials => ManagerCollection.Get<TutorialManager>();

    private static readonly string[] s_tutorialIds =
    {
        "APP_START", "FIRST_ROOM_MULTIBUY", "SECOND_ROOM_DAILY_LOGIN", "THIRD_ROOM_STORE_WHEEL", "FOURTH_ROOM_RAIDS",
        "FIRST_RAID_PVP", "PVP_ABOUT_KEYS", "BOSSROOM_ENTER", "BOSSROOM_MADETECH"
    };

    public void Dispose()
    {
        TestData.PCubedFile("Messages.json", null);
        TestData.Wipe();
    }

    [Fact]
    public void ANewProfileSpeaksPointsAtTheFirstRoomAndCompletesOnceItIsBoughtForGood()
    {
        TestData.Wipe();
        GamePlayer player = TestData.Boot();
        player.Execute("wait 1");
        Assert.Equal("APP_START", Tutorials.ActiveTutorialID);
        Assert.Contains("SpeechText: Welcome to your new dungeon", player.Execute("show"));
        Assert.Empty(Engine.FindAll<TutorialFinger>());
        // The speech takes every tap while it is open
        Assert.Equal("The screen is covered by TutorialPopup.OnInteraction: the tap does nothing\n", player.Execute("press RoomUIUnpurchasedState.OnBuyButton"));

        // Sending the speech away (the back button, as a tap on it) points the finger at the first room, the rest of the screen darkened
        player.Execute("back");
        player.Execute("wait 1");
        Assert.DoesNotContain("SpeechText:", player.Execute("show"));
        Assert.Single(Engine.FindAll<TutorialFinger>());
        Assert.Single(Engine.FindAll<TutorialDarkenator>());

        player.Execute("press RoomUIUnpurchasedState.OnBuyButton");
        player.Execute("wait 1");
        Assert.Empty(Engine.FindAll<TutorialFinger>());
        Assert.Empty(Engine.FindAll<TutorialDarkenator>());
        Assert.Contains("SpeechText: Well done!", player.Execute("show"));
        player.Execute("press TutorialPopup.OnInteraction");
        player.Execute("wait 1");
        Assert.True(Tutorials.IsTutorialFinished("APP_START"));
        Assert.True(ManagerCollection.Get<GameAreaManager>().GetArea(GameAreas.MusicOnBoot).IsAvailable);
        // The next tutorial of the chain has run on the bought room
        Assert.True(ManagerCollection.Get<GameAreaManager>().GetArea(GameAreas.Multibuy).IsAvailable);

        player.Execute("quit");
        player = TestData.Boot();
        player.Execute("wait 1");
        Assert.False(Tutorials.IsTutorialActive());
        Assert.DoesNotContain("SpeechText:", player.Execute("show"));
        Assert.True(ManagerCollection.Get<GameAreaManager>().GetArea(GameAreas.MusicOnBoot).IsAvailable);
    }

    [Fact]
    public void TheOperatorsSkipMessageCompletesEveryTutorial()
    {
        TestData.Wipe();
        GamePlayer player = TestData.Boot();
        player.Execute("wait 1");
        Assert.True(Tutorials.IsTutorialActive());
        player.Execute("quit");

        // An admin command message (InboxMessageCommand.SkipNUF), claimed as it arrives
        TestData.PCubedFile("Messages.json", "{\"Messages\": [{\"GUID\": \"skip-tutorial\", \"RecipientType\": 0, \"RecipientID\": 0, "
            + "\"MessageType\": 2, \"ExpiryTime\": 0, \"Data\": {\"Command\": \"1\", \"AutoClaim\": true}}]}");
        player = TestData.Boot();
        player.Execute("wait 1");
        Assert.False(Tutorials.IsTutorialActive());
        Assert.DoesNotContain("SpeechText:", player.Execute("show"));
        foreach (string id in s_tutorialIds)
        {
            Assert.True(Tutorials.IsTutorialFinished(id), id);
        }
        Assert.True(ManagerCollection.Get<GameAreaManager>().GetArea(GameAreas.PvPRaids).IsAvailable);
    }
}
