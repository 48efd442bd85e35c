/*
 * Lists one prize-tier row for each tier of the current leaderboard event, marks the player's
 * tier, scrolls toward it and shows the player's rank. It also keeps a prizes badge in step with
 * the event manager. Rows are pooled: Populate creates or destroys copies of a template so their
 * count matches the tier count. The badge handler is added in Initialise and removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;
using System.Collections;
using System.Collections.Generic;

public class PVPHubPayGradesTab : PVPTabContent
{
    [SerializeField]
    private Text m_prizeTierRankText = null;

    [SerializeField]
    private SproingyScrollRect m_prizeTierScrollView = null;

    [SerializeField]
    private Transform m_prizeTierContainer = null;

    [SerializeField]
    private PrizeTierPopulator m_prizeTierTemplate = null;

    [SerializeField]
    public GameObject m_badge = null;

    private LeaderboardEventManager m_leaderboardEventManager;
    private List<PrizeTierPopulator> m_prizeTierPopulators = new List<PrizeTierPopulator>();

    public override void Initialise()
    {
        m_leaderboardEventManager = ManagerCollection.Get<LeaderboardEventManager>();
        m_leaderboardEventManager.CurrentEventChanged += UpdateBadge;
        UpdateBadge();
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        m_leaderboardEventManager.CurrentEventChanged -= UpdateBadge;
    }


    /// <summary>
    /// ClearBadge runs before Populate and UpdateBadge, so the badge visibility set at the end
    /// reflects whatever ClearBadge changed.
    /// </summary>
    public override void RefreshTabContent()
    {
        m_leaderboardEventManager.ClearBadge();
        Populate();
        UpdateBadge();
    }

    public override void Populate()
    {
        LeaderboardEntry userEntry = m_leaderboardEventManager.UserScore;
        // A rank of zero or less counts as unranked: no row is marked as current, and the rank
        // text shows the no-rank string.
        bool hasRank = userEntry.rank > 0;
        TopEmployeeEvent currentEvent = m_leaderboardEventManager.CurrentEvent;
        List<LeaderboardTier> tiers = currentEvent.Tiers;

        if (tiers != null)
        {
            int currentTier = LeaderboardEventManagerUtilities.GetLocalPlayerCurrentTierID();
            int populateCount = tiers.Count;

            // Grows the pool up to the tier count. SetParent with false keeps each copy's local
            // layout values under the container.
            for (int i = m_prizeTierPopulators.Count; i < populateCount; ++i)
            {
                var newPopulator = Instantiate(m_prizeTierTemplate);
                newPopulator.gameObject.SetActive(true);
                newPopulator.transform.SetParent(m_prizeTierContainer, false);
                m_prizeTierPopulators.Add(newPopulator);
            }

            // The template itself stays hidden, so only its copies appear.
            m_prizeTierTemplate.gameObject.SetActive(false);

            // Shrinks the pool from the end, walking backwards so RemoveAt never shifts an index
            // that has not been visited yet.
            for (int i = m_prizeTierPopulators.Count - 1; i >= populateCount; --i)
            {
                Destroy(m_prizeTierPopulators[i].gameObject);
                m_prizeTierPopulators.RemoveAt(i);
            }

            var rewards = m_leaderboardEventManager.GetCurrentLeaderboardEventRewards();
            for (int i = 0; i < populateCount; ++i)
            {
                LeaderboardTier tier = tiers[i];
                LeaderboardDailyReward dailyReward = currentEvent.GetDailyRewardForTier(tier.Tier);
                LeaderboardDailyReward finalReward = currentEvent.GetFinalRewardForTier(tier.Tier);
                m_prizeTierPopulators[i].Populate(tier, finalReward, rewards, dailyReward);
                m_prizeTierPopulators[i].SetCurrentTier(hasRank && tier.Tier == currentTier);
            }

            // Tier 1 maps to 1, and each later tier lowers the target by 1/count. With 5 tiers and
            // current tier 3, the target is 1 - 2/5 = 0.6. Clamp01 keeps tier IDs outside 1..count
            // within 0..1.
            StartCoroutine(AutoScroll(Mathf.Clamp01(1f - (currentTier - 1f) / (float)populateCount)));
        }

        if (hasRank)
        {
            UIExtensions.SetText(m_prizeTierRankText, "#" + userEntry.rank);
        }
        else
        {
            UIExtensions.SetLocalisedText(m_prizeTierRankText, "PVP_HUB_NORANK");
        }
    }

    /// <summary>
    /// Eases the scroll position to the target over 0.1 seconds using unscaled time, so it still
    /// moves when Time.timeScale is 0. The first yield delays the start by one frame, and the last
    /// line leaves the exact target set.
    /// </summary>
    private IEnumerator AutoScroll(float normalisedPosition)
    {
        yield return null;
        const float interpTime = 0.1f;
        float timeElapsed = 0; // Time elapsed since the current animation has begun
        float startPosition = m_prizeTierScrollView.verticalNormalizedPosition;

        while (timeElapsed < interpTime)
        {
            timeElapsed += Time.unscaledDeltaTime;
            var interp = timeElapsed / interpTime;
            m_prizeTierScrollView.verticalNormalizedPosition = Mathf.SmoothStep(startPosition, normalisedPosition, interp);
            yield return null;
        }

        m_prizeTierScrollView.verticalNormalizedPosition = normalisedPosition;
    }

    private void UpdateBadge()
    {
        m_badge.SetVisible(m_leaderboardEventManager.HasPrizesBadge);
    }
}
