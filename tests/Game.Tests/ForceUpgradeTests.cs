using System;
using Player;
using Xunit;

// The force upgrade: the PCubed operators' required client version (Client.json) refuses an older build's login, and
// the game shows the force-upgrade dialog, whose button opens the store page.
public class ForceUpgradeTests : IDisposable
{
    public void Dispose()
    {
        TestData.PCubedFile("Client.json", null);
        TestData.Wipe();
    }

    [Fact]
    public void ABuildOlderThanTheRequiredVersionShowsTheDialogWhoseButtonOpensTheStoreAndACurrentOneShowsNothing()
    {
        TestData.PCubedFile("Client.json", "{\"RequiredVersion\": \"1.0.1\"}");
        // A new profile, whose tutorial speech is open under the dialog
        TestData.Wipe();
        GamePlayer player = TestData.Boot();
        player.Execute("wait 5");
        string shown = player.Execute("show");
        Assert.Contains("Title: Update required", shown);
        Assert.Contains("Button: Update", shown);
        Assert.Contains("SpeechText: Welcome", shown);

        string pressed = TestData.Logged(() => player.Execute("press UIModalMessageView.OnButtonPressed"));
        Assert.Contains("Application.OpenURL: " + DKCForcedUpgradeHandler.ForceUpgradeLink, pressed);
        Assert.DoesNotContain("Title: Update required", player.Execute("show"));

        // The shipped requirement is this build's own version
        player.Execute("quit");
        TestData.PCubedFile("Client.json", null);
        player = TestData.Boot();
        Assert.DoesNotContain("Title: Update required", player.Execute("show"));
    }
}
