using System;
using System.Diagnostics;
using System.IO;
using Player;
using Xunit;

public class BootTests
{
    [Fact]
    public void TheGameBootsToTheDungeonWithTheWalletAndTheRoomsOnScreen()
    {
        new GamePlayer().Start();

        Assert.Equal(App.LoadStep.Completed, App.CurrentLoadStep);
        string screen = new GamePlayer().Execute("show");
        Assert.Contains("SoftCurrencyText: 1.00", screen);
        Assert.Contains("RoomName: Lair", screen);
        Assert.Contains("RoomName: Workshop", screen);
    }

    [Fact]
    public void AWalletValueIsKeptAcrossAQuitAndARestart()
    {
        var player = new GamePlayer();
        player.Start();
        SingletonInstance<Profile>.Instance.GetWallet(Currency.PremiumCurrency).Add(25, EconomyTracking.Context.Debug);

        player.Execute("quit");
        new GamePlayer().Start();

        Assert.Equal(25, SingletonInstance<Profile>.Instance.GetWallet(Currency.PremiumCurrency).Value);
    }

    [Fact]
    public void TheBackButtonAsksBeforeQuittingAndConfirmingSavesAndQuits()
    {
        string dataDir = Path.Combine(Path.GetTempPath(), "game-tests-exit-" + Guid.NewGuid().ToString("N"));

        string first = RunPlayer(dataDir, "wait 1", "press TutorialPopup.OnInteraction", "wait 1", "press RoomUIUnpurchasedState.OnBuyButton", "wait 1",
            "press TutorialPopup.OnInteraction", "wait 1", "back", "wait 1", "show", "press ExitConfirmationPopup._Confirm", "wait 5");
        Assert.Contains("Popup: ExitConfirmation", first);

        string second = RunPlayer(dataDir, "show", "quit");
        Assert.Contains("Count: 1", second);
    }

    // The Player as its own process: confirming the exit ends the process, as it ends the app on a phone.
    private static string RunPlayer(string dataDir, params string[] commands)
    {
        var start = new ProcessStartInfo("dotnet", typeof(GamePlayer).Assembly.Location)
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            UseShellExecute = false
        };
        start.Environment["GAME_DATA_DIR"] = dataDir;
        using (Process process = Process.Start(start))
        {
            var output = process.StandardOutput.ReadToEndAsync();
            foreach (string command in commands)
            {
                process.StandardInput.WriteLine(command);
            }
            process.StandardInput.Close();
            Assert.True(process.WaitForExit(120000));
            return output.Result;
        }
    }
}
