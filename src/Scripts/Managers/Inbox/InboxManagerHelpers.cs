/*
 * Static helpers behind the inbox, in four groups. The first dumps every timed currency-generator
 * multiplier (global, then each unlocked location, then each unlocked room) as labelled text into
 * a string map, which can be saved to and read back from a JSON file under
 * Application.persistentDataPath. The second builds client-side inbox messages of several kinds
 * with fresh GUIDs and an expiry. The third runs command messages that parse a string parameter to
 * change XP, level or soft currency. The fourth claims rewards and checks requirements: a
 * message's currency fields, chest IDs, reward IDs and character entries are merged into
 * RewardContent and handed to ChestRewardManager as a FakeChest, while version and country checks
 * decide whether a message applies. The only shared state is s_separators, which splits every ID
 * list the claim path reads.
 */
using Clicker.Core;

using Fabric.Crashlytics;

using MelriLor.Core;
using MelriLor.Core.Collections;
using MelriLor.Core.Storage;
using MelriLor.Localisation;
using MelriLor.PCubed.Services;
using MelriLor.PCubed.Services.Message;

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

public class InboxManagerHelpers {

    #region Debug Help

    /// <summary>
    /// Label-to-text map with one entry per reported multiplier; GetCurrentGeneratorInfo fills it,
    /// and it is the type written to and read back from the JSON file.
    /// </summary>
    public class GeneratorInfo : SerializableDictionary<string, string> {

    }

    /// <summary>
    /// File names joined to Application.persistentDataPath with "/" by the export helpers;
    /// GetSavedGeneratorInfo needs the same name to find the generator file again.
    /// </summary>
    public const string GeneratorInfoFileName = "GeneratorInfo.data";
    public const string KVSFileName = "KVS.data";

    /// <summary>
    /// Builds the dump in a fixed order: the collection time, then global multipliers, then for
    /// each group index from 0 up to GeneratorGroupsUnlocked its location multipliers, its trophy
    /// multiplier and each unlocked room's multipliers. Keys join a translated location or room
    /// name with a kind and an index, for example "Global ValueMultiplier 2/3".
    /// </summary>
    public static GeneratorInfo GetCurrentGeneratorInfo() {
        CurrencyGeneratorManager cgm = ManagerCollection.Get<CurrencyGeneratorManager>();
        DateTime now = DKCTime.UtcNow;
        double nowStamp = DKCTime.ToTimestamp(now);
        GeneratorInfo result = new GeneratorInfo();
        // The first entry records when the dump was taken: long date and long time on one line and
        // the raw timestamp on the next, so it can be compared with the stamps printed for each
        // multiplier.
        result.Add("DateTime Collected", string.Format("{0} @ {1}\n{2}", now.ToLongDateString(), now.ToLongTimeString(), nowStamp.ToString()));
        string globalMultiplier = "Global";
        AddDebugMultipliers(cgm.ValueMultipliers, cgm.SpeedMultipliers, globalMultiplier, nowStamp, result);
        for (int i = 0; i < cgm.GeneratorGroupsUnlocked; i++) {
            CurrencyGeneratorGroup group = cgm.GetCurrencyGeneratorGroup(i);

            // The translated location name is the key prefix for this group's entries, so the keys
            // are in the player's current language.
            string locationMultiplier = Singleton<Localisation>.Instance.Translate(LocalisationStrings.GetLocationName(i));
            AddDebugMultipliers(group.ValueMultipliers, group.SpeedMultipliers, locationMultiplier, nowStamp, result);

            // A trophy multiplier is only reported when it is above 1. Its value is passed as both
            // the start value and the current value, with start and end stamps made from
            // DateTime.MinValue and DateTime.MaxValue, the pair DebugMultiplierString tests for
            // when it prints the permanent label. isDone is false.
            double trophyResult = group.GetTrophyMultiplier();
            if (trophyResult > 1d) {
                string str = DebugMultiplierString(trophyResult, trophyResult, DKCTime.ToTimestamp(DateTime.MinValue), DKCTime.ToTimestamp(DateTime.MaxValue), nowStamp, MultiplierTypes.Trophy, false);
                result.Add(string.Format("{0} Trophy ValueMultiplier", locationMultiplier), str);
            }

            // Rooms are visited for indices 0 up to CountUnlockedGenerators; each room's key
            // prefix reads "Location @ Room", for example "Cellar @ Kitchen".
            for (int j = 0; j < group.CountUnlockedGenerators(); j++) {
                CurrencyGenerator currencyGenerator = group.GetGenerator(j);
                string roomMultiplier = string.Format("{0} @ {1}", Singleton<Localisation>.Instance.Translate(LocalisationStrings.GetLocationName(i)), Singleton<Localisation>.Instance.Translate(LocalisationStrings.GetRoomName(i, j)));
                AddDebugMultipliers(currencyGenerator.ValueMultipliers, currencyGenerator.SpeedMultipliers, roomMultiplier, nowStamp, result);
            }
        }
        return result;
    }

    /// <summary>
    /// Reads a live multiplier: its value at its own StartTime, its value at the given time, and
    /// whether it is done at that time. All of these go to the formatting overload below.
    /// </summary>
    static string DebugMultiplierString(CurrencyGeneratorMultiplier multiplier, double now) {
        double valueAtStart = multiplier.GetValue(multiplier.StartTime), valueAtNow = multiplier.GetValue(now);
        bool isDone = multiplier.IsDone(now);
        return DebugMultiplierString(valueAtStart, valueAtNow, multiplier.StartTime, multiplier.EndTime, now, multiplier.Type, isDone);
    }

