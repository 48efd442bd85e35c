using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Clicker.Core;
using Player;
using UnityEngine;
using Xunit;

// The chest jobs, played as the Player plays them: each test starts a new profile and boots the game.
public class ChestTests : IDisposable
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
        string cloud = Path.Combine(Application.persistentDataPath, "cloud");
        if (Directory.Exists(cloud))
        {
            Directory.Delete(cloud, true);
        }
    }

    // The string values of the data fields that name a chest or a reward, in every shipped data file
    private static void CollectIds(JsonElement element, string key, List<string> chests, List<string> rewards)
    {
        switch (element.ValueKind)
        {
            case JsonValueKind.Object:
                string property = null;
                foreach (JsonProperty p in element.EnumerateObject())
                {
                    if (p.Name == "key" && p.Value.ValueKind == JsonValueKind.String)
                    {
                        property = p.Value.GetString();
                    }
                }
                foreach (JsonProperty p in element.EnumerateObject())
                {
                    CollectIds(p.Value, p.Name == "value" && property != null ? property : p.Name, chests, rewards);
                }
                break;
            case JsonValueKind.Array:
                foreach (JsonElement e in element.EnumerateArray())
                {
                    CollectIds(e, key, chests, rewards);
                }
                break;
            case JsonValueKind.String:
                string id = element.GetString();
                string k = key.ToLowerInvariant().Replace("_", "");
                if (id.Length == 0 || k == "mtype" || k.Contains("level") || k.Contains("header") || k.Contains("popup") || k.Contains("icon") || k.Contains("section"))
                {
                    return;
                }
                if (k.Contains("chest") || k == "mrewards")
                {
                    chests.Add(id);
                }
                else if (k.Contains("reward"))
                {
                    rewards.Add(id);
                }
                break;
        }
    }

    [Fact]
    public void EveryChestAndRewardThatTheCodeTheDataAndTheServerNameIsShipped()
    {
        GamePlayer player = NewGame();
        player.Execute("press RoomUIUnpurchasedState.OnBuyButton");
        player.Execute("wait 5");
        player.Execute("press BottomBar.OnPvPHubClicked");
        player.Execute("wait 3");
        var chests = new List<string>();
        var rewards = new List<string>();
        foreach (string file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources"), "*.json", SearchOption.AllDirectories))
        {
            using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file));
            CollectIds(doc.RootElement, string.Empty, chests, rewards);
        }
        Assert.Contains("DailyLoginChest1", chests);
        Assert.Contains("MonthlyCardChest", chests);
        Assert.Contains("GemPack1Reward", rewards);

        chests.Add(ManagerCollection.Get<EnergyManager>().BonusChestId);
        TopEmployeeEvent ev = ManagerCollection.Get<LeaderboardEventManager>().CurrentEvent;
        Assert.NotNull(ev);
        List<LeaderboardDailyReward> served = ev.TodaysDailyRewards.Concat(ev.FinalRewards).ToList();
        Assert.NotEmpty(served);
        chests.AddRange(served.Select(r => r.ChestID));

        ChestManager chestManager = ManagerCollection.Get<ChestManager>();
        RewardManager rewardManager = ManagerCollection.Get<RewardManager>();
        rewards.AddRange(chestManager.AllChests.Select(c => c.Definition.RewardID));
        foreach (string id in chests.Distinct())
        {
            Assert.True(chestManager.GetChestDefinition(id) != null, "no chest " + id);
            rewards.Add(chestManager.GetChestDefinition(id).RewardID);
        }
        foreach (string id in rewards.Distinct())
        {
            Assert.True(rewardManager.FindReward(id) != null, "no reward " + id);
        }
    }
}
