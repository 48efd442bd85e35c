// Stand-in for the PCubed server, in-process: accounts kept in PlayerPrefs; messages, events, ranks and receipts kept in memory.
using System;
using System.Collections.Generic;
using MelriLor.PCubed.Bank;
using MelriLor.PCubed.Services;
using UnityEngine;

namespace MelriLor.PCubed.AppServer
{
    public static class PCubedBackend
    {
        private const string AccountsKey = "pcubed.accounts";
        private const string EventsResource = "PCubed/Events";
        private const string AnonymousAuthType = "guid";

        private static readonly System.Random s_random = new System.Random();
        private static readonly List<StoredMessage> s_messages = new List<StoredMessage>();
        private static readonly Dictionary<(int, long), (long rank, long score)> s_ranks = new Dictionary<(int, long), (long, long)>();
        private static readonly List<Receipt> s_receipts = new List<Receipt>();
        private static readonly Dictionary<long, string> s_publicStates = new Dictionary<long, string>();
        private static readonly Dictionary<long, string> s_devices = new Dictionary<long, string>();
        private static List<LimitedTimeEvent> s_events;

        [Serializable]
        private class Account
        {
            public long PCubedID;
            public string Alias;
            public string AuthType;
            public string AuthID;
            public string Token;
        }

        [Serializable]
        private class AccountList
        {
            public List<Account> Accounts = new List<Account>();
        }

        [Serializable]
        private class EventList
        {
            // The type of the global inbox message that announces each event, as the event generator makes it
            public int EventMessageType;
            public List<LimitedTimeEvent> Events = new List<LimitedTimeEvent>();
        }

        private class StoredMessage
        {
            public Message Message;
            public HashSet<long> ReadBy = new HashSet<long>();
        }

        public static void AddMessage(Message message)
        {
            if (message == null || message.RecipientType == Message.MessageRecipientType.ClientOnly)
            {
                throw new ArgumentException("The backend only holds Global and User messages", nameof(message));
            }
            s_messages.RemoveAll(m => m.Message.GUID == message.GUID);
            s_messages.Add(new StoredMessage { Message = message });
        }

        public static void Reset()
        {
            s_messages.Clear();
            s_ranks.Clear();
            s_receipts.Clear();
            s_publicStates.Clear();
            s_devices.Clear();
            s_events = null;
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

        internal static List<Message> MessagesFor(long pcubedID)
        {
            LoadEvents();
            long now = Now;
            var result = new List<Message>();
            foreach (StoredMessage stored in s_messages)
            {
                Message message = stored.Message;
                bool forUser = message.RecipientType == Message.MessageRecipientType.Global || message.RecipientID == pcubedID;
                if (forUser && !message.HasExpired(now))
                {
                    result.Add(message.CopyFor(stored.ReadBy.Contains(pcubedID)));
                }
            }
            return result;
        }

        internal static bool MarkRead(string guid, long pcubedID)
        {
            StoredMessage stored = s_messages.Find(m => m.Message.GUID == guid);
            if (stored == null)
            {
                return false;
            }
            if (stored.Message.RecipientType == Message.MessageRecipientType.User)
            {
                if (stored.Message.RecipientID != pcubedID)
                {
                    return false;
                }
                s_messages.Remove(stored);
            }
            else
            {
                stored.ReadBy.Add(pcubedID);
            }
            return true;
        }

        internal static List<LimitedTimeEvent> RunningEvents()
        {
            long now = Now;
            return LoadEvents().FindAll(e => e.StartTimestamp <= now && now < e.EndTimestamp);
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

        // Loading the events also puts the messages that announce them in the backend's inbox
        private static List<LimitedTimeEvent> LoadEvents()
        {
            if (s_events == null)
            {
                TextAsset file = Resources.Load<TextAsset>(EventsResource);
                EventList list = file != null ? JsonUtility.FromJson<EventList>(file.text) : new EventList();
                s_events = list.Events;
                foreach (LimitedTimeEvent announced in s_events)
                {
                    AddMessage(new Message("event-" + announced.ID, Message.MessageRecipientType.Global, 0, null)
                    {
                        MessageType = list.EventMessageType,
                        EventID = announced.ID,
                        ExpiryTime = announced.EndTimestamp
                    });
                }
            }
            return s_events;
        }

        private static AccountList LoadAccounts()
        {
            string json = PlayerPrefs.GetString(AccountsKey, string.Empty);
            return string.IsNullOrEmpty(json) ? new AccountList() : JsonUtility.FromJson<AccountList>(json);
        }

        private static void SaveAccounts(AccountList list)
        {
            PlayerPrefs.SetString(AccountsKey, JsonUtility.ToJson(list));
            PlayerPrefs.Save();
        }

        private static User ToUser(Account account)
        {
            return new User(account.AuthType, account.AuthID, account.Token) { PCubedID = account.PCubedID, Alias = account.Alias };
        }
    }
}
