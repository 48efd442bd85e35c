/*
 * Fills each configured entry from the leaderboard entry at the same index and hides the rest; the
 * list's length, not its initial capacity of 3, sets how many slots exist.
 */
using System.Collections.Generic;
using UnityEngine;

public class TopThreeLeaderboardPopulator : MonoBehaviour
{
    [SerializeField]
    private List<LeaderboardEntryPopulator> m_topEntries = new List<LeaderboardEntryPopulator>(3);

    public void Populate(List<LeaderboardEntry> leaderboardEntries)
    {
        for(int i = 0; i < m_topEntries.Count; ++i)
        {
            if (leaderboardEntries.Count > i)
            {
                m_topEntries[i].Show();
                m_topEntries[i].Populate(leaderboardEntries[i]);
            }
            else
            {
                m_topEntries[i].Hide();
            }
        }
        
    }
}
