using System;
using System.IO;
using System.Runtime.CompilerServices;

internal static class TestData
{
    // Each test run saves to a fresh folder of its own, never to the player's.
    [ModuleInitializer]
    internal static void UseFreshDataFolder()
    {
        string dir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
    }
}
