// Stand-in for the PCubed server, in-process: accounts (with the messages each has read) kept in Accounts.json beside its
// data (the PCUBED_DATA_DIR folder, else the shipped one), where every device's stand-in finds them; the events
// and the messages its operators send read from Events.json and Messages.json, the required client version from Client.json (src/Resources/PCubed, or the folder named
// by the PCUBED_DATA_DIR setting) at each request; the messages the game's app server sends a user asked of it
// (GAME_SERVER_URL + /pcubed/messages); messages sent from code, ranks and receipts kept in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using MelriLor.PCubed.Bank;
using MelriLor.PCubed.Services;
using UnityEngine;

namespace MelriLor.PCubed.AppServer
{
    public static class PCubedBackend
    {
        private const string AccountsFile = "Accounts.json";
        private const string DataFolderSetting = "PCUBED_DATA_DIR";
        private const string AnonymousAuthType = "guid";
        private const long ResultsSeconds = 7 * 86400;

        private static readonly System.Random s_random = new System.Random();
        private static readonly HttpClient s_http = new HttpClient();
        private static readonly List<Message> s_messages = new List<Message>();
        private static readonly Dictionary<(int, long), (long rank, long score)> s_ranks = new Dictionary<(int, long), (long, long)>();
        private static readonly List<Receipt> s_receipts = new List<Receipt>();
        private static readonly Dictionary<long, string> s_publicStates = new Dictionary<long, string>();
        private static readonly Dictionary<long, string> s_devices = new Dictionary<long, string>();

        [Serializable]
        private class Account
        {
            public long PCubedID;
            public string Alias;
            public string AuthType;
            public string AuthID;
            public string Token;
            // The GUIDs of the messages this user has read: a user message is gone, a global one stays read
            public List<string> Read = new List<string>();
        }

        [Serializable]
        private class AccountList
        {
            public List<Account> Accounts = new List<Account>();
        }

        [Serializable]
        private class ClientSettings
        {
            public string RequiredVersion;
        }

        [Serializable]
        private class EventList
        {
            // The type of the global inbox message that announces each event, as the event generator makes it
            public int EventMessageType;
            public List<LimitedTimeEvent> Events = new List<LimitedTimeEvent>();
        }

        public static void AddMessage(Message message)
        {
            if (message == null || message.RecipientType == Message.MessageRecipientType.ClientOnly)
            {
                throw new ArgumentException("The backend only holds Global and User messages", nameof(message));
            }
            s_messages.RemoveAll(m => m.GUID == message.GUID);
            s_messages.Add(message);
        }

        public static void Reset()
        {
            s_messages.Clear();
            s_ranks.Clear();
            s_receipts.Clear();
            s_publicStates.Clear();
            s_devices.Clear();
        }

        internal static long Now => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

        internal static User CreateAnonymousAccount()
        {
            AccountList list = LoadAccounts();
            long id;
            do
            {
                id = s_random.Next(1, int.MaxValue);
            }
            while (list.Accounts.Exists(a => a.PCubedID == id));
            var account = new Account
            {
                PCubedID = id,
                Alias = string.Empty,
                AuthType = AnonymousAuthType,
                AuthID = Guid.NewGuid().ToString("N"),
                Token = Guid.NewGuid().ToString("N")
            };
            list.Accounts.Add(account);
            SaveAccounts(list);
            return ToUser(account);
        }

        internal static User FindAccount(string authType, string token)
        {
            Account account = LoadAccounts().Accounts.Find(a => a.AuthType == authType && a.Token == token && !string.IsNullOrEmpty(token));
            return account != null ? ToUser(account) : null;
        }

        internal static bool SetAlias(long pcubedID, string alias)
        {
            AccountList list = LoadAccounts();
            Account account = list.Accounts.Find(a => a.PCubedID == pcubedID);
            if (account == null)
            {
                return false;
            }
            account.Alias = alias;
            SaveAccounts(list);
            return true;
        }

        // The messages for a user: those sent from code, the announcements of the events and those the operators send,
        // each to its recipient (a global one to every user) until it expires; a user message read is gone.
        internal static List<Message> MessagesFor(long pcubedID)
        {
            Account account = LoadAccounts().Accounts.Find(a => a.PCubedID == pcubedID);
            List<string> read = account != null ? account.Read : new List<string>();
            long now = Now;
            var result = new List<Message>();
            foreach (Message message in AllMessages(pcubedID))
            {
                bool global = message.RecipientType == Message.MessageRecipientType.Global;
                bool forUser = global || message.RecipientID == pcubedID;
                if (forUser && !message.HasExpired(now) && (global || !read.Contains(message.GUID)))
                {
                    result.Add(message.CopyFor(read.Contains(message.GUID)));
                }
            }
            return result;
        }

