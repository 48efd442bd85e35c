/*
 * Shows the player's leaderboard rank and tier range, or an attack-to-compete prompt when the
 * player has no valid score in the current event. It subscribes to score changes in Awake and
 * unsubscribes in OnDestroy, so it redraws for the object's whole lifetime and not only while
 * enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using MelriLor;
using MelriLor.Core;
using MelriLor.Localisation;

public class PVPPlayerRankPopulator : MonoBehaviour
{
    // Modes:
    // Unranked  - First ever sync.
    // Ranked    - We have a sync with score
    [SerializeField]
    GameObject m_contentContainer;

    [SerializeField]
    GameObject m_rankedContainer;

    [SerializeField]
    GameObject m_unrankedContainer;
    
    [SerializeField]
    Text m_rankNumberText;  // 20000th
    
    [SerializeField]
    Text m_rankNameAndRangeText;    // "Peasant 20,000 - 40,000"

    const string m_unrankedKey = "PVP_HUB_ATTACK_TO_COMPETE";

    LeaderboardEventManager m_leaderboard;

    #region Unity Lifecycle

    void Awake()
    {
        m_leaderboard = ManagerCollection.Get<LeaderboardEventManager>();

        m_leaderboard.OnUserScoreChanged += UserScoreChanged;

        Populate();
    }

    void OnDestroy()
    {
        m_leaderboard.OnUserScoreChanged -= UserScoreChanged;
    }

    public void UserScoreChanged(int rank, int tier)
    {
        Populate();
    }

    #endregion

    public void Populate()
    {
        m_contentContainer.Show();

        LeaderboardEntry userScore = m_leaderboard.UserScore;

        // Unranked covers several cases: no current event, no score, a score with no event ID, a
        // negative rank, or a score that belongs to a different event than the current one.
        if (m_leaderboard.CurrentEvent == null || userScore == null || 
            userScore.EventID <= 0 || userScore.rank < 0 || m_leaderboard.CurrentEvent.ID != userScore.EventID)
        {
            m_rankedContainer.Hide();
            m_unrankedContainer.Show();
            m_rankNameAndRangeText.SetLocalisedText(m_unrankedKey);
        }
        else
        {
            m_rankedContainer.Show();
            m_unrankedContainer.Hide();
            LeaderboardTier tier = LeaderboardEventManagerUtilities.GetTierFromServerLeaderboardEntry(userScore);

            m_rankNumberText.SetText("#" + userScore.rank.ToStringStandard());

            if (tier != null && m_rankNameAndRangeText != null)
            {
                string tierName = Singleton<Localisation>.Instance.TranslateWithParameter(LocalisationStrings.TournamentTier, tier.Tier);

                // The bottom tier has no upper bound, so it reads as the tier name followed by
                // #min+. Other tiers show #min - #max.
                if (tier.IsBottomTier)
                {
                    m_rankNameAndRangeText.SetText(string.Format("{0} #{1}+", tierName, tier.MinRank.ToStringStandard()));
                }
                else
                {
                    m_rankNameAndRangeText.SetText(string.Format("{0} #{1} - #{2}", tierName, tier.MinRank.ToStringStandard(), tier.MaxRank.ToStringStandard()));
                }
            }
        }
    }
}
