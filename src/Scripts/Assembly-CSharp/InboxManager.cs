using UnityEngine;
using MelriLor.Core;
using MelriLor.Core.Storage;
using MelriLor.PCubed;
using MelriLor.PCubed.Services;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class InboxManager : MonoBehaviour, IProfileDelegate, IInitialised
{
    public enum InboxMessageCommand
    {
        DoNothing = 0,
        SkipNUF = 1,
        ExportKVS = 2,
        ExportGeneratorInfo = 3,
        SetSoftCurrency = 4,
        SetPlayerLevel = 5,
        AddPlayerXP = 6,
    }

    public enum InboxMessageCountry
    {
         Global = 0,
         OnlyChina,
         NotChina,
     }

    public struct Fields
    {
        //Main Content
        public static readonly string Title = "title";
        public static readonly string Body = "text";
        public static readonly string PinnedMessage = "PinnedMessage";
        public static readonly string LocaliseMessage = "LocaliseMessage";
        public static readonly string ShowTimer = "ShowTimer";

        //Required Version
        public static readonly string RequiredVersion = "RequiredVersion";
        public static readonly string RequiredVersionParameter = "RequiredVersion_Parameter";
        public static readonly string RequiredVersionDeleteOnNew = "RequiredVersion_DeleteOnNewVersion";

        //Version Types
        public static readonly string VersionTypeAny = "Any";
        public static readonly string VersionTypeEqual = "Equal";
        public static readonly string VersionTypeEqualOrGreater = "EqualOrGreater";
        public static readonly string VersionTypeGreater = "Greater";
        public static readonly string VersionTypeEqualOrLower = "EqualOrLower";
        public static readonly string VersionTypeLower = "Lower";

        //Toogles
        public static readonly string ToggleOn = "Yes";
        public static readonly string ToggleOff = "No";
        public static readonly string NeverExpires = "NeverExpires";

        //Rewards
        public static readonly string SoftCurrency = "SoftCurrency";
        public static readonly string PremiumCurrency = "PremiumCurrency";
        public static readonly string PrestigeCurrency = "PrestigeCurrency";
        public static readonly string RaidKeyCurrency = "RaidKeyCurrency";
        public static readonly string PoisonCurrency = "PoisonCurrency";
        public static readonly string ChestID = "ChestId";
        public static readonly string RewardID = "RewardId";

        //Defenders
        public static readonly string DefenderId = "DefenderId";
        public static readonly string DefenderLevel = "DefenderLevel";
        public static readonly string DefenderDuplicates = "DefenderDuplicates";
        public static readonly string DefenderAssignType = "DefenderAssignType";
        public static readonly string DefenderType = "DefenderType";
        public static readonly string DefenderTypeDefender = "Defender";
        public static readonly string DefenderTypeSpellCard = "SpellCard";
        public static readonly string DefenderTypeTrap = "Trap";
        public static readonly string DefenderTypeRelic = "Relic";
        public static readonly string AssignTypeAdd = "Add";
        public static readonly string AssignTypeSet = "Set";
        public static readonly string RaidedScore = "score";
        public static readonly string DeepLink = "Deeplink";

        public static readonly string Command = "Command";
        public static readonly string CommandParameter = "CommandParameter";

        public static readonly string AutoClaim = "AutoClaim";
        public static readonly string RemoveOnCollect = "RemoveOnCollect";
        public static readonly string EventID = "EventID";
        public static readonly string ProductID = "ProductID";
        public static readonly string PopupDisplayFrequency = "PopupDisplayFrequency";

        public static readonly string DailyLoginEventType= "DailyLoginEventType";

        public static readonly string RequiredCountry = "RequiredCountry";

        public static readonly string MonthlyCardReward = "MonthlyCardReward";
    }

    private OnlineServiceManager m_onlineServiceManager = null;
    private RestrictionsManager m_restrictionManager = null;

    // Will contain messages that were created offline -OR- where deleted. ClientOnly or Deleted
    private List<IInboxMessage> m_messages = new List<IInboxMessage>();

    // If a message is in this list we always ignore it!
    // For example we might get an old non deleted global message from server, but since its GUID is here we ignore it.
    private List<string> m_globallyReadMessages = new List<string>();
    
    public event Action OnMessagesChanged = () => { };

    public List<IInboxMessage> AllMessages
    {
        get
        {
            return m_messages;
        }
    }
    
    public bool IsRefreshing { get; set; }

    public void Initialise()
    {
        m_onlineServiceManager = ManagerCollection.Get<OnlineServiceManager>();
        m_restrictionManager = ManagerCollection.Get<RestrictionsManager>();
    }

    public void Shutdown()
    {
    }

    bool GetIsRefreshing()
    {
        return IsRefreshing;
    }

    public IEnumerator RefreshMessages()
    {
        if (IsRefreshing)
        {
            Log.Debug("InboxManager::RefreshMessages | Retrieving Messages (wait for pending request)");
            yield return new WaitWhile(GetIsRefreshing);
            yield break;
        }

        for (int i=0;i<3;i++)
        {

            Log.Debug("InboxManager::RefreshMessages | Retrieving Messages (start new request). Attempt: {0}", i);
            IsRefreshing = true;
            MessagingService messagingService = m_onlineServiceManager.GetPCubedService<MessagingService>();
            AsyncPCubedOperation<bool> messagingServiceRequest = messagingService.RefreshMessages(OnMessagesReceived);
            yield return StartCoroutine(messagingServiceRequest.Wait());

            if (!messagingServiceRequest.IsSuccessful)
            {
                if (messagingServiceRequest.Request.Status!=null && 
                    (messagingServiceRequest.Request.Status.PCubedError == Error.ExpiredSession 
                    || messagingServiceRequest.Request.Status.PCubedError == Error.InvalidSession))
                {
                    //We can get this error when another device logs in.
                    //This should break when we successfully reconnect
                    //We stop here, if still wrong we stop.
                    yield return new WaitForSeconds(5 * i);
                    ManagerCollection.Get<OnlineServiceManager>().ForceNewLogin();
                    yield return new WaitForSeconds(5);
                    //Retry
                    continue;
                }
            }

            break;
        }

        IsRefreshing = false;
    }

    private void OnMessagesReceived(bool success)
    {
        if (success)
        {
            MessagingService messagingService = m_onlineServiceManager.GetPCubedService<MessagingService>();
            if (messagingService != null)
            {
                List<Message> serverMessages = messagingService.AllMessages;
                DKCLog.Log("InboxManager: Received " + serverMessages.Count + " messages from PCubed");

                //Let's remove any global messages that are gone from the server
                for (int i = m_messages.Count - 1; i >= 0; i--)
                {
                    IInboxMessage localMessage = m_messages[i];

                    if (localMessage is ClientOnlyInboxMessage)
                    {
                        continue;
                    }

                    bool found = false;
                    for (int j = serverMessages.Count - 1; j >= 0; j--)
                    {
                        if (serverMessages[j].GUID == localMessage.GUID)
                        {
                            found = true;
                            break;
                        }
                    }

                    if (!found)
                    {
                        DKCLog.Log(string.Format("InboxManager: Deleting Local Message {0}", localMessage.GUID));
                        m_messages.RemoveAt(i);

                        //If a Global Message is removed, remove it from the Global Read GUID list so we stop checking if it's been read
                        if (localMessage.RecipientType == Message.MessageRecipientType.Global)
                        {
                            if (m_globallyReadMessages.Contains(localMessage.GUID))
                            {
                                m_globallyReadMessages.Remove(localMessage.GUID);
                            }
                        }
                    }
                }

                //Delete GlobalReadIDs that are no longer in the server. No need to store them here anymore.
                for (int i = m_globallyReadMessages.Count - 1; i >= 0; i--)
                {
                    string guid = m_globallyReadMessages[i];

                    bool serverMessageFound = false;
                    for (int j = 0; j < serverMessages.Count; j++)
                    {
                        Message serverMessage = serverMessages[j];
                        if (serverMessage.GUID == guid)
                        {
                            serverMessageFound = true;
                            break;
                        }
                    }

                    if (!serverMessageFound)
                    {
                        DKCLog.Log(string.Format("InboxManager: Deleting GlobalGUID {0}", guid));
                        m_globallyReadMessages.RemoveAt(i);
                    }
                }

                for (int i = 0; i < serverMessages.Count; i++)
                {
                    OnlineInboxMessage serverMessage = new OnlineInboxMessage(serverMessages[i]);
                    if (!InboxManagerHelpers.MeetsRequirements(serverMessage))
                    {
                        continue;
                    }

                    AddServerMessage(serverMessage);

                    //Auto collect it
                    bool autoclaim = serverMessage.IsBoolToggled(Fields.AutoClaim, false);
                    if (autoclaim)
                    {
                        ClaimMessage(serverMessage);
                    }
                }

                SingletonInstance<Profile>.Instance.QueueSave(this);

                Singleton<MelriLor.Store.StoreMessaging>.Instance.ProcessStoreMessages();
            }
        }
        else
        {
            DKCLog.Log("InboxManager: Failed to get messages from server.");
        }

        OnMessagesChanged();
        UpdateInboxBadging();
    }

    private void AddServerMessage(OnlineInboxMessage serverMessage)
    {
        //An online message, let's see if we have a local copy of it
        //0.19.1 Note: This could have been a client only message converted to a server message. So the below code might remove the client only message
        //maybe we need to keep client only messages too, and just handle them differently during collection.
        //If on the server or removed from the server.
        string serverMessageGuid = serverMessage.GUID;
        for (int j = 0; j < m_messages.Count; j++)
        {
            IInboxMessage localMessage = m_messages[j];
            if (localMessage.GUID != serverMessageGuid)
            {
                continue;
            }

            if (localMessage.IsRead && !serverMessage.IsRead)
            {
                //We read it offline before server was updated, mark read on server now.
                DKCLog.Log("InboxManager: Already read message offline! Marking as read");
                serverMessage.MarkMessageRead();

                //Mark local copy read, store the GUID so we never see this message again.
                if (serverMessage.RecipientType == MelriLor.PCubed.Services.Message.MessageRecipientType.Global)
                {
                    DKCLog.Log("Adding GUID " + serverMessage.GUID + " " + serverMessage.GetOrNull(Fields.Title));
                    AddGlobalReadGUID(serverMessageGuid);
                }

                m_messages.RemoveAt(j);

                SingletonInstance<Profile>.Instance.QueueSave(this);
            }
            else
            {
                //Maintain seen state
                serverMessage.IsSeen = localMessage.IsSeen;
                m_messages[j] = serverMessage;
            }
            return;
        }

        //No local copy, Only add this if it's not on our globally read list
        if (serverMessage.RecipientType == MelriLor.PCubed.Services.Message.MessageRecipientType.Global)
        {
            if (m_globallyReadMessages.Contains(serverMessage.GUID))
            {
                return;
            }
        }

        m_messages.Add(serverMessage);
    }

    // This covers messages that we only want to appear on a device rather than a generic server message
    // Local Friendly Messages (Trap Loss, Buildings Status) or Restriction messages (no ops/attacks)
    public void AddClientOnlyMessage(ClientOnlyInboxMessage clientOnlyMessage)
    {
        if (!InboxManagerHelpers.MeetsRequirements(clientOnlyMessage))
        {
            return;
        }

        //Add it to Messages
        m_messages.Add(clientOnlyMessage);

        bool autoclaim = clientOnlyMessage.IsBoolToggled(Fields.AutoClaim, false);
        if (autoclaim)
        {
            ClaimMessage(clientOnlyMessage);
        }

        UpdateInboxBadging();

        SingletonInstance<Profile>.Instance.QueueSave(this);
        OnMessagesChanged();
    }

    public void MarkAllMessagesSeen()
    {
        List<IInboxMessage> messages = GetInboxMessages();

        for (int i = 0; i < messages.Count; i++)
        {
            IInboxMessage message = messages[i];
            message.IsSeen = true;
        }
    }

    public void ClaimAllMessagesIndividually()
    {
        List<IInboxMessage> messages = GetInboxMessages();

        for (int i = 0; i < messages.Count; i++)
        {
            //Only claim messages that are server ones
            if ( messages[i].MessageType == InboxMessageType.CustomerSupport ||
                 messages[i].MessageType == InboxMessageType.GlobalGift ||
                 messages[i].MessageType == InboxMessageType.CommandMessage ||
                 messages[i].MessageType == InboxMessageType.ExternalDeeplink )
            {
                ClaimMessage(messages[i]);
            }
        }
    }

    //Get all claimable messages and claim them all together where possible
    public void ClaimAllRewardMessages()
    {
        List<IInboxMessage> messages = GetInboxMessages();
        var rewardMessages = new List<IInboxMessage>();

        for (int i = 0; i < messages.Count; i++)
        {
            //Only claim messages that are server ones
            if (messages[i].MessageType == InboxMessageType.CustomerSupport ||
                 messages[i].MessageType == InboxMessageType.GlobalGift)
            {
                rewardMessages.Add(messages[i]);
            }
        }

        if (rewardMessages.Count == 0)
        {
            return;
        }

        ClaimMultipleRewardMessages(rewardMessages);
    }

    public void ClaimMultipleRewardMessages(List<IInboxMessage> messages)
    {
        InboxManagerHelpers.ClaimMultipleRewards(ref messages);
        for (int i = 0; i < messages.Count; i++)
        {
            RemoveMessage (messages [i]);
        }
    }

    public bool ClaimMessage(IInboxMessage message)
    {
        if (message.IsRead)
        {
            return false;
        }

        if (message.HasExpired())
        {
            return false;
        }

        bool markAsRead = true;
        switch (message.MessageType)
        {
            case InboxMessageType.CustomerSupport:
            case InboxMessageType.GlobalGift:
                {
                    markAsRead = ClaimCustomerSupportMessage(message);
                    break;
                }
            case InboxMessageType.CommandMessage:
                {
                    markAsRead = ClaimCommandMessage(message);
                    break;
                }
            case InboxMessageType.Raided:
                {
                    markAsRead = ClaimRaidedMessage(message);
                    break;
                }
            case InboxMessageType.ExternalDeeplink:
                {
                    markAsRead = ClaimExternalDeeplinkMessage(message);
                    break;
                }
            default:
                {
                    Log.Warning("Inbox message type {0} is not handled.", message.MessageType.ToString());
                    break;
                }
        }

        // Only claim if the message status was changed
        // If no status change was found then just return true since the isRead check validated
        if (markAsRead)
        {
            RemoveMessage(message);
        }

        return true;
    }

    bool ClaimCustomerSupportMessage(IInboxMessage message)
    {
        return InboxManagerHelpers.ClaimReward(message);
    }

    bool ClaimRaidedMessage(IInboxMessage message)
    {
        StarManager starManager = ManagerCollection.Get<StarManager>();
        object val = null;
        if (message.Data.TryGetValue(Fields.RaidedScore, out val))
        {
            int score = Convert.ToInt32(val);
            LeaderboardEventManager eventManager = ManagerCollection.Get<LeaderboardEventManager>();
            starManager.AttackStarWallet.Add(score, EconomyTracking.Context.PvP_Defence, eventManager.CurrentEventID.ToString());
        }

        return true;
    }

    bool ClaimCommandMessage(IInboxMessage message)
    {
        bool claimed = ProcessCommandMessage(message);
        return claimed && message.IsBoolToggled(Fields.RemoveOnCollect, true);
    }

    bool ClaimExternalDeeplinkMessage(IInboxMessage message)
    {
        object val = null;
        if (message.Data.TryGetValue(Fields.DeepLink, out val) && m_restrictionManager.Restrictions.EnableExternalLinks)
        {
            //Open the provided url
            Application.OpenURL(val as string);
        }

        return false;
    }

    public void RemoveMessage(IInboxMessage message)
    {
        message.MarkMessageRead();

        if (message.RecipientType == Message.MessageRecipientType.Global)
        {
            AddGlobalReadGUID(message.GUID);
        }
        else if (message.RecipientType == Message.MessageRecipientType.ClientOnly)
        {
            //Cannot be read on server, so just remove
            m_messages.Remove(message);
        }
        // No need to handle User messages, since these are removed above from the server and will be missed by normal checks.

        //Request an immediate profile save
        SaveProfile();

        //Let the chat tray know to refresh
        OnMessagesChanged();

        //A message deleted, maybe we have 0 now so badge area
        UpdateInboxBadging();

        //And finally send request to server
        SingletonInstance<Profile>.Instance.ProcessSaveQueueNow(true);
    }

    private bool ProcessCommandMessage(IInboxMessage message)
    {
        string command = message.Get<string>(Fields.Command, string.Empty);
        if (command == string.Empty)
        {
            DKCLog.Warning(string.Format("Command not supplied from message with GUID {0}", message.GUID));
            return true;
        }

        switch ((InboxMessageCommand)int.Parse(command))
        {
            case InboxMessageCommand.DoNothing:
            break;

            case InboxMessageCommand.SkipNUF:
            ManagerCollection.Get<TutorialManager>().Skip();
            break;

            case InboxMessageCommand.ExportKVS:
            InboxManagerHelpers.ExportKVS();
            break;
            case InboxMessageCommand.ExportGeneratorInfo:
            InboxManagerHelpers.ExportGeneratorInfo();
            break;
            case InboxMessageCommand.SetSoftCurrency:
            {
                return InboxManagerHelpers.SetSoftCurrency(message);
            }
            case InboxMessageCommand.SetPlayerLevel:
            {
                return InboxManagerHelpers.SetPlayerLevel(message);
            }
            case InboxMessageCommand.AddPlayerXP:
            {
                return InboxManagerHelpers.AddPlayerXP(message);
            }
            default:
            {
                DKCLog.Warning(string.Format("Unknown Command {0} from message with GUID {1}", command, message.GUID));
                break;
            }
        }

        return true;
    }

    void UpdateInboxBadging()
    {
        int count = UnseenMessageCount();
        if (count > 0)
        {
            ManagerCollection.Get<GameAreaManager>().BadgeArea(GameAreas.Inbox, BadgeTypes.Count, count);
        }
        else
        {
            ManagerCollection.Get<GameAreaManager>().BadgeArea(GameAreas.Inbox, BadgeTypes.None);
        }
    }

    public int UnseenMessageCount()
    {
        List<IInboxMessage> messages = GetInboxMessages();
        int unseenCount = 0;

        for (int index = 0; index < messages.Count; ++index)
        {
            IInboxMessage message = messages[index];

            if (message.IsSeen == false)
            {
                unseenCount++;
            }
        }

        return unseenCount;
    }

    public List<IInboxMessage> GetInboxMessages()
    {
        List<IInboxMessage> inboxMessages = new List<IInboxMessage>();

        for (int index = 0; index < m_messages.Count; ++index)
        {
            IInboxMessage message = m_messages[index];

            if (message.IsRead == false && message.LinkedToEvent == false)
            {
                if (message.MessageType == InboxMessageType.CommandMessage ||
                    message.MessageType == InboxMessageType.CustomerSupport ||
                    message.MessageType == InboxMessageType.ExternalDeeplink ||
                    message.MessageType == InboxMessageType.GlobalGift)
                {
                    inboxMessages.Add(message);
                }
            }
        }

        return inboxMessages;
    }

    public List<IInboxMessage> GetMessages(InboxMessageType type)
    {
        List<IInboxMessage> inboxMessages = new List<IInboxMessage>();

        for (int index = 0; index < m_messages.Count; ++index)
        {
            IInboxMessage message = m_messages[index];
            if (message.MessageType != type || message.IsRead)
            {
                continue;
            }

            switch (type)
            {
                case InboxMessageType.Raided:
                {
                    if (!message.LinkedToEvent)
                    {
                        inboxMessages.Add(message);
                    }
                    break;
                }

                case InboxMessageType.LeaderboardEvent:
                {
                    inboxMessages.Add(message);
                    break;
                }
                default:
                {
                    inboxMessages.Add(message);
                    break;
                }
            }
        }

        return inboxMessages;
    }

    public IInboxMessage GetLeaderboardRewardMessage(int eventId, int messageId)
    {
        IInboxMessage targetMessage = null;
        for (int i = 0; i < m_messages.Count; ++i)
        {
            IInboxMessage message = m_messages[i];

            if (IsLeaderboardEventRewardMessage(message) && message.EventID == eventId && message.TypedMessageID == messageId)
            {
                targetMessage = message;
                break;
            }
        }

        return targetMessage;
    }

    public IInboxMessage GetLimitedOfferMessage(string productID)
    {
        IInboxMessage targetMessage = null;
        for (int i = 0; i < m_messages.Count; ++i)
        {
            IInboxMessage message = m_messages[i];

            if (IsLeaderboardEventRewardMessage(message) && message.GetOrNull(Fields.ProductID) == productID)
            {
                targetMessage = message;
                break;
            }
        }

        return targetMessage;
    }

    private static bool IsLeaderboardEventRewardMessage(IInboxMessage message)
    {
        return message.LinkedToEvent == true
          && message.RecipientType == Message.MessageRecipientType.User
          && message.MessageType == InboxMessageType.LeaderboardEvent;
    }

    #region PROFILE_IMPLEMENTATION

    private const string k_savedMessageKey = "msg:m";//Message Dictionary
    private const string k_savedGlobalMessageKey = "msg:gm"; //GloballyReadMessages List

    public string Id { get { return base.GetType().Name; } }

    public void SaveProfile()
    {
        //Save all messages that are with a date after now as they're still active.
        DictionaryValue dict = KeyValueStorage.GrabDictionary(k_savedMessageKey);
        dict.BulkClear();
        for (int i = 0; i < m_messages.Count; i++)
        {
            IInboxMessage message = m_messages[i];

            bool cleanup = message.HasExpired();
            if (cleanup)
            {
                continue;
            }

            SavedInboxMessage saveMessage = new SavedInboxMessage();
            saveMessage.IsLocallyRead = message.IsRead;
            saveMessage.IsSeen = message.IsSeen;
            saveMessage.GUID = message.GUID;
            saveMessage.RecipientType = (int)message.RecipientType;
            saveMessage.MessageType = (int)message.MessageType;
            saveMessage.EventID = message.EventID;
            saveMessage.TypedMessageID = message.TypedMessageID;
            saveMessage.Data = new InboxData();
            saveMessage.ExpiryTime = message.ExpiryTime;
            foreach (KeyValuePair<string, object> item in message.Data)
            {
                if(item.Value != null)
                { 
                    saveMessage.Data.Add(item.Key, item.Value.ToString());
                }
                else
                { 
                    saveMessage.Data.Add(item.Key, (string)null);
                }
            }
            string serializedData = JsonUtility.ToJson(saveMessage);
            dict.BulkSet(message.GUID, (Value)serializedData);
        }

        dict.FinishBulk();

        //Save Globally read messages
        ListValue list = KeyValueStorage.GrabList(k_savedGlobalMessageKey);
        list.BulkClear();
        for (int i = 0; i < m_globallyReadMessages.Count; i++)
        {
            list.Add((Value)m_globallyReadMessages[i]);
        }
        list.FinishBulk();

        UpdateInboxBadging();

        DKCLog.Info("InboxManager: Messages Saved");
    }

    public void LoadProfile()
    {
        // Add all available messages
        DateTime now = TimeManager.Instance.UtcNow;

        DKCLog.Info("InboxManager: Loading Profile...");

        //Load the globally read messages first
        m_globallyReadMessages.Clear();
        m_messages.Clear();

        ListValue list;
        if (KeyValueStorage.TryGetKeyValue<ListValue>(k_savedGlobalMessageKey, out list))
        {
            for (int i = 0; i < list.Count; i++)
            {
                AddGlobalReadGUID((string)list[i]);
            }
        }

        //Now load all locally stored messages
        int local = 0;
        DictionaryValue dict;
        //We do not load messages that already expired. Normal month long live time is quite reasonable.
        if (KeyValueStorage.TryGetKeyValue<DictionaryValue>(k_savedMessageKey, out dict))
        {
            foreach (var elem in dict.Values)
            {
                SavedInboxMessage serializedMessage = new SavedInboxMessage();
                serializedMessage = JsonUtility.FromJson<SavedInboxMessage>((string)elem);

                //Have to convert items in the dictionary back into native types since saving them causes it to always be string.
                Dictionary<string, object> data = new Dictionary<string, object>();
                foreach ( var item in serializedMessage.Data )
                {
                    string val = item.Value;
                    int intValue = 0;
                    if ( int.TryParse(val,out intValue))
                    {
                        //Add as an integer equivalent.
                        data.Add(item.Key, intValue);
                    }
                    else
                    {
                        //Add as string.
                        data.Add(item.Key, val);
                    }
                }

                bool cleanup = serializedMessage.HasExpired();

                if (cleanup)
                {
                    continue;
                }

                IInboxMessage inboxMessage = null;

                //Or a client only message (so it does not get removed by server refresh)
                if (serializedMessage.RecipientType == (int)Message.MessageRecipientType.ClientOnly)
                {
                    ClientOnlyInboxMessage clientOnly = new ClientOnlyInboxMessage(serializedMessage.GUID, (InboxMessageType)serializedMessage.MessageType, serializedMessage.MessageType, data);
                    
                    clientOnly.IsSeen = serializedMessage.IsSeen;
                    clientOnly.IsRead = serializedMessage.IsLocallyRead;
                    clientOnly.RecipientType = (Message.MessageRecipientType)serializedMessage.RecipientType;
                    clientOnly.SetExpiryDate(serializedMessage.ExpiryDate);

                    inboxMessage = clientOnly;
                }
                else
                {
                    inboxMessage = new LocalInboxMessage((InboxMessageType)serializedMessage.MessageType, serializedMessage.TypedMessageID, serializedMessage.EventID, data);


                    inboxMessage.GUID = serializedMessage.GUID;
                    inboxMessage.IsSeen = serializedMessage.IsSeen;
                    inboxMessage.IsRead = serializedMessage.IsLocallyRead;
                    inboxMessage.RecipientType = (Message.MessageRecipientType)serializedMessage.RecipientType;
                    inboxMessage.SetExpiryDate(serializedMessage.ExpiryDate);
                }

                //if delete on new version
                bool deleteOnNewVersion = inboxMessage.HasDataValue(Fields.RequiredVersionDeleteOnNew, Fields.ToggleOn);
                if (deleteOnNewVersion && !InboxManagerHelpers.MeetsRequiredVersion(inboxMessage))
                {
                    //Only runs on client side messages
                    continue;
                }

                if (!InboxManagerHelpers.MeetsRequiredCountry(inboxMessage))
                {
                    //Only runs on client side messages
                    continue;
                }

                m_messages.Add(inboxMessage);

                local++;
            }
        }

        DKCLog.Info("InboxManager: " + local + " Local Messages Loaded");
    }

    public void PostLoadProfile()
    {
        UpdateInboxBadging();
    }

    void AddGlobalReadGUID( string guid)
    {
        if ( m_globallyReadMessages.Contains(guid))
        {
            DKCLog.Warning(string.Format("guid '{0}' has already been loaded!",guid));
            return;
        }

        m_globallyReadMessages.Add(guid);
    }

    #endregion

    public void DeleteAllMessages()
    {
        m_messages.Clear();

        //Deleted Offline Need to inform everything
        SingletonInstance<Profile>.Instance.QueueSave(this);
        OnMessagesChanged();
        UpdateInboxBadging();
    }

}