        internal static bool MarkRead(string guid, long pcubedID)
        {
            Message message = AllMessages(pcubedID).Find(m => m.GUID == guid);
            if (message == null || (message.RecipientType == Message.MessageRecipientType.User && message.RecipientID != pcubedID))
            {
                return false;
            }
            AccountList list = LoadAccounts();
            Account account = list.Accounts.Find(a => a.PCubedID == pcubedID);
            if (account == null)
            {
                return false;
            }
            if (!account.Read.Contains(guid))
            {
                account.Read.Add(guid);
                SaveAccounts(list);
            }
            return true;
        }

        // The events that have started, until a week after their end (while their results are handed out)
        internal static List<LimitedTimeEvent> RunningEvents()
        {
            long now = Now;
            return LoadEvents().Events.FindAll(e => e.StartTimestamp <= now && now < e.EndTimestamp + ResultsSeconds);
        }

        internal static LimitedTimeEvent FindEvent(long id)
        {
            return LoadEvents().Events.Find(e => e.ID == id);
        }

        internal static bool TryGetRank(int eventID, long pcubedID, out long rank, out long score)
        {
            bool found = s_ranks.TryGetValue((eventID, pcubedID), out (long rank, long score) entry);
            rank = entry.rank;
            score = entry.score;
            return found;
        }

        internal static void AddReceipt(Receipt receipt)
        {
            s_receipts.Add(receipt);
        }

        internal static void SetPublicState(long pcubedID, string state)
        {
            s_publicStates[pcubedID] = state;
        }

        internal static void RegisterDevice(long pcubedID, string deviceInformation)
        {
            s_devices[pcubedID] = deviceInformation;
        }

        private static List<Message> AllMessages(long pcubedID)
        {
            var all = new List<Message>(s_messages);
            EventList events = LoadEvents();
            foreach (LimitedTimeEvent announced in events.Events)
            {
                all.Add(new Message("event-" + announced.ID, Message.MessageRecipientType.Global, 0, null)
                {
                    MessageType = events.EventMessageType,
                    EventID = announced.ID,
                    ExpiryTime = announced.EndTimestamp
                });
            }
            all.AddRange(OperatorMessages());
            all.AddRange(AppServerMessages(pcubedID));
            return all;
        }

        // What the game's app server has sent this user (the raids on the user's dungeon), when there is one
        private static List<Message> AppServerMessages(long pcubedID)
        {
            var messages = new List<Message>();
            string url = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
            if (string.IsNullOrEmpty(url))
            {
                return messages;
            }
            string json;
            try
            {
                var body = new StringContent("{\"pcubed_id\":" + pcubedID + "}", Encoding.UTF8, "application/json");
                json = s_http.PostAsync(url + "/pcubed/messages", body).Result.Content.ReadAsStringAsync().Result;
            }
            catch (AggregateException)
            {
                return messages;
            }
            using (JsonDocument document = JsonDocument.Parse(json))
            {
                if (!document.RootElement.TryGetProperty("messages", out JsonElement list))
                {
                    return messages;
                }
                foreach (JsonElement entry in list.EnumerateArray())
                {
                    messages.Add(new Message(entry.GetProperty("guid").GetString(), Message.MessageRecipientType.User, pcubedID, (Dictionary<string, object>)ToObject(entry.GetProperty("data")))
                    {
                        MessageType = (int)Int(entry, "type"),
                        EventID = (int)Int(entry, "event_id"),
                        TypedMessageID = (int)Int(entry, "typed_id"),
                        ExpiryTime = Int(entry, "expiry")
                    });
                }
            }
            return messages;
        }

        // Client.json: {"RequiredVersion": "1.2.0"}, the oldest app version the operators let log in (empty: any)
        internal static bool IsClientOutOfDate()
        {
            string json = ReadDataFile("Client");
            string required = json != null ? JsonUtility.FromJson<ClientSettings>(json).RequiredVersion : null;
            if (string.IsNullOrEmpty(required))
            {
                return false;
            }
            string[] have = Application.version.Split('.');
            string[] need = required.Split('.');
            for (int i = 0; i < Math.Max(have.Length, need.Length); i++)
            {
                int a = i < have.Length && int.TryParse(have[i], out int x) ? x : 0;
                int b = i < need.Length && int.TryParse(need[i], out int y) ? y : 0;
                if (a != b)
                {
                    return a < b;
                }
            }
            return false;
        }

