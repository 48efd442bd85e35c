/*
 * Owns the player's five currency wallets and the registered IProfileDelegate observers, and saves
 * and loads them through KeyValueStorage with each observer's Id pushed as context. Changes are
 * stored either by QueueSave, which is flushed in Update or ProcessSaveQueueNow, or by SaveAll,
 * which also runs when the app loses focus. Load runs PostLoadProfile only after every LoadProfile
 * succeeds, and it retries once from a Base64 PlayerPrefs backup that is written on storage
 * compaction. Regaining focus credits offline time since the last save, and profile data is
 * submitted to a dedicated server when remote settings allow it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Clicker.Core;
using Fabric.Crashlytics;
using MelriLor.Analytics;
using MelriLor.Core.Storage;
using UnityEngine;

public class Profile : ObservableManager<Profile, IProfileDelegate>, IInitialised
{
	/// <summary>
	/// Snapshot of one offline credit, holding the seconds away, soft currency before and after,
	/// the generator's reported gain, and that gain per second.
	/// </summary>
	public struct AwayEarnings
	{
		public double earnings;

		public double timeAway;

		public double beforeCurrency;

		public double curCurrency;

		public double offlineCurrencyPerSecond;

		public override string ToString()
		{
			return string.Format("${0}, {1}s, ${2}->${3}, at ${4}/s", earnings, timeAway, beforeCurrency, curCurrency, offlineCurrencyPerSecond);
		}
	}

    public Action OnProfileSaved;
	public Action OnProfileLoaded;

	private const string LAST_SAVE_TIME = "LastSaveTime";
	private bool m_loaded;
	private DateTime m_lastSaveTime = DateTime.UtcNow;
	/// <summary>
	/// GetWallet indexes this array by (int)currency, so each wallet's slot must match its Currency
	/// value.
	/// </summary>
	private Wallet[] m_wallets = new Wallet[5];
	private bool m_isEnabled = true;
	/// <summary>
	/// The queue preserves save order, and the hash set stops a delegate from being queued twice
	/// before the next flush.
	/// </summary>
	private Queue<IProfileDelegate> m_toSaveQueue = new Queue<IProfileDelegate>();
	private HashSet<IProfileDelegate> m_toSaveHashSet = new HashSet<IProfileDelegate>();

    
	// Needed in case someone wipes their data in the middle of a session
	private bool m_queuedCloudSave = false;

	private AwayEarnings m_lastAwayEarnings = default(AwayEarnings);

	public static readonly double DefaultPremiumCurrency = 0.0;
	public static readonly double DefaultPrestigeCurrency = 0.0;
    public static readonly double DefaultRaidKeyCurrency = 0.0;
    public static readonly double DefaultPoisonCurrency = 0.0;
	public static readonly double DefaultSoftCurrency = 1.0;


	// Debugging:
	public int DEBUG_OfflineTime = 0;

	// Dedicated server data integrity validation:
	private double m_nextProfileSubmitTime;

	private RemoteSettingsManager m_remoteSettingsManager;

	/// <summary>
	/// Limits Load to a single backup restore attempt.
	/// </summary>
	private bool m_backupRestored = false;

	private const string PLAYER_PREFS_BACKUP_KEY = "kvsdata";
	private const double PROFILE_SUBMIT_INTERVAL_SECONDS = 600;
	private const long MEGABYTE = 1048576;

	public bool IsLoaded
	{
		get
		{
			return m_loaded;
		}
	}

	public bool IsEnabled
	{
		get
		{
			return m_isEnabled;
		}
		set
		{
			m_isEnabled = value;
		}
	}

	public DateTime LastSaveTime
	{
		get
		{
			return m_lastSaveTime;
		}
		set
		{
			m_lastSaveTime = value;
		}
	}

	public AwayEarnings LastAwayEarnings
	{
		get
		{
			return m_lastAwayEarnings;
		}
	}

	public void Initialise()
	{
		m_wallets[0] = new Wallet(this, Currency.SoftCurrency, "sc", DefaultSoftCurrency);
		m_wallets[1] = new ObfuscatedWallet(this, Currency.PremiumCurrency, "pc", DefaultPremiumCurrency);
		m_wallets[2] = new ObfuscatedWallet(this, Currency.PrestigeCurrency, "ptc", DefaultPrestigeCurrency);
		m_wallets[3] = new ObfuscatedWallet(this, Currency.RaidKeyCurrency, "rkc", DefaultRaidKeyCurrency);
		m_wallets[4] = new ObfuscatedWallet(this, Currency.PoisonCurrency, "psc", DefaultPoisonCurrency);
		for (int i = 0; i < m_wallets.Length; i++)
		{
			// Registering the wallets as observers lets SaveAll and Load reach them along with the
			// other delegates.
			Register(m_wallets[i]);
		}

	    // Writes a PlayerPrefs backup after each storage compaction, and Shutdown removes this
	    // handler.
	    KeyValueStorage.Instance.Compacted += StorageCompacted;

	    m_nextProfileSubmitTime = DKCTime.UtcNowTimestamp;

	    m_remoteSettingsManager = ManagerCollection.Get<RemoteSettingsManager>();
    }

    public void Shutdown()
	{
        KeyValueStorage.Instance.Compacted -= StorageCompacted;

        for (int i = 0; i < m_wallets.Length; i++)
		{
			Deregister(m_wallets[i]);
		}
	}

	private void StorageCompacted()
	{
		// No backup is written while m_loaded is false or when remote settings disable it.
		if (!m_loaded || m_remoteSettingsManager == null || !m_remoteSettingsManager.RemoteSettings.Settings.IsSavingProfileBackup)
		{
			return;
		}
		
		// The whole storage export is stored Base64 encoded under a single PlayerPrefs key.
		var encodedData = System.Convert.ToBase64String(KeyValueStorage.Instance.Export());
		PlayerPrefs.SetString(PLAYER_PREFS_BACKUP_KEY, encodedData);
		PlayerPrefs.Save();

	}

	private void SubmitProfileData()
	{
		if (m_remoteSettingsManager == null || !m_remoteSettingsManager.RemoteSettings.Settings.IsReportingProfileUpdatesEnabled)
		{
			return;
		}

		var onlineServiceManager = ManagerCollection.Get<OnlineServiceManager>();
		var userServer = onlineServiceManager.GetService<AppServer.UserService>();
		if (onlineServiceManager.IsDedicatedServerConnected())
		{
			// The next submit time advances only while the server is connected, so an unconnected
			// attempt is retried at the next chance.
			m_nextProfileSubmitTime = DKCTime.UtcNowTimestamp + PROFILE_SUBMIT_INTERVAL_SECONDS;
			// Sends the stored PlayerPrefs backup rather than a fresh export, so the data is only
			// as recent as the last compaction.
			var data = PlayerPrefs.GetString(PLAYER_PREFS_BACKUP_KEY);
			var submitProfileDataCoroutine = userServer.SubmitProfileData(data);
			StartCoroutine(submitProfileDataCoroutine);
		}
	}

    private void SubmitProfileDataAfterProfileLoss()
    {
	    if (m_remoteSettingsManager == null || !m_remoteSettingsManager.RemoteSettings.Settings.IsReportingProfileLossEnabled)
	    {
		    return;
	    }

        // The export is taken now, and Load calls this before the backup restore replaces storage
        // contents.
        var data = System.Convert.ToBase64String(KeyValueStorage.Instance.Export());
        StartCoroutine(SubmitProfileDataAfterProfileLossCoroutine(data));
    }

    private System.Collections.IEnumerator SubmitProfileDataAfterProfileLossCoroutine(string data)
    {
        var onlineServiceManager = ManagerCollection.Get<OnlineServiceManager>();
        var userService = onlineServiceManager.GetService<AppServer.UserService>();

		// Give them a bit of time for a server connection.
		var timeoutTimestamp = DKCTime.UtcNowTimestamp + 60;
		// Polls once per frame for up to 60 seconds and submits nothing if the server is still not
		// connected.
		while (!onlineServiceManager.IsDedicatedServerConnected())
		{
			yield return 0;

			if (DKCTime.UtcNowTimestamp >= timeoutTimestamp)
				break;
		}

		if (onlineServiceManager.IsDedicatedServerConnected())
		{
			var service = userService.SubmitProfileDataAfterProfileLoss(data);
			StartCoroutine(service);
		}
    }

    private void ConsiderSubmittingProfileData()
	{
		if (m_nextProfileSubmitTime <= DKCTime.UtcNowTimestamp)
		{
			SubmitProfileData();
		}
	}

	public void LoadPlayerPrefsBackup()
	{
		DKCLog.Warning("Attempting to load profile backup.");
		// Set before importing, so an empty or failed backup still counts as the single attempt.
		m_backupRestored = true;
		string encodedData = PlayerPrefs.GetString(PLAYER_PREFS_BACKUP_KEY);
		if (!String.IsNullOrEmpty(encodedData))
		{
			byte[] data = System.Convert.FromBase64String(encodedData);
			// Decoding happens outside this try, so only Import failures are caught and reported
			// here.
			try
			{
				KeyValueStorage.Instance.Import(data);
				DKCLog.Info("Player prefs backup data imported.");
			}
			catch (Exception exc)
			{
				Crashlytics.RecordCustomException("LoadBackupProfileFailed", exc.Message, exc.StackTrace);
			}
		}
		else
		{
			Crashlytics.RecordCustomException("LoadBackupProfileFailed", "No backup data available.", new StackTrace(true));
		}

	}

	void OnApplicationFocus(bool focus)
	{
		string dbgStr = String.Format("Profile OnApplicationFocus: IsFocused: {0}, IsEnabled: {1}, IsLoaded: {2}", focus, m_isEnabled, m_loaded);
		DKCLog.Log(dbgStr);
		Crashlytics.Log(dbgStr);
		if (!m_isEnabled)
			return;
		if (m_loaded)
		{
			// Gaining focus credits the time away and may submit data. Losing focus saves
			// everything, which stamps the LastSaveTime used for the next away calculation.
			if (focus)
			{
				ApplyAwayEarnings();
				ConsiderSubmittingProfileData();
			}
			else
			{
				SaveAll();
			}
		}
	}

	private bool CanSave()
	{
		// Saving needs save and load enabled, the app initialised, and a completed Load.
		return m_isEnabled && App.HasInitialized && m_loaded;
	}

	void Update()
	{
		if (!CanSave()) return;

		if (m_toSaveQueue.Count > 0)
		{
			SaveQueue();
		}

		// This is to solve the issue where you press the restart button (in the work in progress delete your data screen)
		// If invoked while paused, it will save your empty data to the cloud
		if (m_queuedCloudSave)
		{
			// Deferred to Update so that the cloud save runs only when CanSave holds, and the flag
			// is cleared so it runs once per request.
			m_queuedCloudSave = false;
			SingletonInstance<DKCCloudSaveHelper>.Instance.AttemptSaveNow(true);

			ConsiderSubmittingProfileData();
		}
	}

	public Wallet GetWallet(Currency currency)
	{
		return m_wallets[(int)currency];
	}

	public void QueueSave(IProfileDelegate delegateToSave)
	{
		// While disabled, requests are dropped rather than kept for later.
		if (!m_isEnabled) return;
		if (m_toSaveHashSet.Add(delegateToSave))
		{
			m_toSaveQueue.Enqueue(delegateToSave);
		}
	}

	public void ProcessSaveQueueNow(bool cloudSaveToo = false, bool flushStorage = false)
	{
		SaveQueue();
		// The flag is ORed, so a later call with false does not cancel an earlier cloud save
		// request.
		m_queuedCloudSave |= cloudSaveToo;
	}

	private void SaveQueue()
	{
		if (!CanSave()) return;

		while (m_toSaveQueue.Count > 0)
		{
			IProfileDelegate toSave = m_toSaveQueue.Dequeue();
			// One delegate's exception is logged and reported and the loop continues, and
			// PopContext runs after the catch to keep the context stack balanced.
			try
			{
				string key = toSave.Id;
				KeyValueStorage.PushContext(key);
				toSave.SaveProfile();
			}
			catch (Exception e)
			{
				DKCLog.Exception(e);
				Crashlytics.RecordCustomException("SaveQueueException", e.Message, e.StackTrace);
			}
			KeyValueStorage.PopContext();
		}
		// Runs even when the queue was empty, which still stamps a new save time.
		PostSave();
	}

	public void SaveAll()
	{
	    bool canSave = CanSave();
	    DKCLog.Log($"Profile SaveAll: CanSave: {canSave}");
		if (!canSave)
			return;

	    for (int i = 0; i < m_observables.Count; i++)
		{
		    var observable = m_observables[i];
			try
			{
				string key = observable.Id;
				KeyValueStorage.PushContext(key);
				observable.SaveProfile();
			}
			catch (Exception e)
			{
				DKCLog.Exception(e);
				Crashlytics.RecordCustomException("SaveAllException", e.Message, e.StackTrace);
			}
			KeyValueStorage.PopContext();
		}

		PostSave();
	}

	private void PostSave()
	{
		// Because SaveAll also ends here, anything still queued is treated as saved by it before
		// the time is stored and OnProfileSaved fires.
		m_toSaveQueue.Clear();
		m_toSaveHashSet.Clear();
		m_lastSaveTime = DateTime.UtcNow;
		KeyValueStorage.SetValue(LAST_SAVE_TIME, m_lastSaveTime);
		
		if(OnProfileSaved != null) {
			OnProfileSaved();
		}
	}

	public void Load()
	{
		if (!m_isEnabled)
			return;

		m_toSaveQueue.Clear();
		m_toSaveHashSet.Clear();
		bool hasError = false;
		bool missingSections = false;
		// Defaults to now when no save time is stored, so a fresh profile accrues no away time.
		m_lastSaveTime = KeyValueStorage.GetValue(LAST_SAVE_TIME, DateTime.UtcNow);

		for (int i = 0; i < m_observables.Count; i++)
		{
			try
			{
				string observableId = m_observables[i].Id;
				KeyValueStorage.PushContext(observableId);
				m_observables[i].LoadProfile();
			    // Only observers that read at least one key are checked for missing keys.
			    if (KeyValueStorage.DataAccessedInContext())
			    {
			        var missingKeys = KeyValueStorage.MissingKeysInContext();
			        if (missingKeys != null && missingKeys.Count > 0)
			        {
			            missingSections = true;
			            string missingKeyString = string.Join(",", missingKeys.ToArray());
			            string message = string.Format("Missing Data: {0} expected to find the following keys: {1}", observableId, missingKeyString);
			            DKCLog.Error(message);
			        }
			    }
			}
			catch (Exception e)
			{
				DKCLog.Exception(e);
				Crashlytics.RecordCustomException("LoadException", e.Message, e.StackTrace);
				m_loaded = false;
				hasError = true;
			}
			KeyValueStorage.PopContext();
		}
		// Missing keys are reported, current storage is submitted, and the backup is restored once
		// before Load runs again. For example, if the first pass fails, m_backupRestored is false,
		// so the backup is imported and Load recurses. If that pass also fails, m_backupRestored
		// is true and it simply returns. Either way this call returns without running
		// PostLoadProfile.
		if (missingSections)
		{

			DKCLog.Warning("Some expected sections were missing when loading profile");
			Crashlytics.RecordCustomException("LoadFailed",
			                                  "Some expected sections were missing when loading profile. See log.",
			                                  new StackTrace(true));
            SubmitProfileDataAfterProfileLoss();
			if (!m_backupRestored)
			{
				LoadPlayerPrefsBackup();
				Load();
				DKCLog.Debug("Player prefs backup finished loading.");
			}
			return;
		}
		else if (hasError)
		{
			if (!m_backupRestored)
			{
				LoadPlayerPrefsBackup();
				Load();
				DKCLog.Debug("Player prefs backup finished loading.");
			}
			return;
		}
		else
		{
			// PostLoadProfile runs only after every LoadProfile succeeded, and the first exception
			// stops the loop with m_loaded left false.
			for (int i = 0; i < m_observables.Count; i++)
			{
				try
				{
					m_observables[i].PostLoadProfile();
				}
				catch (Exception e)
				{
					DKCLog.Exception(e);
					Crashlytics.RecordCustomException("PostLoadException", e.Message, e.StackTrace);
					m_loaded = false;
					return;
				}
			}
		}
		if (m_backupRestored)
		{
			var successEvent = new AnalyticEvent("BackupRestored");
			successEvent.Send();
			DKCLog.Info("Player prefs backup loaded successfully!");
		}
        if (OnProfileLoaded != null)
        {
            OnProfileLoaded();
        }
        // Away earnings are applied here only on the first successful load, and later credits come
        // from focus events.
        if(!m_loaded)
		{
			ApplyAwayEarnings();
		}
		m_loaded = true;
	}

	/// <summary>
	/// Takes the seconds since LastSaveTime, adds them to lifetime stats, advances all updatables
	/// by that amount, and reads the currency generator's last gain. For example, 3600 seconds away
	/// with a gain of 7200 gives 2 per second. A clock earlier than the last save goes to the
	/// security score manager and earns nothing. In both cases LastSaveTime becomes now, so the
	/// same interval is not credited twice.
	/// </summary>
	private AwayEarnings ApplyAwayEarnings()
	{
		AwayEarnings result = default(AwayEarnings);

		TimeManager.Instance.CacheTime();
		DateTime utcNow = DateTime.UtcNow;
		DateTime dateTime = LastSaveTime;

		if (utcNow >= dateTime)
		{
			var timeSpan = utcNow - dateTime;
			double totalSeconds = timeSpan.TotalSeconds;

		    SingletonInstance<LifetimeStats>.Instance.AddSecondsProgressed(totalSeconds);
			
			// Reading before and after AddTime lets the result record the change that AddTime
			// caused.
			double before = m_wallets[(int)Currency.SoftCurrency].Value;

		    UpdatableManager.Instance.AddTime(totalSeconds);
			
			double earnings = ManagerCollection.Get<CurrencyGeneratorManager>().LastAddTimeGain;
            
		    double earningsPerSecond = earnings/totalSeconds;

			double after = m_wallets[(int)Currency.SoftCurrency].Value;
			// The soft currency setter never queues itself, so this queues the wallet explicitly.
			QueueSave(m_wallets[(int)Currency.SoftCurrency]);
			result = default(AwayEarnings);
			result.earnings = earnings;
			result.timeAway = totalSeconds;
			result.beforeCurrency = before;
			result.curCurrency = after;
			result.offlineCurrencyPerSecond = earningsPerSecond;
		}
		else
		{
			ManagerCollection.Get<SecurityScoreManager>().OnTimeTravel(dateTime, utcNow);
		}

		DKCLog.Debug("$$$ Applied away earnings $$$");
		LastSaveTime = utcNow;
		m_lastAwayEarnings = result;
		return result;
	}

	public void DebugDisableSaveLoad()
	{
		IsEnabled = false;
	}

	public void DEBUG_ApplyAwayEarnings()
	{
		ApplyAwayEarnings();
	}
}