    /// <summary>
    /// Builds the multi-line text for one multiplier. The time block reads "Forever/Permanent" only
    /// when the converted start and end are exactly DateTime.MinValue and MaxValue. Otherwise it
    /// shows short dates, the raw stamps, the length and the remaining time. For example, start
    /// 1000, end 4600 and now 2000 give a length of 3600 seconds and a remaining time of 2600; the
    /// remaining time goes negative once the end has passed.
    /// </summary>
    static string DebugMultiplierString(double value, double valueNow, double startTimeStamp, double endTimeStamp, double now, MultiplierTypes multiplierType, bool isDone) {
        DateTime startTime = DKCTime.ToDateTime(startTimeStamp);
        DateTime endTime = DKCTime.ToDateTime(endTimeStamp);
        string timeRange = string.Empty;
        if (startTime == DateTime.MinValue && endTime == DateTime.MaxValue) {
            timeRange = "Time Range: Forever/Permanent";
        } else {
            // Length is the difference of the converted DateTimes in seconds. It is printed twice:
            // through TimeToString with abbreviated units, and as the raw number.
            double length = (endTime - startTime).TotalSeconds;
            timeRange = string.Format("Time Range: ({0} , {1})", string.Format("{0}@{1}", startTime.ToShortDateString(), startTime.ToShortTimeString()), string.Format("{0}@{1}", endTime.ToShortDateString(), endTime.ToShortTimeString()));
            timeRange += string.Format("\nTime Stamp: ({0} , {1})", startTimeStamp, endTimeStamp);
            timeRange += string.Format("\nTime Length: {0} ({1}", length.TimeToString(UnitDisplay.DisplayNames.Abbreviated), length);
            timeRange += string.Format("\nTime Remaining: {0}", endTimeStamp - now);
        }

        // A type counts as all-online when it has no flag bits outside the AllOnline mask, and
        // likewise for offline. A type inside both masks, including one with no flags set, gets
        // both labels.
        bool allOnline = ((multiplierType & MultiplierTypes.AllOnline) == multiplierType);
        string online = allOnline ? "Online" : string.Empty;
        bool allOffline = ((multiplierType & MultiplierTypes.AllOffline) == multiplierType);
        string offline = allOffline ? "Offline" : string.Empty;

        // The enum name always appears. The Online/Offline suffix is added only when one of the
        // subset tests above passes.
        string multipliedType = string.Format("Spell Type: {0}", multiplierType.ToString());
        if (allOnline || allOffline) {
            multipliedType += " - " + online + " " + offline;
        }

        // Each value is shown two ways: as currency text with two places, and as a plain number
        // with at most two decimals. For example, 1.5 prints as "1.5" and 2.0 prints as "2".
        return string.Format("Multiplier: {0}\nMultiplier Now: {1}\n{2}\n{3}\nIsDone: {4}", string.Format("{0} ({1})", value.CurrencyToString(2), value.ToString("0.##")), string.Format("{0} ({1})", valueNow.CurrencyToString(2), valueNow.ToString("0.##")), multipliedType, timeRange, isDone);
    }

    /// <summary>
    /// Formats each multiplier in list order, one string per entry, all with the same "now". An
    /// empty list gives an empty result.
    /// </summary>
    static List<string> DebugMultipliersString(List<CurrencyGeneratorMultiplier> multipliers, double now) {
        List<string> result = new List<string>();

        for (int i = 0; i < multipliers.Count; i++) {
            CurrencyGeneratorMultiplier multiplier = multipliers[i];
            string str = DebugMultiplierString(multiplier, now);
            result.Add(str);
        }
        return result;
    }

    /// <summary>
    /// Adds value multipliers first, then speed multipliers, and only from each collection's
    /// TimedMultipliers. Each key is numbered from 1 with the total, for example two speed entries
    /// become "Global SpeedMultiplier 1/2" and "Global SpeedMultiplier 2/2".
    /// </summary>
    static void AddDebugMultipliers(MultiplierCollection valueMultipliers, MultiplierCollection speedMultipliers, string prefix, double now, IDictionary<string, string> container) {
        List<string> valueMultipliersStrings = DebugMultipliersString(valueMultipliers.TimedMultipliers, now);
        for (int j = 0; j < valueMultipliersStrings.Count; j++) {
            string key = string.Format("{0} ValueMultiplier {1}/{2}", prefix, (j + 1), valueMultipliersStrings.Count);
            container.Add(key, valueMultipliersStrings[j]);
        }

        List<string> speedMultipliersStrings = DebugMultipliersString(speedMultipliers.TimedMultipliers, now);
        for (int j = 0; j < speedMultipliersStrings.Count; j++) {
            string key = string.Format("{0} SpeedMultiplier {1}/{2}", prefix, (j + 1), speedMultipliersStrings.Count);
            container.Add(key, speedMultipliersStrings[j]);
        }

    }

    /// <summary>
    /// Collects a fresh dump, adds the target path as one more entry, serialises it with
    /// JsonUtility without pretty printing, and overwrites the file. Encoding.ASCII turns any
    /// non-ASCII character, such as one in a translated location name, into '?'.
    /// </summary>
    public static void SaveGeneratorInfoLocally(string fileName) {
        GeneratorInfo result = GetCurrentGeneratorInfo();
        string path = GeneratorInfoSavePath(fileName);
        result.Add("Save Path", path);
        var str = JsonUtility.ToJson(result, false);
        byte[] bytes = Encoding.ASCII.GetBytes(str);
        File.WriteAllBytes(path, bytes);
        Debug.Log("Exported Generator Info to " + path);
    }

    /// <summary>
    /// The full path is persistentDataPath, a "/" and the given file name. GetSavedGeneratorInfo
    /// builds the same string inline.
    /// </summary>
    public static string GeneratorInfoSavePath(string fileName) {
        return UnityEngine.Application.persistentDataPath + "/" + fileName;
    }

    /// <summary>
    /// Reverses SaveGeneratorInfoLocally by reading ASCII JSON back into a GeneratorInfo. It
    /// returns null when the file does not exist or reading throws an IOException; other
    /// exceptions, such as from parsing, are not caught.
    /// </summary>
    public static GeneratorInfo GetSavedGeneratorInfo(string fileName) {
        try {
            if (File.Exists(UnityEngine.Application.persistentDataPath + "/" + fileName)) {
                byte[] bytes = File.ReadAllBytes(UnityEngine.Application.persistentDataPath + "/" + fileName);
                if (bytes != null) {
                    var json = Encoding.ASCII.GetString(bytes);
                    GeneratorInfo file = JsonUtility.FromJson<GeneratorInfo>(json);
                    return file;
                }
            }
        } catch (IOException) {

        }
        return null;
    }

    #endregion

    #region Fake Messages

    /// <summary>
    /// Each builder here creates a ClientOnlyInboxMessage with a new GUID, a message type, the
    /// value -1 and a field dictionary. This one stores the given key count under RaidedScore and
    /// expires seven days from now.
    /// </summary>
    public static ClientOnlyInboxMessage FakeDefenceMessage(int defenceKeys) {
        IDictionary<string, object> data = new Dictionary<string, object>();
        data.Add(InboxManager.Fields.Title, "Fake Defense Message");
        data.Add(InboxManager.Fields.RaidedScore, defenceKeys);
        ClientOnlyInboxMessage message = new ClientOnlyInboxMessage(Guid.NewGuid().ToString(), InboxMessageType.Raided, -1, data);
        message.SetExpiryDate(DKCTime.UtcNow.AddDays(7));
        return message;
    }