        private static EventList LoadEvents()
        {
            string json = ReadDataFile("Events");
            return json != null ? JsonUtility.FromJson<EventList>(json) : new EventList();
        }

        // Messages.json: {"Messages": [{"GUID", "RecipientType" (0 global, 1 user), "RecipientID", "MessageType", "TypedMessageID",
        // "EventID", "ExpiryTime" (unix seconds, 0 never), "Data": {name: value}}]}
        private static List<Message> OperatorMessages()
        {
            var messages = new List<Message>();
            string json = ReadDataFile("Messages");
            if (json == null)
            {
                return messages;
            }
            using (JsonDocument document = JsonDocument.Parse(json))
            {
                foreach (JsonElement entry in document.RootElement.GetProperty("Messages").EnumerateArray())
                {
                    var data = entry.TryGetProperty("Data", out JsonElement fields) ? (Dictionary<string, object>)ToObject(fields) : null;
                    messages.Add(new Message(entry.GetProperty("GUID").GetString(), (Message.MessageRecipientType)Int(entry, "RecipientType"), Int(entry, "RecipientID"), data)
                    {
                        MessageType = (int)Int(entry, "MessageType"),
                        TypedMessageID = (int)Int(entry, "TypedMessageID"),
                        EventID = (int)Int(entry, "EventID"),
                        ExpiryTime = Int(entry, "ExpiryTime")
                    });
                }
            }
            return messages;
        }

        private static long Int(JsonElement entry, string name)
        {
            return entry.TryGetProperty(name, out JsonElement value) ? value.GetInt64() : 0;
        }

        // A JSON value as the client's data trees hold it: strings, whole numbers as long, others as double, bools, lists, dictionaries
        private static object ToObject(JsonElement value)
        {
            switch (value.ValueKind)
            {
                case JsonValueKind.Object:
                    var dictionary = new Dictionary<string, object>();
                    foreach (JsonProperty property in value.EnumerateObject())
                    {
                        dictionary[property.Name] = ToObject(property.Value);
                    }
                    return dictionary;
                case JsonValueKind.Array:
                    var list = new List<object>();
                    foreach (JsonElement item in value.EnumerateArray())
                    {
                        list.Add(ToObject(item));
                    }
                    return list;
                case JsonValueKind.String:
                    return value.GetString();
                case JsonValueKind.Number:
                    return value.TryGetInt64(out long whole) ? whole : (object)value.GetDouble();
                case JsonValueKind.True:
                case JsonValueKind.False:
                    return value.GetBoolean();
                default:
                    return null;
            }
        }

        // A data file of the operators' folder (PCUBED_DATA_DIR), read afresh each time, else the shipped one
        private static string ReadDataFile(string name)
        {
            string folder = Environment.GetEnvironmentVariable(DataFolderSetting);
            string path = string.IsNullOrEmpty(folder) ? null : Path.Combine(folder, name + ".json");
            if (path != null && File.Exists(path))
            {
                return File.ReadAllText(path);
            }
            TextAsset file = Resources.Load<TextAsset>("PCubed/" + name);
            return file != null ? file.text : null;
        }

        // The backend's accounts are every device's: a file beside its data, not this device's PlayerPrefs
        private static string AccountsPath()
        {
            string folder = Environment.GetEnvironmentVariable(DataFolderSetting);
            return Path.Combine(string.IsNullOrEmpty(folder) ? Path.Combine(AppContext.BaseDirectory, "Resources", "PCubed") : folder, AccountsFile);
        }

        private static AccountList LoadAccounts()
        {
            string json = File.Exists(AccountsPath()) ? File.ReadAllText(AccountsPath()) : string.Empty;
            return string.IsNullOrEmpty(json) ? new AccountList() : JsonUtility.FromJson<AccountList>(json);
        }

        private static void SaveAccounts(AccountList list)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(AccountsPath()));
            File.WriteAllText(AccountsPath(), JsonUtility.ToJson(list));
        }

        private static User ToUser(Account account)
        {
            return new User(account.AuthType, account.AuthID, account.Token) { PCubedID = account.PCubedID, Alias = account.Alias };
        }
    }
}
