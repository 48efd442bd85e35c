/*
 * Hub for the game's online connections: Initialise finds the PCubed and app-server managers among
 * its children, wires up remote config and the raid manager, subscribes to PCubed readiness and
 * internet status, and starts the refresher. ConnectToPCubed starts the connection; when PCubed
 * reports ready, PCubedStateChanged marks the state Online and runs LogInCoroutine. That coroutine
 * logs into PCubed and then into the dedicated server, caches the chest status and forces a full
 * service refresh. Initialise must run before any other member is used, because the server fields
 * stay null until then, and Shutdown removes the same subscriptions.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;
using AppServer;
using MelriLor.Core;
using MelriLor.Core.Storage;
using MelriLor.Localisation;
using MelriLor.Notifications;
using MelriLor.PCubed;


// The Big Daddy Class for online services
public sealed class OnlineServiceManager : MonoBehaviour, IInitialised
{
    /// <summary>
    /// Tracks only the PCubed connection; GoingOnline is set just by ConnectToPCubed and replaced
    /// by PCubedStateChanged once PCubed reports a ready state.
    /// </summary>
    public enum OnlineState
    {
        Offline,
        GoingOnline,
        Online
    }

    public enum PCubedNetwork
    {
        None,
        Test,
        Staging,
        Prod
    }

    #region Public Events
    /// <summary>
    /// Both receive true for connected; the internet one gets true only when NetworkState reports
    /// Online.
    /// </summary>
    public Action<bool> OnInternetStateChanged;
    public Action<bool> OnPCubedNetworkStateChanged;
    #endregion

    #region Private Members
    [SerializeField]
    private OnlineServiceRefresher m_refresher;
    [SerializeField]
    private LeaderboardEventManager m_leaderboardManager;
    [SerializeField]
    private PVPAttackRaidManager m_attackRaidManager;
    [SerializeField]
    private string m_requestFailedPopupScene;
    [SerializeField]
    private UIServerRequestIndicator m_contextUI;

    private PCubedManager m_pcubedServer;
    private ServerManager m_appServer;
    private OnlineState m_onlineState;
    private RemoteConfigManager m_remoteConfigManager;
    private bool m_banned;
    /// <summary>
    /// Filled at app-server login and after each chest-open operation; read by
    /// GetCurrentChestUnlockDate.
    /// </summary>
    private EventService.OpenChestResult m_mostRecentOpenChestResult;
    /// <summary>
    /// Set by the first ConnectToPCubed and not reset in this class, so every later call returns
    /// early, including the offline branch of ForceNewLogin.
    /// </summary>
    private bool m_isConnecting;

    private static readonly string s_hasRegisteredForPushKey = "dkc:push:registered";
    #endregion

    #region Public Properties
    public OnlineState State
    {
        get
        {
            return m_onlineState;
        }
    }

    public bool Banned
    {
        get
        {
            return m_banned;
        }
    }

    public RemoteConfigManager RemoteConfigManager
    {
        get
        {
            return m_remoteConfigManager;
        }
    }

    public PVPAttackRaidManager AttackRaidManager
    {
        get
        {
            return m_attackRaidManager;
        }
    }

    public LeaderboardEventManager LeaderboardManager
    {
        get
        {
            return m_leaderboardManager;
        }
    }

    public OnlineServiceRefresher Refresher
    {
        get
        {
            return m_refresher;
        }
    }

    public PCubedNetwork Network
    {
        get
        {
            return GetPCubedNetwork();
        }
    }

    public PCubedManager PCubed
    {
        get
        {
            return m_pcubedServer;
        }
    }

    // The waiting-for-server indicator of the current context
    public UIServerRequestIndicator CurrentContextUI
    {
        get
        {
            return m_contextUI;
        }
    }

    public bool DeviceRegisteredForPushNotifications
    {
        get
        {
            return true;
        }
    }
    #endregion


    #region Unity
    /// <summary>
    /// Passing false forces NetworkState to re-check before reading; this reports raw internet
    /// status, not whether PCubed is connected.
    /// </summary>
    public bool IsInternetConnected(bool useCachedValue = true)
    {
        if (!useCachedValue)
        {
            NetworkState.Instance.ForceRefreshNetworkState();
        }
        return NetworkState.CurrentState == NetworkState.Status.Online;
    }

    public bool IsPCubedConnected()
    {
        return m_onlineState == OnlineState.Online;
    }

    public bool IsDedicatedServerConnected()
    {
        // Needs Initialise to have run, since m_appServer is assigned there.
        return m_appServer.UserService.IsLoggedIn;
    }

    public void Initialise()
    {
        //initialise pcubed and dedicated server services
        m_pcubedServer = GetComponentInChildren<PCubedManager>();
        // The app server is initialised before its error handler receives both servers, and before
        // the raid manager takes its EventService.
        m_appServer = GetComponentInChildren<ServerManager>();
        m_appServer.Initialise(this);
        m_appServer.InitialiseErrorHandler(m_pcubedServer, m_appServer);

        m_remoteConfigManager = gameObject.GetComponent<RemoteConfigManager>();
        m_remoteConfigManager.Initialise(m_pcubedServer);

        //subscribe to changes
        m_pcubedServer.ReadyStateChanged += PCubedStateChanged;
        // Handlers are attached before the refresher starts, so state changes during the first
        // refresh are not missed.
        NetworkState.NetworkStateChanged += InternetStateChanged;

        m_attackRaidManager.Initialise(m_appServer.EventService);

        //start the automatic refreshing
        m_refresher.InitialiseServiceRefreshing();

        // Load this scene, its only purpose is to start a countdown then retry connecting if it expires without becoming connected
        // This needs to run before initiating a connection
        SceneManager.LoadSceneAsync(m_requestFailedPopupScene, LoadSceneMode.Additive);
    }

    public void Shutdown()
    {
        m_attackRaidManager.Shutdown();
        // Removes exactly the handlers Initialise added, so a later Initialise does not subscribe
        // them twice.
        m_remoteConfigManager.Shutdown();

        //unsubscribe to events
        m_pcubedServer.ReadyStateChanged -= PCubedStateChanged;
        NetworkState.NetworkStateChanged -= InternetStateChanged;
    }

    private void OnDeviceRegisteredForPushNotifications(String pushString)
    {
        KeyValueStorage.SetValue(s_hasRegisteredForPushKey, true);
    }

    public void ConnectToPCubed()
    {
        // Only connect once
        if (m_isConnecting)
        {
            return;
        }

        //set state and connect to pcubed
        if (!m_pcubedServer.IsReady)
        {
            // If PCubed is already ready, neither the state nor the connection changes here, but
            // push registration below still runs.
            m_onlineState = OnlineState.GoingOnline;
            m_pcubedServer.Connect();
        }

        //format and register the device for push
        PushNotifications.Instance.RegisterDevice();

        // Only connect once
        m_isConnecting = true;
    }

    public bool LoggedIntoPCubed()
    {
        // Both levels are null-checked, so this returns false before the PCubed user service
        // exists.
        return (m_pcubedServer.UserService != null && m_pcubedServer.UserService.CurrentUser != null);
    }

    //forces the user to go through the login procedure again
    public void ForceNewLogin()
    {
        //clear local login state
        m_pcubedServer.UserService.Logout();

        //if we're online, begin the login process (else we'll just wait for a new state change)
        if (m_onlineState == OnlineState.Online)
        {
            // While Online, PCubed is already ready and raises no new ready event, so login has to
            // start directly.
            StartCoroutine(LogInCoroutine());
        }
        else
        {
            // Otherwise login follows from PCubedStateChanged once the connection becomes ready.
            ConnectToPCubed();
        }
    }
    #endregion


    #region Services Refreshing
    public void ConsiderRefreshingServices()
    {
        m_refresher.ConsiderRefreshingServices();
    }

    public void RefreshServicesImmediately()
    {
        m_refresher.RefreshServicesImmediately();
    }
    #endregion


    #region Event Handling
    public void QueueSubmitDungeon()
    {
        m_refresher.QueueSubmitDungeon();
    }

    public AsyncOperation<EventService.OpenChestResult> AttemptToOpenChest(long eventId, int cooldownSeconds)
    {
        // The caller gets the operation straight away, while the coroutine below waits for it with
        // retries and caches its result.
        var operation = m_appServer.EventService.OpenChest(eventId, cooldownSeconds);
        StartCoroutine(ProcessOpenChestOperation(operation));
        return operation;
    }

    private IEnumerator ProcessOpenChestOperation(AsyncOperation<EventService.OpenChestResult> operation)
    {
        yield return StartCoroutine(operation.RetryableWait(true));
        m_mostRecentOpenChestResult = operation.Data;
    }

    public DateTime GetCurrentChestUnlockDate()
    {
        // Reflects the most recent chest result, from login or from the last AttemptToOpenChest;
        // before either, the field holds its default value.
        long unixTimeStampInS = m_mostRecentOpenChestResult.UnlockTimestamp;
        DateTime dateTime = Helpers.EpochTimeToUTCTime(unixTimeStampInS);
        return dateTime;
    }

    public void SubmitDungeonState()
    {
        // Only submits from the player's own dungeon and only when the PvP raids area is
        // available; otherwise the call does nothing.
        if (EnvironmentManager.IsInOwnDungeon && ManagerCollection.Get<GameAreaManager>().GetArea(GameAreas.PvPRaids).IsAvailable)
        {
            StartCoroutine(m_appServer.UserService.UpdateUserState());
        }
    }

    public Coroutine GoRaiding(List<Character> selectedDefenders, List<SpellCard> selectedSpellCards)
    {
        // The event ID is read when the call is made, so the raid is tied to whichever event the
        // leaderboard manager holds as current at that moment.
        long currentEventId = ManagerCollection.Get<LeaderboardEventManager>().CurrentEventID;
        return StartCoroutine(m_attackRaidManager.GoRaiding(currentEventId, selectedDefenders, selectedSpellCards));
    }

    #endregion


    #region Login and Logout
    IEnumerator LogInCoroutine()
    {
        //login to pcubed
        var request = new PCubedLoginRequest();
        // 10.0f is passed as the request's run argument.
        yield return StartCoroutine(request.Run(m_pcubedServer, 10.0f));

        // Recomputed on every login, so a later attempt that is not refused as banned clears the
        // flag.
        m_banned = (request.Error == Error.UserBanned);
        if (request.Error == Error.UpgradeRequired)
        {
            // Starts the upgrade handler, but the login sequence below still continues.
            MelriLor.Core.App.Instance.Services.Get<MelriLor.PCubed.AppIntegration.ForceUpgradeHandler>().Startup();
        }

        //if the user is already logged into the app server (e.g., after a reconnect), no need to continue
        if (m_appServer.UserService.IsLoggedIn)
        {
            // On a reconnect the chest cache and the forced refresh are skipped, because the
            // app-server session is still valid.
            yield break;
        }

        //login to the dedicated servers
        var wait = m_appServer.UserService.Login();
        yield return StartCoroutine(wait);

        //cache chest state
        m_mostRecentOpenChestResult = m_appServer.UserService.AttackChestStatusOnLogin;

        //kick off a full services refresh
        m_refresher.RefreshServicesImmediately();
    }
    #endregion

    private void PCubedStateChanged(PCubedManager pcubed, bool isReady)
    {
        //update state and start a login coroutine
        m_onlineState = (m_pcubedServer.IsReady ? OnlineState.Online : OnlineState.Offline);
        DKCLog.Log("PCubedStateChanged: {0}", isReady);
        if (isReady)
        {
            // Login starts before listeners are notified, so they see Online while login is still
            // in progress.
            StartCoroutine(LogInCoroutine());
        }

        //notify delegates
        if (OnPCubedNetworkStateChanged != null)
        {
            OnPCubedNetworkStateChanged(isReady);
        }

        // Synchronise system clock with pcubed server when connected.
        if (isReady)
        {
            MelriLor.PCubed.Services.TimeService timeService = GetPCubedService<MelriLor.PCubed.Services.TimeService>();
            if (timeService != null)
            {
                // The clock is resynchronised on every transition to ready.
                timeService.Synchronise(false);
            }
        }
    }

    private void InternetStateChanged(NetworkState.Status status)
    {
        DKCLog.Log("InternetStateChanged: {0}", status);
        if (OnInternetStateChanged != null)
        {
            // Converts the status to a bool, so listeners cannot tell the states that are not
            // Online apart.
            OnInternetStateChanged((status == NetworkState.Status.Online));
        }
    }

    private PCubedNetwork GetPCubedNetwork()
    {
        CultureInfo culture = LocalisationCultureInfo.EnglishCultureInfo;
        // The test, staging and prod markers are checked in that order with a case-insensitive
        // English compare, so a URL containing both staging and prod reports Staging.
        if (culture.CompareInfo.IndexOf(m_pcubedServer.ConnectionConfig.ServerURL, "test", CompareOptions.IgnoreCase) >= 0)
        {
            return PCubedNetwork.Test;
        }
        else if (culture.CompareInfo.IndexOf(m_pcubedServer.ConnectionConfig.ServerURL, "staging", CompareOptions.IgnoreCase) >= 0)
        {
            return PCubedNetwork.Staging;
        }
        else if (culture.CompareInfo.IndexOf(m_pcubedServer.ConnectionConfig.ServerURL, "prod", CompareOptions.IgnoreCase) >= 0)
        {
            return PCubedNetwork.Prod;
        }
        else
        {
            return PCubedNetwork.None;
        }
    }

    public T GetService<T>() where T : AppServer.OnlineService
    {
        // Passes the lookup to the app-server manager; what comes back for an unknown type depends
        // on that manager.
        T returnService = m_appServer.GetService<T>();
        return returnService;
    }

    public T GetPCubedService<T>() where T : MelriLor.PCubed.OnlineService
    {
        // Same delegation for PCubed services; PCubedStateChanged null-checks the result.
        T returnService = m_pcubedServer.GetService<T>();
        return returnService;
    }
}
