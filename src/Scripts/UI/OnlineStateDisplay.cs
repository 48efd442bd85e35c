/*
 * Debug overlay that rewrites a text block every frame with online-service state: connectivity,
 * network state, authentication, refresh step, message and event counts, the current leaderboard
 * event and the time until the next refresh. The object is kept across scene loads.
 */
using MelriLor.Core;
using MelriLor.PCubed.Services;
using System;
using UnityEngine;
using UnityEngine.UI;

public class OnlineStateDisplay : SingletonInstance<OnlineStateDisplay> 
{
	public Text m_displayText;

	private void Awake()
    {
		DontDestroyOnLoad(gameObject);
	}

	void Update ()
    {
		TimeSpan timeElasped = DateTime.UtcNow - ManagerCollection.Get<OnlineServiceManager>().Refresher.LastRefreshTime;
		// Refresh delay minus the time since the last refresh. For example, a 60 s delay with 45 s
		// elapsed leaves 15; zero or negative values print as "0".
		double nextRefreshInTime = ManagerCollection.Get<OnlineServiceManager>().Refresher.RefreshDelay.TotalSeconds - timeElasped.TotalSeconds;
		UserService userService = ManagerCollection.Get<OnlineServiceManager>().GetPCubedService<UserService>();
        // Empty when there is no current user, so the last line shows no ID.
        string pcubedID = userService.CurrentUser != null ? userService.CurrentUser.PCubedID.ToString() : string.Empty;
        m_displayText.SetText($"Internet: {ManagerCollection.Get<OnlineServiceManager>().IsInternetConnected()}" +
            $"\nPCubed: {ManagerCollection.Get<OnlineServiceManager>().IsPCubedConnected()}" +
            $"\nNetworkState: { NetworkState.CurrentState }" +
            $"\nAuthenticated: { userService.IsCurrentUserAuthenticated }" +
            $"\nStep: { ManagerCollection.Get<OnlineServiceManager>().Refresher.Step }" +
            $"\nMessages: { ManagerCollection.Get<OnlineServiceManager>().GetPCubedService<MessagingService>().AllMessages.Count }" +
            $"\nEvents: {ManagerCollection.Get<OnlineServiceManager>().GetPCubedService<LimitedTimeEventService>().CurrentEvents.Count}" + 
            $"\nEventId: {ManagerCollection.Get<LeaderboardEventManager>().CurrentEventID}" +
            $"\nRefreshTime: { (nextRefreshInTime > 0 ? nextRefreshInTime.TimeToString() : "0" )}" +
            $"\nPCubedID: {pcubedID}");
    }
}
