using System;
using System.IO;
using System.Runtime.CompilerServices;

internal static class TestData
{
    // Each test run saves to a fresh folder of its own, never to the player's, and has a PCubed operators' folder of its own.
    [ModuleInitializer]
    internal static void UseFreshDataFolder()
    {
        string dir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
        Environment.SetEnvironmentVariable("PCUBED_DATA_DIR", dir + "-pcubed");
    }

    // What the PCubed operators send (README): writes Messages.json or Events.json to this run's PCUBED_DATA_DIR, or with
    // null removes it, so that the shipped file is read again. A test that writes one removes it when done.
    internal static void PCubedFile(string fileName, string json)
    {
        string dir = Environment.GetEnvironmentVariable("PCUBED_DATA_DIR");
        Directory.CreateDirectory(dir);
        string path = Path.Combine(dir, fileName);
        if (json != null)
        {
            File.WriteAllText(path, json);
        }
        else
        {
            File.Delete(path);
        }
    }

    // Quits the game and deletes its saved profile, here and in the cloud, so that the next start is a new player's.
    internal static void Wipe()
    {
        UnityEngine.Application.Quit();
        UnityEngine.PlayerPrefs.DeleteAll();
        string cloud = Path.Combine(UnityEngine.Application.persistentDataPath, "cloud");
        if (Directory.Exists(cloud))
        {
            Directory.Delete(cloud, true);
        }
    }

    // What the game writes to the log while the action runs
    internal static string Logged(Action action)
    {
        TextWriter console = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
        return log.ToString();
    }

    // The game booted as the Player boots it
    internal static Player.GamePlayer Boot()
    {
        var player = new Player.GamePlayer();
        player.Start();
        return player;
    }

    // A new player's game, past the first tutorial
    internal static Player.GamePlayer NewGame()
    {
        Wipe();
        PastFirstTutorial();
        return Boot();
    }

    // PvP open, as the first raid's tutorial opens it: the bottom bar shows the hub's button
    internal static void OpenPvP()
    {
        ManagerCollection.Get<GameAreaManager>().UnlockArea(GameAreas.PvPRaids);
    }

    // A new profile that has done the first tutorial (APP_START) already: tests of other jobs start without its speech
    // in front and with the areas opening as the rooms are bought.
    internal static void PastFirstTutorial()
    {
        MelriLor.Core.Storage.KeyValueStorage.SetValue("NUF.APP_START", true);
        MelriLor.Core.Storage.KeyValueStorage.Flush();
    }
}