    /// <summary>
    /// Same shape as the defence message, but of type DailyLoginEvent; the event type string is
    /// stored as given.
    /// </summary>
    public static ClientOnlyInboxMessage FakeDailyLoginMessage(string type) {
        IDictionary<string, object> data = new Dictionary<string, object>();
        data.Add(InboxManager.Fields.Title, "Fake DailyLogin Message");
        data.Add(InboxManager.Fields.DailyLoginEventType, type);
        ClientOnlyInboxMessage message = new ClientOnlyInboxMessage(Guid.NewGuid().ToString(), InboxMessageType.DailyLoginEvent, -1, data);
        message.SetExpiryDate(DKCTime.UtcNow.AddDays(7));
        return message;
    }

    /// <summary>
    /// Same shape, of type ExternalDeeplink, with the link stored under the DeepLink field.
    /// </summary>
    public static ClientOnlyInboxMessage FakeDeepLinkMessage(string link) {
        IDictionary<string, object> data = new Dictionary<string, object>();
        data.Add(InboxManager.Fields.Title, "Fake DeepLink Message");
        data.Add(InboxManager.Fields.DeepLink, link);
        ClientOnlyInboxMessage message = new ClientOnlyInboxMessage(Guid.NewGuid().ToString(), InboxMessageType.ExternalDeeplink, -1, data);
        message.SetExpiryDate(DKCTime.UtcNow.AddDays(7));
        return message;
    }

    /// <summary>
    /// Builds a LocalInboxMessage instead of a client-only one. The ExportKVS command is stored as
    /// its int value, AutoClaim is on and RemoveOnCollect is off. The body shows the save
    /// directory, the message expires after 24 hours, and the GUID is assigned after construction.
    /// </summary>
    public static IInboxMessage FakeExportKVSLocallyMessage() {
        IDictionary<string, object> data = new Dictionary<string, object>();
        data.Add(InboxManager.Fields.Title, "Fake Export KVS Message");
        data.Add(InboxManager.Fields.Command, (int)InboxManager.InboxMessageCommand.ExportKVS);
        data.Add(InboxManager.Fields.AutoClaim, InboxManager.Fields.ToggleOn);
        data.Add(InboxManager.Fields.RemoveOnCollect, InboxManager.Fields.ToggleOff);
        data.Add(InboxManager.Fields.Body, "Press Collect to save Profile to device\nPress GO! to remove message from Inbox.\nSave Directory: " + UnityEngine.Application.persistentDataPath);
        LocalInboxMessage message = new LocalInboxMessage(InboxMessageType.CommandMessage, 0, 0, data);
        message.RecipientType = MessageRecipientType.User;
        message.SetExpiryDate(DKCTime.UtcNow.AddHours(24));
        message.GUID = Guid.NewGuid().ToString();
        return message;
    }

    /// <summary>
    /// Same as the KVS export message, except that the command is ExportGeneratorInfo.
    /// </summary>
    public static IInboxMessage FakeExportGeneratorInfoLocallyMessage() {
        IDictionary<string, object> data = new Dictionary<string, object>();
        data.Add(InboxManager.Fields.Title, "Fake Export Generator Info Message");
        data.Add(InboxManager.Fields.Command, (int)InboxManager.InboxMessageCommand.ExportGeneratorInfo);
        data.Add(InboxManager.Fields.AutoClaim, InboxManager.Fields.ToggleOn);
        data.Add(InboxManager.Fields.RemoveOnCollect, InboxManager.Fields.ToggleOff);
        data.Add(InboxManager.Fields.Body, "Press Collect to save Profile to device\nPress GO! to remove message from Inbox.\nSave Directory: " + UnityEngine.Application.persistentDataPath);
        LocalInboxMessage message = new LocalInboxMessage(InboxMessageType.CommandMessage, 0, 0, data);
        message.RecipientType = MessageRecipientType.User;
        message.SetExpiryDate(DKCTime.UtcNow.AddHours(24));
        message.GUID = Guid.NewGuid().ToString();
        return message;
    }

    /// <summary>
    /// Passes every argument unchanged to ClientOnlyCustomerSupportMessage with a fixed title.
    /// </summary>
    public static ClientOnlyInboxMessage FakeCustomerSupportMessage(double softCurrencySeconds = 0, int premiumCurrency = 0, int prestigeCurrency = 0, int raidKeysCurrency = 0,
        int poisonCurrency = 0, string chestID = "0", string defenderIDs = "0", string defenderTypes = "0", string defenderLevels = "0", string defenderDupes = "0", string assignType = "Add") {
        return ClientOnlyCustomerSupportMessage("Fake Customer Message", softCurrencySeconds, premiumCurrency, prestigeCurrency, raidKeysCurrency, poisonCurrency, chestID, defenderIDs, defenderTypes, defenderLevels, defenderDupes, assignType);
    }

    /// <summary>
    /// Writes every reward field, even when it is zero. The "0" defaults for ID strings mean "none"
    /// when claiming, because GetChests and CreateCharacterRewards ignore text of one character or
    /// less. softCurrencySeconds is later multiplied by the online output per second, so 60 at an
    /// output of 5 per second grants 300. assignType must be a RewardType name, because claiming
    /// passes it to Enum.Parse.
    /// </summary>
    public static ClientOnlyInboxMessage ClientOnlyCustomerSupportMessage(string title, double softCurrencySeconds = 0, int premiumCurrency = 0, int prestigeCurrency = 0, int raidKeysCurrency = 0,
        int poisonCurrency = 0, string chestID = "0", string defenderIDs = "0", string defenderTypes = "0", string defenderLevels = "0", string defenderDupes = "0", string assignType = "Add") {
        IDictionary<string, object> data = new Dictionary<string, object>();
        data.Add(InboxManager.Fields.Title, title);
        data.Add(InboxManager.Fields.SoftCurrency, softCurrencySeconds);
        data.Add(InboxManager.Fields.PremiumCurrency, premiumCurrency);
        data.Add(InboxManager.Fields.PrestigeCurrency, prestigeCurrency);
        data.Add(InboxManager.Fields.RaidKeyCurrency, raidKeysCurrency);
        data.Add(InboxManager.Fields.PoisonCurrency, poisonCurrency);
        data.Add(InboxManager.Fields.ChestID, chestID);
        data.Add(InboxManager.Fields.DefenderId, defenderIDs);
        data.Add(InboxManager.Fields.DefenderType, defenderTypes);
        data.Add(InboxManager.Fields.DefenderLevel, defenderLevels);
        data.Add(InboxManager.Fields.DefenderAssignType, assignType);
        data.Add(InboxManager.Fields.DefenderDuplicates, defenderDupes);
        ClientOnlyInboxMessage message = new ClientOnlyInboxMessage(Guid.NewGuid().ToString(), InboxMessageType.CustomerSupport, -1, data);
        message.SetExpiryDate(DKCTime.UtcNow.AddDays(7));
        return message;
    }

