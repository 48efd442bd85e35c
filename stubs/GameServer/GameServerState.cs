// Stand-in for the game's app server: its players, their dungeons, event scores and timers, and the replies made from them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServerStandIn
{
    internal sealed class GameServerState
    {
        private const long Day = 86400;
        private static readonly JsonSerializerOptions s_fileOptions = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };
        private static readonly string[] s_requestOnly = { "version", "dkc-n", "pcubed_id", "ts" };

        private readonly string m_file;
        private readonly Data m_data;
        private readonly Random m_random = new Random();

        public GameServerState(string dataFolder)
        {
            if (dataFolder != null)
            {
                Directory.CreateDirectory(dataFolder);
                m_file = Path.Combine(dataFolder, "gameserver.json");
                if (File.Exists(m_file))
                {
                    m_data = JsonSerializer.Deserialize<Data>(File.ReadAllText(m_file), s_fileOptions);
                }
            }
            m_data = m_data ?? new Data();
        }

        private static long Now => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

        // The reply to a call on /dkc + path, or null for a path the server does not have. The player is the one
        // named by pcubed_id (the client sends it with every request made for a user).
        public JsonObject Answer(string path, JsonObject args)
        {
            lock (m_data)
            {
                long id = Long(args, "pcubed_id");
                Player player = GetPlayer(id != 0 ? id : 1);
                JsonObject reply = Answer(path, args, player);
                if (reply != null && m_file != null)
                {
                    File.WriteAllText(m_file, JsonSerializer.Serialize(m_data, s_fileOptions));
                }
                return reply;
            }
        }

        private JsonObject Answer(string path, JsonObject args, Player player)
        {
            long cooldown = Long(args, "cooldown");
            Event Ev() => GetEvent(Long(args, "event_id"));
            switch (path)
            {
                case "/2/user/login":
                    SetAlias(player, args);
                    return new JsonObject { ["user"] = UserJson(player), ["chest"] = ChestJson(player, false), ["store"] = StoreJson(player, false) };
                case "/2/user/update":
                    SetAlias(player, args);
                    player.Dungeon = (JsonObject)args.DeepClone();
                    Array.ForEach(s_requestOnly, key => player.Dungeon.Remove(key));
                    return new JsonObject { ["user"] = UserJson(player) };
                case "/user/profile":
                case "/user/profile_loss":
                    player.Profile = Str(args, "profile");
                    return new JsonObject { ["ok"] = true };
                case "/event":
                case "/2/event":
                    JsonArray events = new JsonArray();
                    List<long> ids = args["event_ids"] is JsonArray list ? list.Select(n => Long(n)).ToList() : new List<long> { Long(args, "event_id") };
                    ids.ForEach(eventId => events.Add(EventJson(player, GetEvent(eventId), true)));
                    return new JsonObject { ["event_data"] = events, ["energy"] = EnergyJson(player, false), ["store"] = StoreJson(player, false) };
                case "/4/event/matchmake":
                    return new JsonObject { ["event_data"] = EventJson(player, Ev(), false, Opponents(player, Ev(), Long(args, "attack_power"))), ["energy"] = UseEnergy(player, cooldown) };
                case "/event/set_energy":
                    return new JsonObject { ["event_data"] = EventJson(player, Ev(), false, new JsonArray()), ["energy"] = UseEnergy(player, cooldown) };
                case "/event/reset_energy":
                    player.EnergyReset = Now;
                    return new JsonObject { ["energy"] = EnergyJson(player, true) };
                case "/4/event/update_score":
                    return UpdateScore(player, Ev(), args);
                case "/1/event/get_ranked_reward":
                    int rank = Rank(player, Ev());
                    return new JsonObject { ["event_id"] = Ev().Id, ["rank"] = rank, ["tier"] = TierFor(rank).Number, ["score"] = GetStanding(player, Ev()).Score };
                case "/event/reset_msgs":
                    player.RaidedCount = 0;
                    player.Raided.Clear();
                    return new JsonObject { ["ok"] = true };
                case "/pcubed/messages":
                    return new JsonObject { ["messages"] = new JsonArray(player.Raided.Select(m => m.DeepClone()).Concat(EventResultMessages(player)).ToArray()) };
                case "/2/chest/open":
                    return new JsonObject { ["chest"] = ChestJson(player, true, cooldown) };
                case "/store/seed":
                    JsonObject store = StoreJson(player, Bool(args, "reset_seed"));
                    return new JsonObject { ["store"] = store, ["offers"] = store["offers"].DeepClone() };
                case "/daily/get":
                    bool newCalendar = Now >= player.CalendarUnlock;
                    if (newCalendar)
                    {
                        player.CalendarUnlock = Now + m_data.Config.CalendarSeconds;
                    }
                    return DailyJson(player, newCalendar);
                case "/admin/daily/set_timer":
                    player.CalendarUnlock = Now + cooldown;
                    return DailyJson(player, false);
                case "/event/claim_daily_rewards":
                    return RewardsJson(Unclaimed(player, Ev(), false));
                case "/event/claim_all_daily_rewards":
                    return RewardsJson(Claim(player, Ev(), Unclaimed(player, Ev(), false)));
                case "/event/claim_final_reward":
                    Standing standing = GetStanding(player, Ev());
                    int finalRank = Rank(player, Ev());
                    bool hasFinal = standing.Score > 0 && !standing.Claimed.Contains("final");
                    return RewardsJson(Claim(player, Ev(), hasFinal ? new List<JsonObject> { Reward(FinalDay(Ev()), TierFor(finalRank), finalRank, true) } : new List<JsonObject>()));
                case "/admin/event/claim_daily_reward":
                    int day = (int)Long(args, "day");
                    Tier tier = m_data.Config.Tiers.FirstOrDefault(t => t.Number == Long(args, "tier")) ?? TierFor(0);
                    long[] dayResult;
                    JsonObject reward = Reward(day, tier, GetStanding(player, Ev()).Days.TryGetValue(day, out dayResult) ? (int)dayResult[1] : 0, false);
                    return RewardsJson(Bool(args, "is_test_claim") ? new List<JsonObject> { reward } : Claim(player, Ev(), new List<JsonObject> { reward }));
                case "/admin/event/reset_all_daily_rewards":
                    GetStanding(player, Ev()).Claimed.Clear();
                    return RewardsJson(Unclaimed(player, Ev(), false));
                case "/admin/event/reset_daily_reward":
                    GetStanding(player, Ev()).Claimed.Remove("d" + Long(args, "day_number"));
                    return RewardsJson(Unclaimed(player, Ev(), false));
                default:
                    return null;
            }
        }

        // A raid's result: the attack score adds to the attacker's event score and today's, the defender counts a
        // raid and is sent its defence result, and the attacker earns a star (a key) per room reached, as the results
        // popup tells the player.
        private JsonObject UpdateScore(Player player, Event ev, JsonObject args)
        {
            long score = Math.Max(0, Long(args, "score"));
            Standing standing = GetStanding(player, ev);
            standing.Score += score;
            standing.MonsterId = Str(args, "monster_id");
            int day = Today(ev);
            long dayScore = (standing.Days.TryGetValue(day, out long[] previous) ? previous[0] : 0) + score;
            standing.Days[day] = new long[] { dayScore, Rank(player, ev) };
            Player defender;
            if (m_data.Players.TryGetValue(Long(args, "defender_id"), out defender) && defender != player)
            {
                defender.RaidedCount++;
                defender.Raided.Add(RaidedMessage(player, defender, args, score));
            }
            return new JsonObject { ["event_data"] = EventJson(player, ev, false), ["st"] = score };
        }

        // The "Raided" message the server sends the defender through PCubed (read there from /pcubed/messages): the
        // attack's own values, and as the defence's score the rooms of the raided location that the attack did not reach.
        private static JsonObject RaidedMessage(Player attacker, Player defender, JsonObject args, long score)
        {
            int location = (int)Long(args, "raid_location");
            JsonArray locations = defender.Dungeon?["loc"] as JsonArray;
            int rooms = locations != null && location < locations.Count && locations[location] is JsonArray levels ? levels.Count : 0;
            JsonObject data = new JsonObject { ["title"] = "Raided", ["sender_id"] = attacker.Id, ["alias"] = attacker.Alias, ["score"] = Math.Max(0, rooms - score), ["attacker_power"] = Long(args, "power") };
            foreach (string key in new[] { "attacker_level", "defender_power", "attackers_killed", "defenders_killed", "attackers_total", "defenders_total", "raid_location" })
            {
                data[key] = Long(args, key);
            }
            data["monster_id"] = Str(args, "monster_id");
            return new JsonObject { ["guid"] = Guid.NewGuid().ToString(), ["type"] = 3, ["expiry"] = Now + 7 * Day, ["data"] = data };
        }

        // At an event's end, each player who scored in it is sent (through PCubed) the message of the event's result
        // until the final reward is claimed.
        private IEnumerable<JsonNode> EventResultMessages(Player player)
        {
            foreach (KeyValuePair<long, Standing> standing in player.Standings.ToList())
            {
                Event ev = GetEvent(standing.Key);
                long end = ev.Start + ev.Length;
                if (Now >= end && standing.Value.Score > 0 && !standing.Value.Claimed.Contains("final"))
                {
                    yield return new JsonObject
                    {
                        ["guid"] = "event-" + ev.Id + "-result-" + player.Id, ["type"] = 5, ["event_id"] = ev.Id, ["typed_id"] = 1, ["expiry"] = end + 7 * Day,
                        ["data"] = new JsonObject { ["title"] = ev.Name }
                    };
                }
            }
        }

        // Up to three opponents: the stored dungeons of other players closest in defence power to the attack; bots where
        // no other player has stored one.
        private JsonArray Opponents(Player player, Event ev, long attackPower)
        {
            List<Player> others = m_data.Players.Values.Where(p => p != player && p.Dungeon != null).OrderBy(p => Math.Abs(Long(p.Dungeon, "def_pow") - attackPower)).Take(3).ToList();
            others.ForEach(p => GetStanding(p, ev));
            List<Entry> ranking = Ranking(ev);
            List<JsonObject> matches = others.Select(p => EntryJson(ranking.Find(e => e.Player == p), ranking.FindIndex(e => e.Player == p) + 1)).ToList();
            List<Entry> bots = ranking.Where(e => e.Player == null).OrderBy(e => m_random.Next()).Take(matches.Count > 0 ? 0 : 3).ToList();
            matches.AddRange(bots.Select(bot => EntryJson(bot, ranking.IndexOf(bot) + 1)));
            return new JsonArray(matches.Select(m => (JsonNode)m).ToArray());
        }

        private JsonObject EventJson(Player player, Event ev, bool full, JsonArray matches = null)
        {
            GetStanding(player, ev);
            List<Entry> ranking = Ranking(ev);
            JsonObject json = new JsonObject { ["id"] = ev.Id, ["ets"] = ev.Start + ev.Length, ["el"] = ev.Length, ["n"] = ev.Name };
            int index = ranking.FindIndex(e => e.Player == player);
            json["us"] = EntryJson(ranking[index], index + 1);
            if (matches != null)
            {
                json["m"] = matches;
            }
            if (full)
            {
                json["lb"] = new JsonArray(ranking.Take(50).Select((e, i) => (JsonNode)EntryJson(e, i + 1)).ToArray());
                json["t"] = new JsonArray(m_data.Config.Tiers.Select(t => (JsonNode)new JsonObject { ["tier"] = t.Number, ["min_range"] = t.MinRank, ["max_range"] = t.MaxRank, ["is_bottom_tier"] = t == m_data.Config.Tiers.Last() }).ToArray());
                JsonArray today = new JsonArray(m_data.Config.Tiers.Select(t => (JsonNode)Reward(Today(ev), t, 0, false)).ToArray());
                JsonArray final = new JsonArray(m_data.Config.Tiers.Select(t => (JsonNode)Reward(FinalDay(ev), t, 0, true)).ToArray());
                JsonArray unclaimed = new JsonArray(Unclaimed(player, ev, true).Select(r => (JsonNode)r).ToArray());
                json["dr"] = new JsonObject { ["ets"] = Math.Min(ev.Start + Today(ev) * Day, ev.Start + ev.Length), ["dr"] = today, ["fr"] = new JsonObject { ["rewards"] = final }, ["ucdr"] = unclaimed };
            }
            return json;
        }

        private JsonObject EntryJson(Entry entry, int rank)
        {
            Player p = entry.Player;
            return new JsonObject
            {
                ["id"] = entry.Id, ["alias"] = entry.Alias, ["score"] = entry.Score, ["rank"] = rank, ["partition"] = 1,
                ["bot_type"] = entry.BotType, ["monster_id"] = entry.MonsterId ?? string.Empty, ["raided_count"] = p != null ? p.RaidedCount : 0,
                ["power_level"] = p != null && p.Dungeon != null ? Long(p.Dungeon, "def_pow") : 0, ["u"] = p != null && p.Dungeon != null ? p.Dungeon.DeepClone() : null
            };
        }

        // Everyone in an event, best score first: the players who have taken part and the event's bots.
        private List<Entry> Ranking(Event ev)
        {
            IEnumerable<Entry> players = m_data.Players.Values.Where(p => p.Standings.ContainsKey(ev.Id))
                .Select(p => new Entry { Player = p, Id = p.Id, Alias = p.Alias, Score = p.Standings[ev.Id].Score, MonsterId = p.Standings[ev.Id].MonsterId, BotType = "None" });
            string[] names = m_data.Config.BotNames;
            IEnumerable<Entry> bots = Enumerable.Range(0, names.Length).Select(i => new Entry { Id = -(i + 1), Alias = names[i], Score = (names.Length - i) * 5, BotType = i < names.Length / 3 ? "Hard" : i < 2 * names.Length / 3 ? "Medium" : "Easy" });
            return players.Concat(bots).OrderByDescending(e => e.Score).ThenBy(e => e.Player == null).ThenBy(e => e.Id).ToList();
        }

        // 1 for the best; 0 for a player not in the event.
        private int Rank(Player player, Event ev)
        {
            return Ranking(ev).FindIndex(e => e.Player == player) + 1;
        }

        private Tier TierFor(int rank)
        {
            return m_data.Config.Tiers.FirstOrDefault(t => rank >= t.MinRank && rank <= t.MaxRank) ?? m_data.Config.Tiers.Last();
        }

        private int Today(Event ev)
        {
            return (int)Math.Clamp((Now - ev.Start) / Day + 1, 1, FinalDay(ev) - 1);
        }

        // The final reward comes after the event's last day
        private static int FinalDay(Event ev)
        {
            return (int)Math.Max(1, ev.Length / Day) + 1;
        }

        // The daily rewards of the days that are over and not yet claimed, and with finalReward the final one once the event has ended.
        private List<JsonObject> Unclaimed(Player player, Event ev, bool finalReward)
        {
            Standing standing = GetStanding(player, ev);
            bool ended = Now >= ev.Start + ev.Length;
            List<JsonObject> rewards = standing.Days.Where(d => (d.Key < Today(ev) || ended) && !standing.Claimed.Contains("d" + d.Key)).OrderBy(d => d.Key)
                .Select(d => Reward(d.Key, TierFor((int)d.Value[1]), (int)d.Value[1], false)).ToList();
            if (finalReward && ended && standing.Score > 0 && !standing.Claimed.Contains("final"))
            {
                int rank = Rank(player, ev);
                rewards.Add(Reward(FinalDay(ev), TierFor(rank), rank, true));
            }
            return rewards;
        }

        private List<JsonObject> Claim(Player player, Event ev, List<JsonObject> rewards)
        {
            Standing standing = GetStanding(player, ev);
            foreach (JsonObject reward in rewards)
            {
                standing.Claimed.Add(Bool(reward, "is_final_reward") ? "final" : "d" + Long(reward, "day"));
            }
            return rewards;
        }

        private static JsonObject Reward(int day, Tier tier, int rank, bool final)
        {
            JsonObject reward = new JsonObject { ["tier"] = tier.Number, ["chest_id"] = final ? tier.FinalChest : tier.DailyChest, ["rank"] = rank, ["is_final_reward"] = final };
            if (day > 0)
            {
                reward["day"] = day;
            }
            return reward;
        }

        private static JsonObject RewardsJson(List<JsonObject> rewards)
        {
            return new JsonObject { ["rewards"] = new JsonArray(rewards.Select(r => (JsonNode)r).ToArray()) };
        }

        private static JsonObject UserJson(Player player)
        {
            return new JsonObject { ["id"] = player.Id, ["alias"] = player.Alias };
        }

        // The raid chest opens once its cooldown is over; opening it starts the cooldown again.
        private static JsonObject ChestJson(Player player, bool open, long cooldown = 0)
        {
            bool canOpen = Now >= player.ChestUnlock;
            if (open && canOpen)
            {
                player.ChestUnlock = Now + cooldown;
            }
            return new JsonObject { ["ts"] = player.ChestUnlock, ["o"] = canOpen };
        }

        // Raiding starts the energy cooldown if none is running; "r" says the energy was refilled.
        private static JsonObject UseEnergy(Player player, long cooldown)
        {
            bool refilled = Now >= player.EnergyReset;
            if (refilled)
            {
                player.EnergyReset = Now + cooldown;
            }
            return EnergyJson(player, refilled);
        }

        private static JsonObject EnergyJson(Player player, bool refilled)
        {
            return new JsonObject { ["ts"] = player.EnergyReset, ["r"] = refilled };
        }

        // The store's offers come from a seed that lasts a day (ts is when it runs out).
        private JsonObject StoreJson(Player player, bool reset)
        {
            if (reset || Now >= player.StoreExpiry)
            {
                player.StoreSeed = m_random.Next(1, int.MaxValue);
                player.StoreExpiry = Now + m_data.Config.StoreSeconds;
            }
            return new JsonObject { ["offers"] = new JsonObject { ["ts"] = player.StoreExpiry, ["seed"] = player.StoreSeed } };
        }

        private static JsonObject DailyJson(Player player, bool newCalendar)
        {
            return new JsonObject { ["daily"] = new JsonObject { ["ts"] = player.CalendarUnlock, ["nc"] = newCalendar } };
        }

        private Player GetPlayer(long id)
        {
            Player player;
            if (!m_data.Players.TryGetValue(id, out player))
            {
                player = new Player { Id = id, Alias = "Keeper " + id };
                m_data.Players[id] = player;
            }
            return player;
        }

        // An event the server has not seen starts now and runs for the configured length, unless PCubed's operators set its times.
        private Event GetEvent(long id)
        {
            Event ev;
            if (!m_data.Events.TryGetValue(id, out ev))
            {
                ev = new Event { Id = id, Start = Now, Length = m_data.Config.EventSeconds, Name = "Event " + id };
                m_data.Events[id] = ev;
            }
            // An event of PCubed's operators (Events.json) runs at the times they set
            MelriLor.PCubed.Services.LimitedTimeEvent configured = MelriLor.PCubed.AppServer.PCubedBackend.FindEvent(id);
            if (configured != null)
            {
                ev.Start = configured.StartTimestamp;
                ev.Length = configured.EndTimestamp - configured.StartTimestamp;
                ev.Name = configured.Name;
            }
            return ev;
        }

        private static Standing GetStanding(Player player, Event ev)
        {
            Standing standing;
            if (!player.Standings.TryGetValue(ev.Id, out standing))
            {
                standing = new Standing();
                player.Standings[ev.Id] = standing;
            }
            return standing;
        }

        private static void SetAlias(Player player, JsonObject args)
        {
            string alias = Str(args, "alias");
            if (!string.IsNullOrEmpty(alias))
            {
                player.Alias = alias;
            }
        }

        private static long Long(JsonObject json, string key)
        {
            return Long(json[key]);
        }

        private static long Long(JsonNode node)
        {
            if (node is JsonValue value)
            {
                if (value.TryGetValue(out long whole))
                {
                    return whole;
                }
                if (value.TryGetValue(out int small))
                {
                    return small;
                }
                if (value.TryGetValue(out double real))
                {
                    return (long)real;
                }
                if (value.TryGetValue(out string text) && long.TryParse(text, out whole))
                {
                    return whole;
                }
            }
            return 0;
        }

        private static bool Bool(JsonObject json, string key)
        {
            return json[key] is JsonValue value && value.TryGetValue(out bool flag) && flag;
        }

        private static string Str(JsonObject json, string key)
        {
            return json[key] is JsonValue value && value.TryGetValue(out string text) ? text : null;
        }

        private sealed class Entry
        {
            public Player Player;
            public long Id;
            public string Alias;
            public long Score;
            public string MonsterId;
            public string BotType;
        }

        internal sealed class Data
        {
            public Dictionary<long, Player> Players = new Dictionary<long, Player>();
            public Dictionary<long, Event> Events = new Dictionary<long, Event>();
            public Config Config = new Config();
        }

        internal sealed class Player
        {
            public long Id;
            public string Alias;
            public JsonObject Dungeon;
            public string Profile;
            public long ChestUnlock;
            public long EnergyReset;
            public long CalendarUnlock;
            public long StoreSeed;
            public long StoreExpiry;
            public int RaidedCount;
            public List<JsonObject> Raided = new List<JsonObject>();
            public Dictionary<long, Standing> Standings = new Dictionary<long, Standing>();
        }

        // A player's part in one event: total score, and per day [score, rank].
        internal sealed class Standing
        {
            public long Score;
            public string MonsterId;
            public Dictionary<int, long[]> Days = new Dictionary<int, long[]>();
            public List<string> Claimed = new List<string>();
        }

        internal sealed class Event
        {
            public long Id;
            public long Start;
            public long Length;
            public string Name;
        }

        internal sealed class Tier
        {
            public int Number;
            public int MinRank;
            public int MaxRank;
            public string DailyChest;
            public string FinalChest;
        }

        // Lengths, tiers and their chests, and the bots' names; kept in the state file, where they can be changed.
        internal sealed class Config
        {
            public long EventSeconds = 7 * Day;
            public long CalendarSeconds = 7 * Day;
            public long StoreSeconds = Day;
            public List<Tier> Tiers = new List<Tier>
            {
                new Tier { Number = 1, MinRank = 1, MaxRank = 3, DailyChest = "LeaderboardDailyChestTier1", FinalChest = "LeaderboardFinalChestTier1" },
                new Tier { Number = 2, MinRank = 4, MaxRank = 10, DailyChest = "LeaderboardDailyChestTier2", FinalChest = "LeaderboardFinalChestTier2" },
                new Tier { Number = 3, MinRank = 11, MaxRank = 25, DailyChest = "LeaderboardDailyChestTier3", FinalChest = "LeaderboardFinalChestTier3" },
                new Tier { Number = 4, MinRank = 26, MaxRank = int.MaxValue, DailyChest = "LeaderboardDailyChestTier4", FinalChest = "LeaderboardFinalChestTier4" }
            };
            public string[] BotNames = { "Grimfang", "Mordak", "Sludgebottom", "Vexa", "Krag", "Old Ninefingers", "Blight", "Murkwater", "Pip" };
        }
    }
}
