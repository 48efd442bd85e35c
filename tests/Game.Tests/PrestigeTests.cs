using System;
using Player;
using UnityEngine;
using Xunit;

// Prestige and relics, played as the Player plays them: each test starts a new profile and boots the game.
public class PrestigeTests : IDisposable
{
    private static GamePlayer NewGame()
    {
        Wipe();
        var player = new GamePlayer();
        player.Start();
        return player;
    }

    public void Dispose()
    {
        Wipe();
    }

    private static void Wipe()
    {
        Application.Quit();
        PlayerPrefs.DeleteAll();
        string cloud = System.IO.Path.Combine(Application.persistentDataPath, "cloud");
        if (System.IO.Directory.Exists(cloud))
        {
            System.IO.Directory.Delete(cloud, true);
        }
    }

    // The relic views' field that refers to their own prestige screen points at it, as in the scene file
    [Fact]
    public void ThePrestigePopupHoldsOnePrestigeScreen()
    {
        GamePlayer player = NewGame();
        player.Execute("press BottomBar.OnPrestigeClicked");
        player.Execute("wait 1");
        Assert.Single(Engine.FindAll<PrestigeMenuScreen>());
    }
}
