/*
 * A scrolling leaderboard filled from the current event's entries when the object is enabled.
 * Populate runs once while Populated is set, copies the entries, sizes or repopulates the scroll
 * content, shows the spinner only when there are no entries, and starts a short countdown after
 * which Update jumps to the local player's entry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TopEmployeeListPopulator : ScrollRectContentPopulator
{
    [SerializeField]
    public ScrollRectContentLayout m_scrollContent = null;

    [SerializeField]
    public GameObject m_leaderboardLoadingSpinner = null;

    [NonSerialized]
    public bool Populated = false;

    /// <summary>
    /// Frames left before the jump to the local entry; zero means no pending jump.
    /// </summary>
    int m_autoScroll = 0;
    List<LeaderboardEntry> m_scores = new List<LeaderboardEntry>(50);

    private void OnEnable()
    {
        Populate();
    }

    private void Update()
    {
        if(m_autoScroll > 0)
        {
            m_autoScroll--;
            if(m_autoScroll == 0)
            {
                // Scroll to local player entry
                for (int i = 0; i < m_scores.Count; ++i) {
                    if(m_scores[i].IsLocalScore)
                    {
                        m_scrollContent.JumpToIndex(i);
                        break;
                    }
                }
            }
        }
    }

    public void Populate()
    {
        if (Populated)
            return;
    
        // Populate
        m_scores.Clear();
        m_scores.AddRange(ManagerCollection.Get<LeaderboardEventManager>().CurrentEvent.LeaderboardEntries);

        // A changed count is applied through ElementCount; an unchanged count calls Repopulate
        // instead.
        if(m_scrollContent.ElementCount != m_scores.Count)
        {
            m_scrollContent.ElementCount = m_scores.Count;
        }
        else
        {
            m_scrollContent.Repopulate();
        }

        // The jump happens on the third Update after this.
        m_autoScroll = 3;

        // Turn off loading spinner
        bool spinnerVisible = m_scores.Count == 0;
        m_leaderboardLoadingSpinner.SetVisible(spinnerVisible);

        Populated = true;
    }

    public override void PopulateChild(GameObject child, int index)
    {
        LeaderboardEntryPopulator entry = child.GetComponentInChildren<LeaderboardEntryPopulator>();
        // Skips children with no entry component or an index outside the copied list.
        if (entry != null && index >= 0 && m_scores != null && index < m_scores.Count)
        {
            entry.Populate(m_scores[index]);
        }
    }
}
