/*
 * Queues the results of finished non-PvP audits and shows them one at a time in the raid summary
 * popup, granting a won chest after each popup closes. RaidManager adds results through
 * AddCompletedAudit and then calls StartRewardsFlow. After the last result the coroutine calls
 * RaidManager.EndRewardsFlow, clears the queue and drops its handle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RaidRewardManager : MonoBehaviour
{
    RaidManager m_raidManager;

    List<RaidSummaryScreen.Result> m_aiRaidResults;

    Coroutine m_summaryRoutine;

    /// <summary>
    /// True from the moment a result is queued until the coroutine clears both the list and its
    /// handle.
    /// </summary>
    public bool InRewardSequence { get { return m_aiRaidResults.Count > 0 || m_summaryRoutine != null; } }

    public void Initialise(RaidManager raidManager)
    {
        m_raidManager = raidManager;
        m_aiRaidResults = new List<RaidSummaryScreen.Result>(1);
    }

    public void AddCompletedAudit(Audit raid)
    {
        bool aiRaid = !raid.IsPvP();
        if (aiRaid)
        {
            RaidSummaryScreen.Result result = RaidSummaryScreen.GetResult(raid);
            // The chest is taken from the audit here so the summary can grant it later.
            result._Chest = raid.TakeCurrentChest();
            m_aiRaidResults.Add(result);
        }
        else
        {
            DKCLog.Error("Tried to use the AI raid reward flow for a PVP raid!");
        }
    }

    public void StartRewardsFlow()
    {
        // Only one summary coroutine runs at a time; it loops over the live list, so results added
        // meanwhile are shown too.
        if (m_aiRaidResults.Count > 0 && m_summaryRoutine == null)
        {
            m_summaryRoutine = StartCoroutine(SummaryCoroutine(m_aiRaidResults, PopupType.RaidSummary, EconomyTracking.Context.AI_Defence));
        }
    }

    IEnumerator SummaryCoroutine(List<RaidSummaryScreen.Result> results, PopupType popupType, EconomyTracking.Context context)
    {
        for (int resultToDisplayIndex = 0; resultToDisplayIndex < results.Count; ++resultToDisplayIndex)
        {
            RaidSummaryScreen.Result result = results[resultToDisplayIndex];
            Chest chest = result.Chest;

            SceneTransitionManager sceneManager = ManagerCollection.Get<SceneTransitionManager>();
            yield return StartCoroutine(sceneManager.LoadPopupAysnc(popupType));

            RaidSummaryScreen popup = sceneManager.GetCurrentPopup<RaidSummaryScreen>();
            if (popup != null)
            {
                popup.Populate(result, chest);

                // Hand over to the popup
                yield return popup.WaitForClose();

                bool playerSuccess = result.PlayerSucceeded();
                // A chest is granted only on success, after the player has closed the popup.
                if (playerSuccess && chest != null)
                {
                    // Give the player their reward now the popup has been closed
                    yield return ManagerCollection.Get<ChestRewardManager>().ObtainChestRoutine(chest, context);
                }

            }
        }

        // EndRewardsFlow runs before the list and handle are cleared, so InRewardSequence still
        // reads true inside it.
        m_raidManager.EndRewardsFlow();

        results.Clear();

        m_summaryRoutine = null;
    }
}