    /// <summary>
    /// Carries only a title and a body in its data. The chest goes through SetChest, and the expiry
    /// is daysDurat days from now.
    /// </summary>
    public static ClientOnlyInboxMessage ClientOnlyCustomerSupportMessage(string title, string body, string chestId, int daysDurat) {
        IDictionary<string, object> data = new Dictionary<string, object>();
        data.Add(InboxManager.Fields.Title, title);
        data.Add(InboxManager.Fields.Body, body);
        ClientOnlyInboxMessage message = new ClientOnlyInboxMessage(Guid.NewGuid().ToString(), InboxMessageType.CustomerSupport, -1, data);
        message.SetExpiryDate(DKCTime.UtcNow.AddDays(daysDurat));
        message.SetChest(chestId);
        return message;
    }

    /// <summary>
    /// Uses the caller's dictionary as the message data without adding any fields, and sets the
    /// usual seven-day expiry.
    /// </summary>
    public static ClientOnlyInboxMessage ClientOnlyCustomerSupportMessage(IDictionary<string, object> messageData) {
        ClientOnlyInboxMessage message = new ClientOnlyInboxMessage(Guid.NewGuid().ToString(), InboxMessageType.CustomerSupport, -1, messageData);
        message.SetExpiryDate(DKCTime.UtcNow.AddDays(7));
        return message;
    }

    /// <summary>
    /// Same as the title/body/chest builder, plus the MonthlyCardReward toggle. That toggle makes
    /// ClaimReward use the monthly-card tracking context, set DaysHaveBeenCollected and send the
    /// MonthlyCard funnel event.
    /// </summary>
    public static ClientOnlyInboxMessage MonthlyCardMessage(string title, string body, string chestId, int daysDurat) {
        IDictionary<string, object> data = new Dictionary<string, object>();
        data.Add(InboxManager.Fields.Title, title);
        data.Add(InboxManager.Fields.Body, body);
        data.Add(InboxManager.Fields.MonthlyCardReward, InboxManager.Fields.ToggleOn);
        ClientOnlyInboxMessage message = new ClientOnlyInboxMessage(Guid.NewGuid().ToString(), InboxMessageType.CustomerSupport, -1, data);
        message.SetExpiryDate(DKCTime.UtcNow.AddDays(daysDurat));
        message.SetChest(chestId);
        return message;
    }

    /// <summary>
    /// The command is stored as its int value and the parameter is stored as an object. The
    /// handlers below read the parameter back with Get(CommandParameter, string.Empty). Both
    /// booleans are stored as the ToggleOn or ToggleOff field value.
    /// </summary>
    public static ClientOnlyInboxMessage FakeCommandMessage(InboxManager.InboxMessageCommand commandType, object parameter, bool autoClaim, bool removeOnCollect) {
        IDictionary<string, object> data = new Dictionary<string, object>();
        data.Add(InboxManager.Fields.Title, "Fake Command Message");
        data.Add(InboxManager.Fields.Command, (int)commandType);
        data.Add(InboxManager.Fields.CommandParameter, parameter);
        data.Add(InboxManager.Fields.AutoClaim, autoClaim ? InboxManager.Fields.ToggleOn : InboxManager.Fields.ToggleOff);
        data.Add(InboxManager.Fields.RemoveOnCollect, removeOnCollect ? InboxManager.Fields.ToggleOn : InboxManager.Fields.ToggleOff);
        ClientOnlyInboxMessage message = new ClientOnlyInboxMessage(Guid.NewGuid().ToString(), InboxMessageType.CommandMessage, -1, data);
        message.SetExpiryDate(DKCTime.UtcNow.AddDays(7));
        return message;
    }

    /// <summary>
    /// Expires exactly at endTime rather than after a fixed number of days. RecipientType is set to
    /// ClientOnly, and the GUID given to the constructor is replaced by a second new GUID.
    /// </summary>
    public static ClientOnlyInboxMessage FakeLimitedTimeOfferMessage(DateTime endTime, string eventID, string productID) {
        IDictionary<string, object> data = new Dictionary<string, object>();
        data.Add(InboxManager.Fields.Title, "Fake LimitedTimeOffer Message");
        data.Add(InboxManager.Fields.EventID, eventID);
        data.Add(InboxManager.Fields.ProductID, productID);
        var msg = new ClientOnlyInboxMessage(Guid.NewGuid().ToString(), InboxMessageType.LimitedTimeOffer, 0, data);
        msg.RecipientType = MessageRecipientType.ClientOnly;
        msg.SetExpiryDate(endTime);
        msg.GUID = Guid.NewGuid().ToString();
        return msg;
    }

    #endregion

    #region Command Messages

    /// <summary>
    /// Reads the parameter as a double and adds its whole part as XP. The cast truncates toward
    /// zero, so "150.9" adds 150. An empty parameter returns false without logging; unparsable text
    /// logs and returns false.
    /// </summary>
    public static bool AddPlayerXP(IInboxMessage message) {
        string xpAmountString = message.Get(InboxManager.Fields.CommandParameter, string.Empty);
        if (xpAmountString.Length < 1) {
            return false;
        }
        double doubleAmount = 0;
        if (!double.TryParse(xpAmountString, out doubleAmount)) {
            DKCLog.Error("Can not parse " + xpAmountString + " to double");
            return false;
        }
        PlayerLevel playerLevel = ManagerCollection.Get<PlayerLevel>();
        playerLevel.AddXP((int)doubleAmount);
        return true;
    }

    /// <summary>
    /// The parameter packs the level and the progress into one number. The integer part is the
    /// level and the fractional part is passed as the XP percent, so "12.25" sets level 12 with
    /// 0.25.
    /// </summary>
    public static bool SetPlayerLevel(IInboxMessage message) {
        string levelString = message.Get(InboxManager.Fields.CommandParameter, string.Empty);
        if (levelString.Length < 1) {
            return false;
        }
        double doubleLevel = 0;
        if (!double.TryParse(levelString, out doubleLevel)) {
            DKCLog.Error("Can not parse " + levelString + " to double");
            return false;
        }
        PlayerLevel playerLevel = ManagerCollection.Get<PlayerLevel>();
        int intLevel = (int)doubleLevel;
        double xpPercent = doubleLevel - intLevel;
        playerLevel.SetLevel(intLevel, xpPercent);
        return true;
    }

