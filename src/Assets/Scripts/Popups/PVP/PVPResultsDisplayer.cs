/*
 * Runs the post-event reward flow on the PvP hub as coroutines: after one frame it shows unclaimed
 * daily rewards, then each pending tournament result followed by its reward chest. Each step
 * darkens the hub with a matching state, loads a popup through the scene manager and waits for it
 * to close before moving on. m_isDisplayingEventResults is set while either flow runs, so another
 * DisplayEventResults call that checks meanwhile skips both steps. Initialise must run first,
 * since these methods read the hub and the managers it fetches.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PVPResultsDisplayer : MonoBehaviour
{
    LeaderboardEventManager m_eventManager;
    bool m_isDisplayingEventResults;
    SceneTransitionManager m_sceneManager;
    PVPHubPopupNew m_pvpHub;

    public bool IsDisplayingEventResults
    {
        get { return m_isDisplayingEventResults; }
    }
    
    public void Initialise(PVPHubPopupNew hub)
    {
        m_pvpHub = hub;

        m_eventManager = ManagerCollection.Get<LeaderboardEventManager>();
        m_sceneManager = ManagerCollection.Get<SceneTransitionManager>();
    }

    public bool HasResultsToDisplay()
    {
        return m_eventManager.HasUndisplayedEventResults();
    }
    
    public bool HasDailyRewardsToDisplay()
    {
        return m_eventManager.HasUnclaimedDailyRewards();
    }

    public void DisplayEventResults()
    {
        StartCoroutine(DisplayResults());
    }

    private IEnumerator DisplayResults()
    {
        // Defers both checks by one frame, so they read the flag and manager state as of the next
        // frame rather than at the call.
        yield return null;
        
        if (!m_isDisplayingEventResults && HasDailyRewardsToDisplay())
        {
            yield return DisplayUnclaimedDailyRewardsCoroutine();
        }

        if (!m_isDisplayingEventResults && HasResultsToDisplay())
        {
            yield return DisplayEventResultsCoroutine();
        }
    }

    IEnumerator DisplayEventResultsCoroutine()
    {
        DKCLog.Debug("PvPHubPopup: DisplayEventResultsCoroutine");

        m_isDisplayingEventResults = true;
        
        // Iterates a snapshot, so changes to PendingEventRewards during the loop don't shift the
        // indices or add items to this pass.
        var pendingResults = new List<TopEmployeeResult>(m_eventManager.PendingEventRewards);

        for (int pendingResultsIndex = 0; pendingResultsIndex < pendingResults.Count; pendingResultsIndex++)
        {
            //End when not on the right popup
            if (m_sceneManager.CurrentSectionType != PopupType.PvPHub)
            {
                // Leaving the hub ends the whole flow, and the remaining results are not shown in
                // this pass.
                break;
            }
            
            //Wait until any other open popup is closed
            if(m_sceneManager.CurrentPopup != null)
            {
                yield return new WaitUntil(() => m_sceneManager.CurrentPopup == null);
            }
            
            var result = pendingResults[pendingResultsIndex];
            // Null, not-ready and already displayed entries are skipped without showing anything.
            if (result == null || !result.IsReady || result.Displayed)
            {
                continue;
            }

            //Results popup
            yield return StartCoroutine(ShowResultsPopup(result));
            
            //Chest popup
            yield return StartCoroutine(ShowChestPopup(result));

            //All done
            if (result.Event != null)
            {
                DKCLog.Info("Finished results flow for event {0}", result.Event.EventName);
            }
        }
        // Reset only after the loop, so the flag covers the whole batch, including the break path.
        m_isDisplayingEventResults = false;
        
        DKCLog.Debug("PvPHubPopup: Finished DisplayEventResultsCoroutine");
    }
    
    IEnumerator DisplayUnclaimedDailyRewardsCoroutine()
    {
        DKCLog.Debug("PvPHubPopup: DisplayUnclaimedDailyRewardsCoroutine");

        m_isDisplayingEventResults = true;
        
        // Copies the current event's unclaimed rewards up front, so the popup shows the list as it
        // stood when the flow began.
        var pendingResults = new List<LeaderboardDailyReward>(m_eventManager.CurrentEvent.UnclaimedDailyRewards);

        yield return StartCoroutine(ShowDailyRewardsPopup(pendingResults));
       
        m_isDisplayingEventResults = false;
        
        DKCLog.Debug("PvPHubPopup: Finished DisplayUnclaimedDailyRewardsCoroutine");
    }

    IEnumerator ShowResultsPopup(TopEmployeeResult result)
    {
        if (result.Event != null)
        {
            DKCLog.Info("Displaying tournament results for event {0}", result.Event.EventName);
        }
        else
        {
            DKCLog.Error("Displaying tournament results for event, but event data is missing from result!");
        }

        // Darkening is turned off with the same state after the popup, even when no popup of the
        // expected type was found.
        m_pvpHub.Darkenate(true, PVPHubPopupNew.DarkenatorState.TournamentResults);
        
        yield return StartCoroutine(m_sceneManager.LoadPopupAysnc(PopupType.PvPTournamentResults));
        
        //Display results Popup 
        var resultPopup = m_sceneManager.GetCurrentPopup<TopEmployeeEventResultPopup>();
        // If the current popup isn't a TopEmployeeEventResultPopup, the flow moves on at once
        // without waiting.
        if (resultPopup != null)
        {
            resultPopup.Populate(result);
            yield return resultPopup.WaitForClose();
        }
        
        m_pvpHub.Darkenate(false, PVPHubPopupNew.DarkenatorState.TournamentResults);
    }
    
    IEnumerator ShowChestPopup(TopEmployeeResult result)
    {
        if (result.Event != null)
        {
            DKCLog.Info("Claiming results for event {0}", result.Event.EventName);
        }
        else
        {
            DKCLog.Error("Claiming results for event, but event data is missing from result!");
        }
        
        m_pvpHub.Darkenate(true, PVPHubPopupNew.DarkenatorState.TournamentResultsReward);
        
        // Waits on whatever the claim call returns before checking for a scene load in progress.
        yield return m_eventManager.ClaimLeaderboardReward(result);
        
        // Waits at most about one second for a scene load. For example, at 60 fps the loop exits
        // after roughly 60 frames even if loading continues.
        float sectionTimer = 0;
        while (m_sceneManager.IsLoadInProgress)
        {
            sectionTimer += Time.deltaTime;
            if (sectionTimer > 1f)
            {
                break;
            }
            yield return null;
        }

        m_pvpHub.Darkenate(false, PVPHubPopupNew.DarkenatorState.TournamentResultsReward);
        
        //Hook into the ChestOpenPopup to know when it has been closed
        var chestOpenPopup = m_sceneManager.GetCurrentPopup<ChestOpenScreen>();
        // A chest popup is waited on only if it is the current popup once the bounded wait ends.
        if (chestOpenPopup != null)
        {
            yield return chestOpenPopup.WaitForClose();
        };
    }
    
    IEnumerator ShowDailyRewardsPopup(List<LeaderboardDailyReward> rewards)
    {
        if (rewards != null)
        {
            DKCLog.Info("Displaying {0} daily rewards for event", 
                rewards.Count);
        }
        else
        {
            DKCLog.Error("Displaying daily rewards for event, but event data is missing from result!");
        }

        m_pvpHub.Darkenate(true, PVPHubPopupNew.DarkenatorState.DailyRewards);
        
        yield return StartCoroutine(m_sceneManager.LoadPopupAysnc(PopupType.DailyRewards));

         //Display daily rewards Popup 
        var resultPopup = m_sceneManager.GetCurrentPopup<DailyRewardsPopup>();
        if (resultPopup != null)
        {
            resultPopup.Populate(rewards);
            yield return resultPopup.WaitForClose();
        }

        // Claiming happens after the popup closes, or straight away if no DailyRewardsPopup was
        // found.
        yield return m_eventManager.ClaimLeaderboardDailyRewards();
        
        m_pvpHub.Darkenate(false, PVPHubPopupNew.DarkenatorState.DailyRewards);
    }
}
