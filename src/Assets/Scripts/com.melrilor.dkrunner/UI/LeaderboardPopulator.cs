using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The PvP hub's leaderboard list: one row per entry, made from a row template.
/// </summary>
public class LeaderboardPopulator : MonoBehaviour
{
    [SerializeField]
    private LeaderboardEntryPopulator m_entryTemplate = null;

    [SerializeField]
    private Transform m_container = null;

    [SerializeField]
    private GameObject m_loadingSpinner = null;

    private List<LeaderboardEntryPopulator> m_rows = new List<LeaderboardEntryPopulator>();

    private void Awake()
    {
        if (m_entryTemplate != null)
        {
            m_entryTemplate.gameObject.SetActive(false);
        }
    }

    public void Populate(List<LeaderboardEntry> entries)
    {
        int count = entries != null ? entries.Count : 0;

        if (m_loadingSpinner != null)
        {
            m_loadingSpinner.SetActive(count == 0);
        }

        Transform container = m_container != null ? m_container : transform;
        while (m_rows.Count < count && m_entryTemplate != null)
        {
            LeaderboardEntryPopulator row = Instantiate(m_entryTemplate, container, false);
            m_rows.Add(row);
        }

        for (int i = 0; i < m_rows.Count; i++)
        {
            bool used = i < count;
            m_rows[i].gameObject.SetActive(used);
            if (used)
            {
                m_rows[i].Populate(entries[i]);
            }
        }
    }
}