    /// <summary>
    /// Replaces the soft-currency wallet balance with the parsed value rather than adding to it.
    /// "0" empties the wallet.
    /// </summary>
    public static bool SetSoftCurrency(IInboxMessage message) {
        string amountString = message.Get(InboxManager.Fields.CommandParameter, string.Empty);
        if (amountString.Length < 1) {
            return false;
        }
        double doubleAmount = 0;
        if (!double.TryParse(amountString, out doubleAmount)) {
            DKCLog.Error("Can not parse " + amountString + " to double");
            return false;
        }
        Wallet wallet = SingletonInstance<Profile>.Instance.GetWallet(Currency.SoftCurrency);
        wallet.Set(doubleAmount);
        return true;
    }


    /// <summary>
    /// Writes the generator dump to GeneratorInfoFileName, so
    /// GetSavedGeneratorInfo(GeneratorInfoFileName) can read it back.
    /// </summary>
    public static void ExportGeneratorInfo() {
        InboxManagerHelpers.SaveGeneratorInfoLocally(GeneratorInfoFileName);
    }

    /// <summary>
    /// Exports the whole key-value store to KVSFileName under persistentDataPath and then logs a
    /// message.
    /// </summary>
    public static void ExportKVS() {
        KeyValueStorage.Instance.ExportToFile(UnityEngine.Application.persistentDataPath + "/" + KVSFileName);
        DKCLog.Error("Saved to external Storage");
    }

    /// <summary>
    /// A coroutine that checks three preconditions in order: the app has loaded up to
    /// CurrentPlayerSceneLoaded, the online state is Online, and the private user state service can
    /// be fetched. Each failed check logs and ends the coroutine with yield break.
    /// </summary>
    public static IEnumerator UploadKVS() {
        if (App.CurrentLoadStep < App.LoadStep.CurrentPlayerSceneLoaded) {
            DKCLog.Error("Require everything to be loaded first");
            yield break;
        }
        OnlineServiceManager onlineServiceManager = ManagerCollection.Get<OnlineServiceManager>();
        if (onlineServiceManager.State != OnlineServiceManager.OnlineState.Online) {
            DKCLog.Error("Must be online to upload state");
            yield break;
        }
        PrivateUserStateService service = onlineServiceManager.GetPCubedService<PrivateUserStateService>();
        if (service == null) {
            DKCLog.Error("Can not get PrivateUserStateService from PCubed");
            yield break;
        }
    }

    #endregion

    #region Claim Rewards

    /// <summary>
    /// Claims one message in a fixed order: currencies, then character rewards, then chests, then
    /// reward IDs. A false return means nothing was granted through the chest. Relic entries,
    /// however, are applied inside CreateCharacterRewards before any later step can fail.
    /// </summary>
    public static bool ClaimReward(IInboxMessage message) {
        RewardContent rewardContent = new RewardContent();
        double value = SingletonInstance<CurrencyGeneratorManager>.Instance.CalculateTotalMultipliedOutputPerSecond(MultiplierTypes.AllOnline);
        // The SoftCurrency field holds seconds of income, not an amount. It is scaled by the total
        // online output per second, so 30 at 10 per second grants 300.
        rewardContent.SoftCurrency = message.GetOrNull<double>(InboxManager.Fields.SoftCurrency) * value;
        rewardContent.PremiumCurrency = message.GetOrNull<int>(InboxManager.Fields.PremiumCurrency);
        rewardContent.PrestigeCurrency = message.GetOrNull<int>(InboxManager.Fields.PrestigeCurrency);
        rewardContent.RaidKeysCurrency = message.GetOrNull<int>(InboxManager.Fields.RaidKeyCurrency);
        rewardContent.PoisonCurrency = message.GetOrNull<int>(InboxManager.Fields.PoisonCurrency);

        //create character rewards
        bool ableToClaim = InboxManagerHelpers.CreateCharacterRewards(message, rewardContent);
        // Character rewards are built before any chest or reward lookup, so an unknown defender
        // type stops the claim before chests are made.
        if (!ableToClaim) {
            return false;
        }

        //add chest and reward ids
        RewardManager rm = ManagerCollection.Get<RewardManager>();
        // Defaults used when the message has no chests. Otherwise the first chest's type and mode
        // decide how the combined reward is presented.
        ChestType chestTypeResult = ChestType.GiftBox;
        ChestMode chestModeResult = ChestMode.Inbox;

        //add chests
        List<Chest> chests = new List<Chest>();
        // The ChestID field may list several IDs joined by any character in s_separators. A null
        // result means one ID could not be made into a chest; the whole claim is then dropped and
        // logged to Crashlytics.
        string chestID = message.Get(InboxManager.Fields.ChestID, string.Empty);
        if (!string.IsNullOrEmpty(chestID)) {
            chests = InboxManagerHelpers.GetChests(chestID);
            if (chests == null) {
                Crashlytics.RecordCustomException("CanNotClaimMessageException", "Something went wrong getting the chests", string.Empty);
                return false;
            }
        }
        for (int i = 0; i < chests.Count; i++) {
            if (i == 0) {
                chestTypeResult = chests[i].Definition.Type;
                chestModeResult = chests[i].Definition.ChestMode;
            }

            Chest c = chests[i];
            MultiplierTypes multiplierTypes = MultiplierTypes.OnlineSpellOrTrophy;
            // Each chest adds the contents of its reward definition, built with
            // OnlineSpellOrTrophy multipliers. A chest whose contents come back null adds nothing
            // and is not reported.
            RewardContent rewardContent2 = rm.CreateRewardContents(c.Definition.RewardID, multiplierTypes);
            if (rewardContent2 != null) {
                rewardContent.AddContents(rewardContent2);
            }
        }

        //add rewards
        List<string> rewardIds = new List<string>();
        // Unlike a bad chest ID, a reward ID with no definition is reported and skipped, and the
        // rest of the message is still granted.
        string rewardID = message.Get(InboxManager.Fields.RewardID, string.Empty);
        if (!string.IsNullOrEmpty(rewardID)) {
            rewardIds = InboxManagerHelpers.GetRewardIds(rewardID);
            if (rewardIds == null) {
                Crashlytics.RecordCustomException("CanNotClaimMessageException", "Something went wrong getting the rewards", string.Empty);
                return false;
            }
        }
        for (int i = 0; i < rewardIds.Count; i++) {
            MultiplierTypes multiplierTypes = MultiplierTypes.OnlineSpellOrTrophy;
            RewardContent rewardContent2 = rm.CreateRewardContents(rewardIds[i], multiplierTypes);
            if (rewardContent2 != null) {
                rewardContent.AddContents(rewardContent2);
            } else {
                Crashlytics.RecordCustomException("CanNotClaimMessageException", "Can not get RewardDefinition with id: '" + rewardIds[i] + "'", new System.Diagnostics.StackTrace(true));
            }
        }
        EconomyTracking.Context context = EconomyTracking.Context.Inbox;
        // Monthly card messages switch the tracking context, mark the card's days as collected and
        // send the funnel event before the chest is granted.
        if (message.IsBoolToggled(InboxManager.Fields.MonthlyCardReward, false)) {
            context = EconomyTracking.Context.Monthly_Card_Inbox_Message;
            MonthlyGemCardManager mgm = ManagerCollection.Get<MonthlyGemCardManager>();
            mgm.DaysHaveBeenCollected = true;
            Singleton<Tracking>.Instance.SendFunnelEvent(FunnelData.FunnelType.MonthlyCard, -1, 0, string.Empty, -1);
        }
        // All collected content goes into one FakeChest carrying the chosen context. ObtainChest
        // itself is always passed the Inbox context.
        Chest fakeChest = new FakeChest(rewardContent, context, chestTypeResult, "InboxChest", chestModeResult);
        ManagerCollection.Get<ChestRewardManager>().ObtainChest(fakeChest, EconomyTracking.Context.Inbox);
        return true;
    }

