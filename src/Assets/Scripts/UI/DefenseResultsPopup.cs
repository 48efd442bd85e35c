using System.Collections.Generic;
using MelriLor.UI;
using UnityEngine;

/// <summary>
/// Shows the raids made on the player's dungeon since they last looked (the unread defense results) and the keys
/// their defense earned; collecting claims those Raided inbox messages and marks the results read.
/// </summary>
public class DefenseResultsPopup : Popup
{
    [SerializeField]
    private PVPResultPopulator m_resultTemplate;

    [SerializeField]
    private Transform m_resultsParent;

    [SerializeField]
    private SmartText m_totalKeysText;

    private readonly List<PvPDefenseResult> m_results = new List<PvPDefenseResult>();
    private bool m_isCollected = false;

    public override void OnPopupLoaded()
    {
        base.OnPopupLoaded();
        Populate();
        ManagerCollection.Get<SoundManager>().PlaySoundType(SFXAudioKey.UI_Generic_PopupOpen);
    }

    private void Populate()
    {
        m_results.Clear();
        m_results.AddRange(ManagerCollection.Get<LeaderboardEventManager>().UnreadDefenseResults);

        m_resultTemplate.gameObject.SetActive(false);

        int totalKeys = 0;
        for (int i = 0; i < m_results.Count; i++)
        {
            PVPResultPopulator row = Instantiate(m_resultTemplate, m_resultsParent, false);
            row.gameObject.SetActive(true);
            row.Populate(m_results[i]);
            totalKeys += m_results[i].GetScore();
        }

        m_totalKeysText.SetText("+<img=attack_key/>" + totalKeys);
    }

    /// <summary>Collect button: claims the keys of every result shown, then closes.</summary>
    public void _Collect()
    {
        if (m_isCollected)
        {
            return;
        }
        m_isCollected = true;

        InboxManager inbox = ManagerCollection.Get<InboxManager>();
        for (int i = 0; i < m_results.Count; i++)
        {
            inbox.ClaimMessage(m_results[i].Message);
        }
        ManagerCollection.Get<LeaderboardEventManager>().MarkDefenseResultsAsRead();

        Close();
    }
}
