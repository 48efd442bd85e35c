using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of a leaderboard: rank, name, score and tier of an entry, with the local player's row highlighted.
/// </summary>
public class LeaderboardEntryPopulator : MonoBehaviour
{
    [SerializeField]
    private Text m_rankText = null;

    [SerializeField]
    private Text m_nameText = null;

    [SerializeField]
    private Text m_scoreText = null;

    [SerializeField]
    private Text m_tierText = null;

    [SerializeField]
    private GameObject m_localPlayerHighlight = null;

    [SerializeField]
    private GameObject m_subscriberBadge = null;

    public void Populate(LeaderboardEntry entry)
    {
        if (entry == null)
        {
            return;
        }

        if (m_rankText != null)
        {
            m_rankText.text = entry.IsValid ? entry.rank.ToStringStandard() : "-";
        }

        if (m_nameText != null)
        {
            m_nameText.text = string.IsNullOrEmpty(entry.alias) ? "-" : entry.alias;
        }

        if (m_scoreText != null)
        {
            m_scoreText.text = entry.score.ToStringStandard();
        }

        if (m_localPlayerHighlight != null)
        {
            m_localPlayerHighlight.SetActive(entry.IsLocalScore);
        }

        if (m_subscriberBadge != null)
        {
            m_subscriberBadge.SetActive(entry.IsSubscriber);
        }

        if (m_tierText != null)
        {
            LeaderboardTier tier = null;
            LeaderboardEventManager manager = ManagerCollection.Get<LeaderboardEventManager>();
            if (manager != null && manager.CurrentEvent != null && entry.IsValid)
            {
                tier = manager.CurrentEvent.GetTierForRank(entry.rank);
            }
            PopulateTierText(tier, m_tierText, true);
        }
    }

    /// <summary>
    /// Writes the ranks a tier covers ("#1", "#2 - #10", "#50+"), after the tier number when asked.
    /// </summary>
    public static void PopulateTierText(LeaderboardTier tier, Text text, bool includeTierNumber)
    {
        if (text == null)
        {
            return;
        }

        if (tier == null)
        {
            text.text = string.Empty;
            return;
        }

        string range;
        if (tier.IsBottomTier)
        {
            range = string.Format("#{0}+", tier.MinRank.ToStringStandard());
        }
        else if (tier.MinRank == tier.MaxRank)
        {
            range = string.Format("#{0}", tier.MinRank.ToStringStandard());
        }
        else
        {
            range = string.Format("#{0} - #{1}", tier.MinRank.ToStringStandard(), tier.MaxRank.ToStringStandard());
        }

        text.text = includeTierNumber ? string.Format("{0}: {1}", tier.Tier, range) : range;
    }
}