    /// <summary>
    /// Claims several messages in one batch. Each message gets its own RewardContent, and a message
    /// that cannot be claimed is removed from the caller's list through the ref parameter, so
    /// afterwards the list holds only the messages that were processed. Monthly card rewards are
    /// kept apart from ordinary rewards so that each can be tracked under its own context.
    /// </summary>
    public static void ClaimMultipleRewards(ref List<IInboxMessage> messages) {
        // The output per second is computed once and used for every message's soft-currency
        // seconds.
        double value = SingletonInstance<CurrencyGeneratorManager>.Instance.CalculateTotalMultipliedOutputPerSecond(MultiplierTypes.AllOnline);
        ChestType chestTypeResult = ChestType.GiftBox;
        ChestMode chestModeResult = ChestMode.Inbox;

        List<RewardContent> monthlyCardRewards = new List<RewardContent>();
        RewardContent rewardContent = new RewardContent();
        RewardContent monthlyCardReward = new RewardContent();

        for (int x = 0; x < messages.Count; x++) {
            IInboxMessage message = messages[x];
            RewardContent messageRewardContent = new RewardContent();
            messageRewardContent.SoftCurrency = message.GetOrNull<double>(InboxManager.Fields.SoftCurrency) * value;
            messageRewardContent.PremiumCurrency = message.GetOrNull<int>(InboxManager.Fields.PremiumCurrency);
            messageRewardContent.PrestigeCurrency = message.GetOrNull<int>(InboxManager.Fields.PrestigeCurrency);
            messageRewardContent.RaidKeysCurrency = message.GetOrNull<int>(InboxManager.Fields.RaidKeyCurrency);
            messageRewardContent.PoisonCurrency = message.GetOrNull<int>(InboxManager.Fields.PoisonCurrency);


            //create character rewards
            bool ableToClaim = InboxManagerHelpers.CreateCharacterRewards(message, messageRewardContent);
            if (!ableToClaim) {
                // Removing the entry shifts the later ones down, so x is decremented to revisit
                // the same index. For example, with [A, B, C], if B fails at x = 1, x returns to 0
                // and the loop's increment moves on to C at index 1.
                messages.RemoveAt(x);
                x--;
                continue;
            }

            //add chest and reward ids
            RewardManager rm = ManagerCollection.Get<RewardManager>();

            //add chests
            List<Chest> chests = new List<Chest>();
            string chestID = message.Get(InboxManager.Fields.ChestID, string.Empty);
            if (!string.IsNullOrEmpty(chestID)) {
                chests = InboxManagerHelpers.GetChests(chestID);
                if (chests == null) {
                    Crashlytics.RecordCustomException("CanNotClaimMessageException", "Something went wrong getting the chests", string.Empty);
                    messages.RemoveAt(x);
                    x--;
                    continue;
                }
            }
            for (int i = 0; i < chests.Count; i++) {
                // Chest type and mode come only from the first chest of whichever message is at
                // index 0 when it is processed. Chests of later messages never change the
                // presentation.
                if (x == 0 && i == 0) {
                    chestTypeResult = chests[0].Definition.Type;
                    chestModeResult = chests[0].Definition.ChestMode;
                }

                Chest c = chests[i];
                MultiplierTypes multiplierTypes = MultiplierTypes.OnlineSpellOrTrophy;
                RewardContent rewardContent2 = rm.CreateRewardContents(c.Definition.RewardID, multiplierTypes);
                if (rewardContent2 != null) {
                    messageRewardContent.AddContents(rewardContent2);
                }
            }

            //add rewards
            List<string> rewardIds = new List<string>();
            string rewardID = message.Get(InboxManager.Fields.RewardID, string.Empty);
            if (!string.IsNullOrEmpty(rewardID)) {
                rewardIds = InboxManagerHelpers.GetRewardIds(rewardID);
                if (rewardIds == null) {
                    Crashlytics.RecordCustomException("CanNotClaimMessageException", "Something went wrong getting the rewards", string.Empty);
                    messages.RemoveAt(x);
                    x--;
                    continue;
                }
            }
            for (int i = 0; i < rewardIds.Count; i++) {
                MultiplierTypes multiplierTypes = MultiplierTypes.OnlineSpellOrTrophy;
                RewardContent rewardContent2 = rm.CreateRewardContents(rewardIds[i], multiplierTypes);
                if (rewardContent2 != null) {
                    messageRewardContent.AddContents(rewardContent2);
                } else {
                    Crashlytics.RecordCustomException("CanNotClaimMessageException", "Can not get RewardDefinition with id: '" + rewardIds[i] + "'", new System.Diagnostics.StackTrace(true));
                }
            }

            //monthly card?
            if (message.IsBoolToggled(InboxManager.Fields.MonthlyCardReward, false)) {
                // A monthly card message is kept twice: as its own entry in monthlyCardRewards,
                // and merged into monthlyCardReward. Its content is not added to the ordinary
                // total.
                monthlyCardRewards.Add(messageRewardContent);
                monthlyCardReward.AddContents(messageRewardContent);

                MonthlyGemCardManager mgm = ManagerCollection.Get<MonthlyGemCardManager>();
                mgm.DaysHaveBeenCollected = true;
                Singleton<Tracking>.Instance.SendFunnelEvent(FunnelData.FunnelType.MonthlyCard, -1, 0, string.Empty, -1);
            } else {
                //add all the rewards to 1 vessel
                rewardContent.AddContents(messageRewardContent);
            }
        }

        //at this point we have all the rewards and we need to add the rewards as a BATCH as well as tracking events
        Chest fakeChest = new FakeChest(rewardContent, EconomyTracking.Context.Inbox, chestTypeResult, "InboxChest", chestModeResult);

        // This second chest holds two parts: the ordinary total under the Inbox context and the
        // merged monthly total under the monthly-card context. ChestRewardManager receives it
        // together with the per-message monthly list and the ordinary chest.
        FakeChest monthlyCardChest = new FakeChest(chestTypeResult, "InboxChest", chestModeResult);
        monthlyCardChest.AddContent(rewardContent, EconomyTracking.Context.Inbox);
        monthlyCardChest.AddContent(monthlyCardReward, EconomyTracking.Context.Monthly_Card_Inbox_Message);

        ManagerCollection.Get<ChestRewardManager>().ObtainInboxMultipleRewards(monthlyCardChest, monthlyCardRewards, fakeChest);
    }

