/*
 * Boots the game through one persistent App object: it instantiates the manager prefabs as its own
 * children, sorts their components into per-interface lists and a by-type lookup, then runs the
 * BootLoad coroutine through the LoadStep stages in a fixed order. The order of calls matters:
 * CreateManagers fills the lists, FindManagerReferences resolves the core managers, and
 * InitialiseManagers then initialises every IInitialised and registers the others with
 * UpdatableManager, Profile and DataManager, all before any data or profile is loaded. Later
 * stages load balancing data, the profile, cloud save and server connections, and each one records
 * itself in m_loadStep and the crash log. Game start needs two flags, m_hasAppInitialised and
 * m_hasGameSceneLoaded; OnSceneLoaded and ShowGameScene both call OnGameSceneReady, and only the
 * call made once both flags are set does the work. The static accessors all go through s_instance,
 * which Awake sets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using AppServer;
using Clicker.Core;
using DamageNumberUI;
using Fabric.Crashlytics;
using MelriLor;
using MelriLor.AppServer;
using MelriLor.CloudSave;
using MelriLor.Core;
using MelriLor.Core.Storage;
using MelriLor.CrossPromo;
using MelriLor.Localisation;
using MelriLor.PCubed.AppServer;
using MelriLor.PCubed.Services;
using MelriLor.Powerstones;
using MelriLor.Store;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Registered with ManagerCollection in Awake. Every static member dereferences s_instance, so
/// calling one before the first App has run Awake throws a NullReferenceException.
/// </summary>
public sealed class App : MonoBehaviour, IManagerCollection
{
    private static App s_instance = null;

    /// <summary>
    /// Becomes true only in ShowGameScene, after the Game scene has loaded and any splash wait has
    /// ended.
    /// </summary>
    public static bool HasInitialized => s_instance.m_hasAppInitialised;

    /// <summary>
    /// Stays 0 until SetPCubedIdTracker loads a positive id.
    /// </summary>
    public static long LoadedPCubedID => s_instance.m_currentPCubedId;

    public static LoadStep CurrentLoadStep => s_instance.m_loadStep;

    public static string RemoteDataLoadSource => s_instance.m_remoteDataSource;

    /// <summary>
    /// HandleInternetStateChanged compares these values as integers, so moving a member changes
    /// which boot stages allow a reconnect.
    /// </summary>
    public enum LoadStep
    {
        None,
        CreateManagers,
        FindReferences,
        InitialiseManagers,
        InitialisePlatformServices,
        LoadGameData,
        LoadProfile,
        WaitingForPlatformServices,
        TryLoadCloudSave,
        InitialiseDefaultProfileData,
        ConnectToServer,

        CalculateAwayEarnings,
        LoadRemoteLanguageData,

        StartGame,
        CurrentPlayerSceneLoaded,

        // Always keep 'Completed' last in this enum
        Completed,
    }

    /// <summary>
    /// UpdateRemoteData compares these with &gt;=, so the declaration order Offline &lt;
    /// LateConnect &lt; Online is part of the logic.
    /// </summary>
    public enum OnlineLoadMode
    {
        Offline,
        LateConnect,
        Online
    }

    /// <summary>
    /// The checks use &gt;= Remote, so Remote, RemoteCached and RemoteFresh all pass them and
    /// ForceLocal fails them.
    /// </summary>
    public enum DataLoadMode
    {
        ForceLocal,
        Remote,
        RemoteCached,
        RemoteFresh
    }

    /// <summary>
    /// Offline skips the early PCubed connect in BootLoad and makes ConnectToDedicatedServer return
    /// at once.
    /// </summary>
    [SerializeField]
    OnlineLoadMode m_onlineLoadMode;

    [SerializeField]
    DataLoadMode m_dataLoadMode;


    /// <summary>
    /// Each of the three wait phases in ConnectToDedicatedServer gets a fresh budget of this
    /// length, so with 5 seconds a full connect can wait about 15 seconds before it gives up.
    /// </summary>
    [SerializeField]
    private float m_loginTimeoutSeconds = 5f;

    /// <summary>
    /// Instantiated in list order as children of App. Null entries are logged and skipped.
    /// </summary>
    [SerializeField]
    private List<GameObject> m_managersToCreate = new List<GameObject>();

    [SerializeField]
    private List<GameObject> m_debugManagers = new List<GameObject>();

    /// <summary>
    /// Filled by AddType from each created prefab. A component that implements several of these
    /// interfaces is added to several lists, and within each list the order follows
    /// m_managersToCreate.
    /// </summary>
    private List<IInitialised> m_initialisedObjects = new List<IInitialised>();
	private List<IDataLoadable> m_dataLoadables = new List<IDataLoadable>();
	private List<IUpdatable> m_updatables = new List<IUpdatable>();
	private List<IProfileDelegate> m_profileDelegates = new List<IProfileDelegate>();
    /// <summary>
    /// Keyed by the exact type given to AddManagerReference, so asking GetManager for a base class
    /// or interface does not match. Re-adding a type overwrites its earlier entry.
    /// </summary>
    private Dictionary<Type, MonoBehaviour> m_managerDictionary = new Dictionary<Type, MonoBehaviour>();

    private OnlineServiceManager m_onlineServiceManager = null;
    private SceneTransitionManager m_sceneTransitionManager = null;

	private UpdatableManager m_updatableManager = null;
	private DataManager m_dataManager = null;
	private Profile m_profileManager = null;

    /// <summary>
    /// Set by the Authenticate callback whatever the result. BootLoad polls it for a limited time.
    /// </summary>
    private bool m_platformServicesLoaded = false;
    private bool m_hasAppInitialised = false;
    /// <summary>
    /// Set either by OnSceneLoaded or directly in ShowGameScene when the Game scene is already
    /// active.
    /// </summary>
    private bool m_hasGameSceneLoaded = false;
    /// <summary>
    /// Makes sure the remote localisation bundle is applied at most once.
    /// </summary>
    private bool m_hasRemoteLocalisation = false;

    private string m_remoteDataSource = string.Empty;
    private long m_currentPCubedId = 0;

    private LoadStep m_loadStep = LoadStep.None;
    /// <summary>
    /// Real time at which the splash phase began. ShowGameScene waits until 6 seconds past it when
    /// the Chinese splash screen is used.
    /// </summary>
    private float m_timeStartedShowingPsa = 0;

    public static T Get<T>() where T : MonoBehaviour
    {
        return s_instance.GetManager<T>();
    }

    /// <summary>
    /// Returns default(T), which is null for a MonoBehaviour, after logging when T was never
    /// registered. EnvironmentManager and GameSceneInitialiser are added only in OnGameSceneReady,
    /// so asking for them earlier gives null.
    /// </summary>
    public T GetManager<T>() where T : MonoBehaviour
    {
        MonoBehaviour res = null;

        if (!m_managerDictionary.TryGetValue(typeof(T), out res))
        {
            DKCLog.Error("Attempted to get a manager of type: " + typeof(T) + " that doesn't exist! Have you added it?");
            return default(T);
        }

        // The cast matches because AddManagerReference stores each value under typeof(T) for its
        // own T.
        return (T)res;
    }

    #region Boot

    /// <summary>
    /// Keeps only the first App. A later copy destroys itself and returns before it can start a
    /// second boot or overwrite s_instance.
    /// </summary>
    void Awake()
    {
        if (s_instance != null)
        {
            Destroy(gameObject);
            return;
        }

        s_instance = this;
        ManagerCollection.SetCollection(s_instance);

        Application.targetFrameRate = 30;

        // Disable stack traces on all logging levels
        for (int i = 0; i <= (int)LogType.Exception; i++)
        {
            Application.SetStackTraceLogType((LogType)i, StackTraceLogType.None);
        }

        Input.multiTouchEnabled = false;

        DebugJournal.SetCustomExceptionLogging(new CrashlyticsCustomExceptionLogging());

        // The created managers are children of this object, so they also survive the switch to the
        // Game scene.
        DontDestroyOnLoad(gameObject);

        var appsFlyer = ScriptableObject.CreateInstance<MelriLor.Analytics.AppsFlyerAnalyticsProvider>();
        appsFlyer.EventHandler = new MelriLor.Analytics.DKCAppsFlyerProcessor();
        MelriLor.Analytics.Analytics.Instance.AddProvider(appsFlyer);
        MelriLor.Analytics.Analytics.Instance.AddProvider(ScriptableObject.CreateInstance<DKCFBAnalyticsProvider>());

        Singleton<SessionTracking>.Instance.Boot();

        // Reads s_instance, so it must come after s_instance is assigned above.
        SetPCubedIdTracker();
        MelriLor.Core.App.Instance.Services.Add(new DKCForcedUpgradeHandler());

        // Subscribed before the boot starts so the first load of the Game scene is not missed.
        // OnSceneLoaded removes the handler again.
        SceneManager.sceneLoaded += OnSceneLoaded;
        // The cast keeps only the low 32 bits of the tick count. This is enough for a seed that
        // differs each launch.
        UnityEngine.Random.InitState((int)System.DateTime.Now.Ticks);

        StartCoroutine(BootLoad());
    }

    /// <summary>
    /// Runs the boot stages in order, sending Boot funnel events 1 to 10 along the way. Event 11 is
    /// sent by TransitionToGame once the game scene is shown.
    /// </summary>
    IEnumerator BootLoad()
    {
        float startTime = Time.realtimeSinceStartup;

        LogStep(LoadStep.CreateManagers);
        CreateManagers();

        LogStep(LoadStep.FindReferences);
        FindManagerReferences();

        // Unity stops calling Update on a disabled component, so the updatable manager stays idle
        // until re-enabled near the end of the boot.
        m_updatableManager.enabled = false;

        LogStep(LoadStep.InitialiseManagers);
        InitialiseManagers();

        Singleton<Localisation>.Instance.Initialise();

        Singleton<Tracking>.Instance.SendFunnelEvent(FunnelData.FunnelType.Boot, 1);

        // Starts the PCubed connection early so it can progress while the next stages run. The
        // State check stops a second connect if one is already under way.
        if (m_onlineLoadMode != OnlineLoadMode.Offline)
        {
            if (m_onlineServiceManager.State == OnlineServiceManager.OnlineState.Offline)
            {
                m_onlineServiceManager.ConnectToPCubed(); //Connect To PCubed as soon as possible
            }
        }

        m_timeStartedShowingPsa = Time.realtimeSinceStartup;

        // Lets one frame pass so the work started above can take effect before platform services
        // start.
        yield return null;

        Singleton<Tracking>.Instance.SendFunnelEvent(FunnelData.FunnelType.Boot, 2);

        LogStep(LoadStep.InitialisePlatformServices);
        // This coroutine returns once Authenticate has been called, not when it finishes. The
        // timed wait after LoadProfile handles completion.
        yield return StartCoroutine(InitialisePlatformServices());

        Singleton<Tracking>.Instance.SendFunnelEvent(FunnelData.FunnelType.Boot, 3);

        LogStep(LoadStep.LoadGameData);
        yield return StartCoroutine(UpdateRemoteData());

        Singleton<Tracking>.Instance.SendFunnelEvent(FunnelData.FunnelType.Boot, 4);

        Singleton<ProductCatalogueConfig>.Instance.UpdateRemoteConfigs = true;
        Singleton<StoreManager>.Instance.UpdateCatalogue(true);

        LogStep(LoadStep.LoadProfile);
        // Runs after UpdateRemoteData, so DataManager has already loaded data from the remote
        // bundle or from local resources.
        LoadProfile();

        Singleton<Tracking>.Instance.SendFunnelEvent(FunnelData.FunnelType.Boot, 5);

        StartMusic();

        LogStep(LoadStep.WaitingForPlatformServices);
        var restrictionsManager = ManagerCollection.Get<RestrictionsManager>();
        if (restrictionsManager.IsGooglePlayGamesServicesAvailable)
        {
            float timeout = 4f;
            // Gives authentication up to 4 seconds of frame time and then carries on, whether or
            // not the callback has fired.
            while (!m_platformServicesLoaded)
            {
                yield return 0;
                timeout -= Time.deltaTime;
                if (timeout <= 0f)
                    break;
            }
        }

        Singleton<Tracking>.Instance.SendFunnelEvent(FunnelData.FunnelType.Boot, 6);

        LogStep(LoadStep.TryLoadCloudSave);
        yield return StartCoroutine(DKCCloudSaveHelper.Instance.Initialise());

        Singleton<Tracking>.Instance.SendFunnelEvent(FunnelData.FunnelType.Boot, 7);

        LogStep(LoadStep.InitialiseDefaultProfileData);
        InitialiseDefaultProfileData();

        Singleton<Tracking>.Instance.SendFunnelEvent(FunnelData.FunnelType.Boot, 8);

        LogStep(LoadStep.ConnectToServer);
        // In Online mode the boot waits for the connection and then listens for reconnects.
        // Otherwise the connection runs in the background and the boot continues at once.
        if (m_onlineLoadMode == OnlineLoadMode.Online)
        {
            yield return StartCoroutine(ConnectToDedicatedServer());
            m_onlineServiceManager.OnInternetStateChanged += HandleInternetStateChanged;
        }
        else
        {
            StartCoroutine(ConnectToDedicatedServer());
        }

        Singleton<Tracking>.Instance.SendFunnelEvent(FunnelData.FunnelType.Boot, 9);

        LogStep(LoadStep.LoadRemoteLanguageData);
        LoadLanguageRemoteData();

        Singleton<Tracking>.Instance.SendFunnelEvent(FunnelData.FunnelType.Boot, 10);

        // Matches the disable above. Actual update ticking begins with StartUpdating in
        // OnGameSceneReady.
        m_updatableManager.enabled = true;

        LogStep(LoadStep.StartGame);
        StartGame();
    }

    private void StartMusic()
    {
        // Music starts at boot only when the MusicOnBoot game area is available.
        var gameAreasManager = App.Get<GameAreaManager>();
        if (gameAreasManager.GetArea(GameAreas.MusicOnBoot).IsAvailable)
        {
            MusicManager mm = ManagerCollection.Get<MusicManager>();
            mm.PlayMusic(MusicKey.Dungeon, 0f);
        }
    }

    /// <summary>
    /// Reconnects only once the boot has passed ConnectToServer. For example, a connection restored
    /// during LoadRemoteLanguageData or after Completed triggers a reconnect, but one restored
    /// during an earlier step does not.
    /// </summary>
    void HandleInternetStateChanged(bool online)
    {
        if (online && (int)m_loadStep > (int)LoadStep.ConnectToServer)
        {
            StartCoroutine(ConnectToDedicatedServer());
        }
    }

    /// <summary>
    /// Returns the Coroutine so a caller can yield on it until the reconnect attempt finishes or
    /// times out.
    /// </summary>
    public static Coroutine AttemptReconnect()
    {
        return s_instance.StartCoroutine(s_instance.ConnectToDedicatedServer());
    }

    /// <summary>
    /// Stores the step for CurrentLoadStep and writes it to the crash log and key, so a crash
    /// report shows the last stage reached.
    /// </summary>
    void LogStep(LoadStep step)
    {
        m_loadStep = step;

        var msg = $"LoadStep: {step}";
        DKCLog.Log(msg);
        Crashlytics.Log(msg);
        Crashlytics.SetKeyValue("LoadStep", step.ToString());
    }

    /// <summary>
    /// Without Google Play Games services it marks services as loaded, so BootLoad's wait ends at
    /// once. Otherwise it calls Initialise and Authenticate. If either throws, the flag stays
    /// false, an error popup is shown, and the boot continues only after the player closes it.
    /// </summary>
    IEnumerator InitialisePlatformServices()
    {
        RestrictionsManager restrictionsManager = ManagerCollection.Get<RestrictionsManager>();

        if (restrictionsManager.IsGooglePlayGamesServicesAvailable == false)
        {
            DKCLog.Debug("Google play is unavailable for this client.");
            m_platformServicesLoaded = true;
            yield return null;
            yield break;
        }

        // Cleared before authenticating so only this attempt's callback can end BootLoad's wait.
        m_platformServicesLoaded = false;

        bool error = false;

        try
        {
            DKCLog.Debug("Initialising platform services.");
            Singleton<PlatformServices>.Instance.Initialise();
            Singleton<PlatformServices>.Instance.Authenticate(true, (success) => m_platformServicesLoaded = true);
        }
        catch (Exception ex)
        {
            error = true;
            DKCLog.Exception(ex);
            Crashlytics.RecordCustomException("CreateManagerException", ex.Message, ex.StackTrace);
        }

        if (error)
        {
            string messageKey = null;

            messageKey = "GPGS_NOT_AVAILABLE_MESSAGE";

            // The popup must finish loading before GetCurrentPopup can return it. If none is
            // found, the boot carries on without waiting.
            yield return StartCoroutine(m_sceneTransitionManager.LoadPopupAysnc(PopupType.ErrorMessage));

            var popup = m_sceneTransitionManager.GetCurrentPopup<GenericErrorPopup>();
            if (popup != null)
            {
                popup.Populate("ERROR", messageKey, GenericErrorPopup.Options.Continue);
                yield return popup.WaitForClose();
            }
        }
    }

    /// <summary>
    /// Each prefab has its own try block, so one failing prefab is logged and reported without
    /// stopping the rest.
    /// </summary>
    void CreateManagers()
    {
        for (int i = 0; i < m_managersToCreate.Count; i++)
        {
            try
            {
                if (m_managersToCreate[i] == null)
                {
                    DKCLog.Error("App: A manager is missing in the list! Check if the scene has local changes, or if the prefab is missing an element. Index: " + i);
                    continue;
                }

                GameObject managerGo = Instantiate(m_managersToCreate[i]);
                // Parenting to App keeps the managers alive across scenes and lets
                // FindManagerReferences find them with GetComponentInChildren.
                managerGo.transform.SetParent(transform);

                AddType<IInitialised>(managerGo, m_initialisedObjects);
                AddType<IDataLoadable>(managerGo, m_dataLoadables);
                AddType<IUpdatable>(managerGo, m_updatables);
                AddType<IProfileDelegate>(managerGo, m_profileDelegates);
            }
            catch (Exception ex)
            {
                DKCLog.Exception(ex);
                Crashlytics.RecordCustomException("CreateManagerException", ex.Message, ex.StackTrace);
            }
        }
    }

    void AddType<T>(GameObject fromGameObject, List<T> toList)
    {
        // Without includeInactive this includes the root and its active children only. Components
        // on inactive objects are not collected.
        var components = fromGameObject.GetComponentsInChildren<T>();
        for (int i = 0; i < components.Length; i++)
        {
            toList.Add(components[i]);
        }
    }

    /// <summary>
    /// Profile, DataManager and UpdatableManager are kept in fields for InitialiseManagers and
    /// OnShutdown rather than in the dictionary. Every other type listed is added to
    /// m_managerDictionary.
    /// </summary>
    void FindManagerReferences()
    {
        m_profileManager = GetManagerReference<Profile>();
        m_dataManager = GetManagerReference<DataManager>();
        m_updatableManager = GetManagerReference<UpdatableManager>();
        AddManagerReference<RestrictionsManager>();
        AddManagerReference<CurrencyGeneratorManager>();
        AddManagerReference<GameAreaManager>();
        AddManagerReference<PrestigeManager>();

        m_onlineServiceManager = AddManagerReference<OnlineServiceManager>();
        m_sceneTransitionManager = AddManagerReference<SceneTransitionManager>();

        AddManagerReference<LeaderboardEventManager>();
        AddManagerReference<CharacterManager>();
        AddManagerReference<TrapManager>();
        AddManagerReference<SpellCardManager>();
        AddManagerReference<ArtifactManager>();
        AddManagerReference<CharacterEffectManager>();
        AddManagerReference<ChestManager>();
        AddManagerReference<SpellVisualsManager>();
        AddManagerReference<RaidManager>();
        AddManagerReference<RewardManager>();
        AddManagerReference<DefenseSetupManager>();
        AddManagerReference<AuditManager>();
        AddManagerReference<OnlineServiceManager>();
        AddManagerReference<PVPAttackRaidManager>();
        AddManagerReference<AudioManager>();
        AddManagerReference<MusicManager>();
        AddManagerReference<SoundManager>();
        AddManagerReference<LifetimeStats>();
        AddManagerReference<MissionManager>();
        AddManagerReference<SceneTransitionManager>();
        AddManagerReference<BackButtonManager>();
        AddManagerReference<IntroPopupManager>();
        AddManagerReference<AchievementManager>();
        AddManagerReference<InboxManager>();
        AddManagerReference<PresentManager>();
        AddManagerReference<DamageNumbersManager>();
        AddManagerReference<CollectionSoundManager>();
        AddManagerReference<LeaderboardManager>();
        AddManagerReference<NotificationsManager>();
        AddManagerReference<RateGameTrigger>();
        AddManagerReference<CreditsManager>();
        AddManagerReference<TutorialManager>();
        AddManagerReference<TrophyManager>();
        AddManagerReference<DatabaseManager>();
        AddManagerReference<FreeChestManager>();
        AddManagerReference<StarManager>();
        AddManagerReference<TapDamageManager>();
        AddManagerReference<AdvertisingManager>();
        AddManagerReference<PurchaseManager>();
        AddManagerReference<AppStorePurchaseManager>();
        AddManagerReference<SubscriptionManager>();
        AddManagerReference<MonthlyCardManager>();
        AddManagerReference<InvestorManager>();
        AddManagerReference<MonthlyGemCardManager>();
        AddManagerReference<MonthlyInvestmentManager>();
        AddManagerReference<LimitedTimeOfferManager>();
        AddManagerReference<MiscValuesManager>();
        AddManagerReference<SuperChargerManager>();
        AddManagerReference<FullScreenDarkenator>();
        AddManagerReference<InputManager>();
        AddManagerReference<ChestRewardManager>();
        AddManagerReference<CharacterAssignmentManager>();
        AddManagerReference<DKCShareManager>();
        AddManagerReference<EnableNotificationsTrigger>();
        AddManagerReference<PoolManager>();
        AddManagerReference<SecurityScoreManager>();
        AddManagerReference<PlayerLevel>();
        AddManagerReference<EnergyManager>();
        AddManagerReference<RaidChestManager>();
        AddManagerReference<FomoStoreManager>();
        AddManagerReference<CollectableVisualsManager>();
        AddManagerReference<DailyLoginManager>();
        AddManagerReference<RemoteSettingsManager>();
        AddManagerReference<ChestCapManager>();
        AddManagerReference<WheelCapManager>();
        AddManagerReference<AutoTapManager>();
    }

    /// <summary>
    /// Stores the result even when it is null. GetManager then finds the key and returns null
    /// without its "doesn't exist" log, and only this lookup's error is reported.
    /// </summary>
    T AddManagerReference<T>() where T : MonoBehaviour
    {
        T res = GetManagerReference<T>();
        m_managerDictionary[typeof(T)] = (MonoBehaviour)res;
        return res;
    }

    /// <summary>
    /// Returns the first matching active component in App's hierarchy, or null after logging and
    /// reporting a custom exception.
    /// </summary>
    T GetManagerReference<T>() where T : MonoBehaviour
    {
        T res = GetComponentInChildren<T>();
        if (res == null)
        {
            DKCLog.Error("Could not find component of type: {0}. A whole bunch of stuff is probably going to break now.", typeof(T));

            Crashlytics.RecordCustomException("GetManagerReferenceException", "Could not find: " + typeof(T), new StackTrace());
        }
        return res;
    }

    /// <summary>
    /// Every object is initialised before any registration, so a manager's Initialise runs before
    /// it is known to the other managers. A failing Initialise is logged and the loop continues.
    /// Registration happens before any data or profile load, so every registered loader and
    /// delegate is present when those run.
    /// </summary>
    void InitialiseManagers()
    {
        //initialise singletons
        for (int i = 0; i < m_initialisedObjects.Count; i++)
        {
            try
            {
                m_initialisedObjects[i].Initialise();
            }
            catch (Exception ex)
            {
                Crashlytics.RecordCustomException("InitialiseManagerException", ex.Message, ex.StackTrace);
                DKCLog.Exception(ex);
            }
        }

        //Register updatables
        for (int i = 0; i < m_updatables.Count; i++)
        {
            m_updatableManager.Register(m_updatables[i]);
        }

		//Register profile delegates
        for (int i = 0; i < m_profileDelegates.Count; i++)
        {
            m_profileManager.Register(m_profileDelegates[i]);
        }

		//Register data loaders
        for (int i = 0; i < m_dataLoadables.Count; i++)
        {
            m_dataManager.Register(m_dataLoadables[i]);
        }
    }

    /// <summary>
    /// Decides where the balancing data comes from, in this order: a fresh remote config fetched
    /// after connecting to PCubed, then cached payloads, and finally the local resources. Whichever
    /// source supplies the BalancingData bundle, DataManager loads from it.
    /// </summary>
    IEnumerator UpdateRemoteData()
    {
        DKCLog.Log("RemoteConfigLoading | UpdateRemoteData");
        AssetBundle assetbundle = null;
        RemoteConfigManager remoteConfigManager = m_onlineServiceManager.RemoteConfigManager;

        m_onlineLoadMode = OnlineLoadMode.LateConnect;
        m_dataLoadMode = DataLoadMode.Remote;

        if (m_dataLoadMode == DataLoadMode.RemoteCached)
        {
            yield return StartCoroutine(remoteConfigManager.GetCachedPayloads());
            assetbundle = remoteConfigManager.GetRemoteAssetAndUnloadResource("BalancingData");

            var assetFound = assetbundle != null ? "exists" : "null";
            DKCLog.Log($"RemoteConfigLoading | Cached remote assetbundle: {assetFound}");

            if (assetbundle != null)
            {
                SetRemoteDataSource("RemoteCached");
            }
        }

        bool attemptOnline = m_onlineLoadMode >= OnlineLoadMode.LateConnect;
        // Connects only when nothing has been found yet, online attempts are allowed, the mode is
        // remote, and the device reports an internet connection.
        if (assetbundle == null && attemptOnline && m_dataLoadMode >= DataLoadMode.Remote && m_onlineServiceManager.IsInternetConnected())
        {
            m_onlineServiceManager.ConnectToPCubed();
            float timeSinceStarted = Time.timeSinceLevelLoad;
            // Waits until the state leaves GoingOnline or 5 seconds of scene time pass, whichever
            // comes first.
            yield return new WaitUntil(() => m_onlineServiceManager.State != OnlineServiceManager.OnlineState.GoingOnline || (Time.timeSinceLevelLoad - timeSinceStarted > 5f));

            if (m_onlineServiceManager.State == OnlineServiceManager.OnlineState.Online)
            {
                // The argument is true only for RemoteFresh.
                yield return StartCoroutine(remoteConfigManager.UpdateRemoteConfig(m_dataLoadMode == DataLoadMode.RemoteFresh));
            }
        }

        if (assetbundle == null && m_dataLoadMode >= DataLoadMode.Remote)
        {
            assetbundle = remoteConfigManager.GetRemoteAssetAndUnloadResource("BalancingData");

            var assetFound = assetbundle != null ? "exists" : "null";
            DKCLog.Log($"RemoteConfigLoading | Remote assetbundle: {assetFound}");

            if (assetbundle != null)
            {
                SetRemoteDataSource("Remote");
            }
            else
            {
                // Used when no remote bundle was fetched, for example offline or after the 5
                // second wait: it falls back to payloads cached on the device.
                yield return StartCoroutine(remoteConfigManager.GetCachedPayloads());
                assetbundle = remoteConfigManager.GetRemoteAssetAndUnloadResource("BalancingData");

                assetFound = assetbundle != null ? "exists" : "null";
                DKCLog.Log($"RemoteConfigLoading | Cached remote assetbundle: {assetFound}");

                if (assetbundle != null)
                {
                    SetRemoteDataSource("RemoteCached (Fall back from remote)");
                }
            }
        }

        if (assetbundle != null)
        {
            DKCLog.Log("RemoteConfigLoading | Loading assetbundle");
            // The bundle stays loaded for one frame after LoadData. Unload(true) then also
            // destroys every asset loaded from it, so anything taken from the bundle is gone after
            // that frame.
            m_dataManager.LoadData(new AssetBundleDataLoader(assetbundle, new ResourceDataLoader()));
            yield return 0;

            assetbundle.Unload(true);
        }
        else
        {
            DKCLog.Log("RemoteConfigLoading | Loading local data (fallback)");
            m_dataManager.LoadData(new ResourceDataLoader());
            SetRemoteDataSource("Local (Final fallback)");
        }

        // Copies the remote boot funnel switch into PlayerPrefs. Any value other than "true"
        // stores 0, and a missing config or key leaves the earlier pref unchanged.
        if (m_dataLoadMode != DataLoadMode.ForceLocal)
        {
            // Grab funnel config timings from remote
            var config = remoteConfigManager.GetRemoteResource("KeyValueConfig");
            string enableFunnel = null;
            if (config != null)
            {
                if (config.ResourceData.TryGetValue("EnableFunnel_Boot", out enableFunnel))
                {
                    var pp = enableFunnel == "true" ? 1 : 0;
                    PlayerPrefs.SetInt("EnableFunnel.Boot", pp);
                }
            }
        }
    }

    void SetRemoteDataSource(string source)
    {
    }

    /// <summary>
    /// Gives up quietly when the device is unreachable, the mode is Offline, or there is no
    /// internet. Otherwise it waits in turn for the state to leave GoingOnline, for the PCubed
    /// login, and for the dedicated server. Each wait logs a warning on timeout and the next step
    /// follows anyway, so this coroutine always ends and never fails.
    /// </summary>
    IEnumerator ConnectToDedicatedServer()
    {
        // Wait for NetworkReachability to be figured out
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            yield return 0;
            yield break;
        }

        if(m_onlineLoadMode == OnlineLoadMode.Offline)
        {
            DKCLog.Log("Can not log into PCubed as we need OnlineLoadMode set to Offline instead of " + m_onlineLoadMode);
            yield break;
        }

        if (!m_onlineServiceManager.IsInternetConnected())
        {
            DKCLog.Log("Can not log into PCubed as we need need to be logged into the internet");
            yield break;
        }

        float timeRemaining = m_loginTimeoutSeconds;
        // Uses unscaled time so a changed Time.timeScale does not stretch or shrink the timeout.
        while (m_onlineServiceManager.State == OnlineServiceManager.OnlineState.GoingOnline)
        {
            if (timeRemaining < 0f)
            {
                DKCLog.Warning("Timeout: failed to log in to PCubed.");
                break;
            }

            yield return 0;
            timeRemaining -= Time.unscaledDeltaTime;
        }

        // If the state ended anywhere other than Online, both login waits are skipped.
        if (m_onlineServiceManager.State == OnlineServiceManager.OnlineState.Online)
        {
            timeRemaining = m_loginTimeoutSeconds;
            while (!m_onlineServiceManager.LoggedIntoPCubed())
            {
                if (timeRemaining < 0f)
                {
                    DKCLog.Warning("Timeout: failed to log in to PCubed.");
                    break;
                }

                yield return 0;
                timeRemaining -= Time.unscaledDeltaTime;
            }

            timeRemaining = m_loginTimeoutSeconds;
            while (!m_onlineServiceManager.IsDedicatedServerConnected())
            {
                if (timeRemaining < 0f)
                {
                    DKCLog.Warning("Timeout: failed to log in to dedicated server.");
                    break;
                }

                yield return 0;
                timeRemaining -= Time.unscaledDeltaTime;
            }
        }
    }

    void LoadProfile()
    {
        SingletonInstance<Profile>.Instance.Load();
    }

    /// <summary>
    /// Unlocks the starting defenders, traps and spell cards for every environment up to the
    /// highest owned one. For example, a highest value of 2 unlocks for environments 0, 1 and 2,
    /// while -1 unlocks nothing.
    /// </summary>
    void InitialiseDefaultProfileData()
    {
        LifetimeStats lifetimeStats = ManagerCollection.Get<LifetimeStats>();
        int max = lifetimeStats.HighestOwnedEnvironment;

        for (int i = 0, env = max; i < env + 1; i++)
        {
            ManagerCollection.Get<CharacterManager>().UnlockStartingDefenders(i);
            ManagerCollection.Get<TrapManager>().UnlockStartingTraps(i);
            ManagerCollection.Get<SpellCardManager>().UnlockStartingSpellCards(i);
        }
    }

    /// <summary>
    /// Leaves the local localisation in place when no remote bundle is available.
    /// </summary>
    void LoadLanguageRemoteData()
    {
        AssetBundle bundle = m_onlineServiceManager.RemoteConfigManager.GetRemoteAssetAndUnloadResource("LocalisationData");
        if (bundle != null && !m_hasRemoteLocalisation)
        {
            Singleton<Localisation>.Instance.InitaliseRemoteData(bundle);
            m_hasRemoteLocalisation = true;
        }
    }

    void StartGame()
    {
        StartCoroutine(TransitionToGame());
    }

    /// <summary>
    /// Before leaving the boot scene, waits for any cloud save conflict to be resolved and its
    /// popup to close. Cross promotion is added only once the game scene is ready.
    /// </summary>
    IEnumerator TransitionToGame()
    {
        if(CloudSaveManager.HasInstance)
        {
            yield return new WaitUntil(() => !CloudSaveManager.Platform.IsResolvingConflict);

            if(m_sceneTransitionManager.CurrentPopupType == PopupType.CloudConflict)
            {
                yield return new WaitUntil(() => m_sceneTransitionManager.CurrentPopupType == PopupType.None);
            }
        }

        yield return StartCoroutine(ShowGameScene());

        var restrictionsManager = ManagerCollection.Get<RestrictionsManager>();
        if (restrictionsManager.Restrictions.EnableXPromo)
        {
            this.gameObject.AddComponent<CrossPromo>();
        }

        Singleton<Tracking>.Instance.SendFunnelEvent(FunnelData.FunnelType.Boot, 11);
    }

    IEnumerator ShowGameScene()
    {
        // When the boot starts in the Game scene, sceneLoaded does not fire for it, so the flag is
        // set directly here.
        if (SceneManager.GetActiveScene().name != "Game")
        {
            m_sceneTransitionManager.ChangeToScreen(SceneTransitionManager.ScreenType.Game);
        }
        else
        {
            m_hasGameSceneLoaded = true;
        }

        yield return new WaitUntil(() => m_sceneTransitionManager.IsLoadInProgress == false);
        yield return new WaitUntil(() => m_hasGameSceneLoaded == true);

        yield return null; // Wait for all monobehaviours' Awake() and Start() methods to complete on game scene

        // Keep splash screen up while we wait on PSA timeout and restrictions manager initialisation if Chinese
        bool isChinese = ManagerCollection.Get<RestrictionsManager>().Restrictions.UseChineseSplashScreen;
        if (isChinese)
        {
            yield return new WaitUntil(() => Time.realtimeSinceStartup > m_timeStartedShowingPsa + 6f);
        }

        // Set before OnGameSceneReady so this call passes its guard. An earlier call from
        // OnSceneLoaded returned early because this flag was still false.
        m_hasAppInitialised = true;

        OnGameSceneReady();

        yield return null;
        // Unloading AppStart waits until any scene transition started during game set-up has
        // finished.
        yield return new WaitUntil(() => m_sceneTransitionManager.IsLoadInProgress == false);

        m_sceneTransitionManager.UnloadScreen("AppStart");
    }

    /// <summary>
    /// Removes itself after the first Game scene load, so loading Game again later does not repeat
    /// the set-up.
    /// </summary>
    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        //game scene (delayed game scene load when in redesign)
        if (scene.name == "Game")
        {
            m_hasGameSceneLoaded = true;
            SceneManager.sceneLoaded -= OnSceneLoaded;

            OnGameSceneReady();
        }
    }

    /// <summary>
    /// Needs both flags, so whichever of OnSceneLoaded or ShowGameScene runs second does the work.
    /// The environment is set up before GameSceneInitialiser, then updating starts and the boot is
    /// logged as Completed.
    /// </summary>
    void OnGameSceneReady()
    {
        //heirarchy / app is still initialising
        if (!m_hasAppInitialised || !m_hasGameSceneLoaded)
        {
            return;
        }

        Singleton<SessionTracking>.Instance.BootFinished();

        //------------------------------------------------------------
        //init environment
        //------------------------------------------------------------

        EnvironmentManager environmentManager = SingletonInstance<EnvironmentManager>.Instance;
        m_managerDictionary[typeof(EnvironmentManager)] = environmentManager;
        // Registered as a profile delegate and then loaded, because it was not part of the profile
        // load during the boot.
        m_profileManager.Register(environmentManager);
        environmentManager.Initialise();
        environmentManager.LoadProfile();

        //dependent on managers existing first
        GameSceneInitialiser gameSceneInit = SingletonInstance<GameSceneInitialiser>.Instance;
        m_managerDictionary[typeof(GameSceneInitialiser)] = gameSceneInit;
        gameSceneInit.Initialise();

        //------------------------------------------------------------

        m_updatableManager.StartUpdating();

        LogStep(LoadStep.Completed);

        ManagerCollection.Get<AudioManager>().Initialize();
        ManagerCollection.Get<IntroPopupManager>().OnGameStart();
    }

	void OnDestroy()
	{
		OnShutdown();
	}

    /// <summary>
    /// Queues are saved first, while every profile delegate is still registered. Then updatables,
    /// data loaders and profile delegates are deregistered, and each IInitialised is shut down in
    /// creation order.
    /// </summary>
    void OnShutdown()
    {
        // Save profile to disk on quit
        SingletonInstance<Profile>.Instance.ProcessSaveQueueNow(false, true);

        for (int i = 0; i < m_updatables.Count; i++)
        {
            m_updatableManager.Deregister(m_updatables[i]);
        }

        for (int i = 0; i < m_dataLoadables.Count; i++)
        {
            m_dataManager.Deregister(m_dataLoadables[i]);
        }

        for (int i = 0; i < m_profileDelegates.Count; i++)
        {
            m_profileManager.Deregister(m_profileDelegates[i]);
        }

        for (int i = 0; i < m_initialisedObjects.Count; i++)
        {
            m_initialisedObjects[i].Shutdown();
        }
    }

    /// <summary>
    /// Needs s_instance to be set. A loaded id of 0 or less, or the id already held, changes
    /// nothing. Otherwise the id is stored and set as the crash report user.
    /// </summary>
    public static void SetPCubedIdTracker()
    {
        var pcubedid = PCubedLoginRequest.LoadPCubedId(PCubedLoginRequest.PCubedIDSource.Any);

        DKCLog.Log("SetPCubedIdTracker loaded id: {0}", pcubedid);

        if (pcubedid > 0 && s_instance.m_currentPCubedId != pcubedid)
        {
            DKCLog.Log("SetPCubedIdTracker changed id: {0}", pcubedid);

            s_instance.m_currentPCubedId = pcubedid;

            Fabric.Crashlytics.Crashlytics.SetUserIdentifier(pcubedid.ToString());
        }
    }

    #endregion
}