    /// <summary>
    /// Shared by the three ID-list parsers. Space, newline, tab, pipe and comma all split a list,
    /// and empty pieces are dropped, so "a, b|c" yields a, b and c.
    /// </summary>
    static char[] s_separators = new char[] { ' ', '\n', '\t', '|', ',' };
    /// <summary>
    /// Text of length 0 or 1, such as the "0" default, gives an empty list. Otherwise every piece
    /// must make a chest through ChestManager.MakeChest; the first failure is logged and null is
    /// returned, and any chests already made are discarded.
    /// </summary>
    static List<Chest> GetChests(string chestID) {
        List<Chest> chests = new List<Chest>();
        if (chestID.Length > 1) {
            string[] chestIDs = chestID.Split(s_separators, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < chestIDs.Length; i++) {
                Chest chest = ManagerCollection.Get<ChestManager>().MakeChest(chestIDs[i]);
                if (chest == null) {
                    Crashlytics.RecordCustomException("CanNotClaimMessageException", "Can not get chest with id: '" + chestIDs[i] + "'", new System.Diagnostics.StackTrace(true));
                    return null;
                }
                chests.Add(chest);
            }
        }
        return chests;
    }

    /// <summary>
    /// Text of one character or less gives an empty list. Longer text is split into IDs kept in
    /// order, with duplicates left in place; the IDs are not checked here.
    /// </summary>
    static List<string> GetRewardIds(string rewardID) {
        List<string> rewardIds = new List<string>();
        if (rewardID.Length > 1) {
            string[] rewardStrings = rewardID.Split(s_separators, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < rewardStrings.Length; i++) {
                rewardIds.Add(rewardStrings[i]);
            }
        }
        return rewardIds;
    }

    /// <summary>
    /// Turns the defender fields into CharacterReward entries on rewardContent, or applies relic
    /// levels directly. It returns false only for an unknown type; entries added before that remain
    /// on the content object, which both callers then drop. An ID field of one character or less,
    /// such as "0", means no characters.
    /// </summary>
    public static bool CreateCharacterRewards(IInboxMessage message, RewardContent rewardContent) {

        string defenderId = message.Get(InboxManager.Fields.DefenderId, string.Empty).Trim();
        if (defenderId.Length <= 1) {
            return true;
        }
        string defenderLevel = message.Get(InboxManager.Fields.DefenderLevel, "0").Trim();
        string defenderDuplicates = message.Get(InboxManager.Fields.DefenderDuplicates, "0").Trim();
        string defenderType = message.Get(InboxManager.Fields.DefenderType, InboxManager.Fields.DefenderTypeDefender).Trim();

        string[] defenderIdsSplit = defenderId.Split(s_separators, StringSplitOptions.RemoveEmptyEntries);
        string[] defenderLevelsSplit = defenderLevel.Split(s_separators, StringSplitOptions.RemoveEmptyEntries);
        string[] defenderDuplicatesSplit = defenderDuplicates.Split(s_separators, StringSplitOptions.RemoveEmptyEntries);
        string[] defenderTypeSplit = defenderType.Split(s_separators, StringSplitOptions.RemoveEmptyEntries);

        if (defenderIdsSplit.Length == 0) {
            return true; //no defenders, but that is ok message should still be claimable
        }

        //scale up inputs so that they are the same amount as defender ids
        if (defenderTypeSplit == null || defenderTypeSplit.Length < defenderIdsSplit.Length) {
            string[] dts = defenderTypeSplit ?? new string[0];
            string temp = dts.Length > 0 ? dts[0] : InboxManager.Fields.DefenderTypeDefender;
            defenderTypeSplit = new string[defenderIdsSplit.Length];
            for (int i = 0; i < dts.Length; i++) {
                defenderTypeSplit[i] = dts[i];
            }
            for (int i = dts.Length; i < defenderIdsSplit.Length; i++) {
                defenderTypeSplit[i] = temp;
            }
        }
        if (defenderLevelsSplit == null || defenderLevelsSplit.Length < defenderIdsSplit.Length) {
            string[] dls = defenderLevelsSplit ?? new string[0];
            string temp = dls.Length > 0 ? dls[0] : "1";
            defenderLevelsSplit = new string[defenderIdsSplit.Length];
            for (int i = 0; i < dls.Length; i++) {
                defenderLevelsSplit[i] = dls[i];
            }
            for (int i = dls.Length; i < defenderIdsSplit.Length; i++) {
                defenderLevelsSplit[i] = temp;
            }
        }
        if (defenderDuplicatesSplit == null || defenderDuplicatesSplit.Length < defenderIdsSplit.Length) {
            string[] dds = defenderDuplicatesSplit ?? new string[0];
            string temp = dds.Length > 0 ? dds[0] : "1";
            defenderDuplicatesSplit = new string[defenderIdsSplit.Length];
            for (int i = 0; i < dds.Length; i++) {
                defenderDuplicatesSplit[i] = dds[i];
            }
            for (int i = dds.Length; i < defenderIdsSplit.Length; i++) {
                defenderDuplicatesSplit[i] = temp;
            }
        }

        string assingTypeText = message.Get(InboxManager.Fields.DefenderAssignType, InboxManager.Fields.AssignTypeAdd);
        // The assign type applies to every entry. Enum.Parse is case-sensitive and throws, rather
        // than returning false, when the text is not a RewardType name.
        CharacterReward.RewardType rewardType = (CharacterReward.RewardType)Enum.Parse(typeof(CharacterReward.RewardType), assingTypeText);
        for (int i = 0; i < defenderIdsSplit.Length; i++) {
            // IDs are lower-cased before use. Levels and duplicates go through int.Parse, so text
            // such as "1.5" or "x" throws a FormatException.
            CharacterReward c = new CharacterReward(defenderIdsSplit[i].ToLower());
            c.Levels = int.Parse(defenderLevelsSplit[Mathf.Min(i, defenderLevelsSplit.Length - 1)]);
            c.Duplicates = int.Parse(defenderDuplicatesSplit[Mathf.Min(i, defenderDuplicatesSplit.Length - 1)]);
            c.Type = rewardType;
            string dt = defenderTypeSplit[Mathf.Min(i, defenderTypeSplit.Length - 1)];
            // Types are matched without regard to case. Defender, SpellCard and Trap entries
            // become rewards in their own lists, while a Relic entry is applied to the artifact at
            // once and never appears in rewardContent.
            if (dt.Equals(InboxManager.Fields.DefenderTypeDefender, StringComparison.OrdinalIgnoreCase)) {
                rewardContent.Characters.Add(c);
            } else if (dt.Equals(InboxManager.Fields.DefenderTypeSpellCard, StringComparison.OrdinalIgnoreCase)) {
                rewardContent.Spells.Add(c);
            } else if (dt.Equals(InboxManager.Fields.DefenderTypeTrap, StringComparison.OrdinalIgnoreCase)) {
                rewardContent.Traps.Add(c);
            } else if (dt.Equals(InboxManager.Fields.DefenderTypeRelic, StringComparison.OrdinalIgnoreCase)) {
                // An ID with no matching artifact is logged and skipped, and the message still
                // claims.
                ArtifactManager am = ManagerCollection.Get<ArtifactManager>();
                Artifact artifact = am.GetArtifactByID(c.ID);
                if (artifact == null) {
                    DKCLog.Error("Could not find Artifact with ID " + c.ID);
                    continue;
                }
                if (c.Levels == 0) {
                    continue; //we dont do anything here because it is just unlock
                }
                int originalLevel = artifact.Level;
                int desiredLevel = c.Levels;
                // With Add, Levels is added to the current level, so 2 at level 3 targets level 5.
                // With any other type, Levels is an absolute target; because the loop below only
                // raises the level, a target at or below the current level changes nothing beyond
                // unlocking.
                if (rewardType == CharacterReward.RewardType.Add) {
                    desiredLevel += originalLevel;
                }
                if (!artifact.IsUnlocked) {
                    am.UnlockArtifact(artifact);
                }
                // Raises the artifact one level per call and stops at the first call that reports
                // failure, so a failure is logged once.
                while (artifact.Level < desiredLevel) {
                    if (!am.LevelArtifact(artifact)) {
                        DKCLog.Error(String.Format("Could not upgrade artifact from {0} to {1}. Currently at {2}", originalLevel, desiredLevel, artifact.Level));
                        break; //dont spam
                    }
                }

            } else {
                // An unrecognised type fails the whole claim for this message. Any relics earlier
                // in the list stay applied.
                Crashlytics.RecordCustomException("CanNotClaimMessageException", "Unknown Defender Type '" + dt + "'", new System.Diagnostics.StackTrace(true));
                return false;
            }
        }
        return true;
    }

    #endregion

    #region Requirements

    /// <summary>
    /// A message with no RequiredVersion always passes. Otherwise the parameter decides which sign
    /// of the version comparison passes: Equal needs 0, Greater needs a result above 0, Lower needs
    /// one below 0, and the OrGreater and OrLower variants also accept 0. Any and any parameter
    /// matching none of these constants pass.
    /// </summary>
    public static bool MeetsRequiredVersion(IInboxMessage message) {
        string requiredVersion = message.GetOrNull(InboxManager.Fields.RequiredVersion);
        if (requiredVersion == null) {
            return true;
        }
        int appCompare = SingletonBehaviour<MelriLor.Core.Application>.Instance.CompareApplicationVersion(requiredVersion);
        string param = message.GetOrNull(InboxManager.Fields.RequiredVersionParameter);
        if (param == InboxManager.Fields.VersionTypeAny) {
            return true;
        }
        if (param == InboxManager.Fields.VersionTypeEqual) {
            return appCompare == 0;
        }
        if (param == InboxManager.Fields.VersionTypeEqualOrGreater) {
            return appCompare >= 0;
        }
        if (param == InboxManager.Fields.VersionTypeEqualOrLower) {
            return appCompare <= 0;
        }
        if (param == InboxManager.Fields.VersionTypeGreater) {
            return appCompare > 0;
        }
        if (param == InboxManager.Fields.VersionTypeLower) {
            return appCompare < 0;
        }
        return true;
    }

    public static bool MeetsRequiredCountry(IInboxMessage message) {
        // The stored int is cast to the country enum. Global always passes, OnlyChina passes only
        // when the restrictions flag UseChineseInboxMessages is set, NotChina passes only when it
        // is clear, and any other value fails.
        InboxManager.InboxMessageCountry country = (InboxManager.InboxMessageCountry)message.GetOrNull<int>(InboxManager.Fields.RequiredCountry);
        switch (country) {
            case InboxManager.InboxMessageCountry.Global:
                return true;
            case InboxManager.InboxMessageCountry.OnlyChina: {
                    RestrictionsManager rm = ManagerCollection.Get<RestrictionsManager>();
                    return rm.Restrictions.UseChineseInboxMessages;
                }
            case InboxManager.InboxMessageCountry.NotChina: {
                    RestrictionsManager rm = ManagerCollection.Get<RestrictionsManager>();
                    return !rm.Restrictions.UseChineseInboxMessages;
                }
        }
        return false;
    }

    /// <summary>
    /// Both checks must pass. The country check runs only if the version check has passed.
    /// </summary>
    public static bool MeetsRequirements(IInboxMessage message) {
        if (!MeetsRequiredVersion(message)) {
            return false;
        }
        if (!MeetsRequiredCountry(message)) {
            return false;
        }
        return true;
    }
    #endregion
}
