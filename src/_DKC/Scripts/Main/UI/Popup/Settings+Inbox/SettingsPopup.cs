/*
 * A tabbed settings popup: ShowTab turns on the buttons and content of one tab position and turns
 * off the rest, starting on Settings. When restrictions hide the inbox, Awake hides the inbox tab
 * and badge, and Start marks every inbox message seen and claims all rewards. Close queues a save
 * of the AudioManager so volume changes persist.
 */
using System;
using MelriLor;
using UnityEngine;
using UnityEngine.UI;

public class SettingsPopup : Popup
{
    [SerializeField]
    private GameObject m_inboxBadge;
    
    [SerializeField]
    private Tab[] m_tabs;

    private RestrictionsManager m_restrictionManager;

    protected override void Awake()
    {
        base.Awake();

        // TabType values double as indices into m_tabs, so the array must be ordered Settings,
        // then Inbox.
        ShowTab((int)TabType.Settings);

        m_restrictionManager = ManagerCollection.Get<RestrictionsManager>();
        // This runs after ShowTab, so the inbox pieces it switches off stay off.
        if(!m_restrictionManager.Restrictions.ShowInboxTabUI)
        {
            for(int i = 0; i < m_tabs.Length; ++i)
            {
                Tab tab = m_tabs[i];
                if(tab.Type == TabType.Inbox)
                {
                    tab.InactiveButton.SetActive(false);
                    tab.ActiveButton.SetActive(false);
                    tab.TabContent.SetActive(false);
                    tab.PaperContent.SetActive(false);
                }
            }
            m_inboxBadge.SetActive(false);
        }
    }

    void Start()
    {
        // Start runs after Awake, so m_restrictionManager is already set.
        if(!m_restrictionManager.Restrictions.ShowInboxTabUI)
        {
            InboxManager inboxManager = ManagerCollection.Get<InboxManager>();
            inboxManager.MarkAllMessagesSeen();
            inboxManager.ClaimAllRewardMessages();
            inboxManager.ClaimAllMessagesIndividually();
        }
    }

    public void ShowTab(int tabIndex)
    {
        for(int i = 0; i < m_tabs.Length; ++i)
        {
            Tab tab = m_tabs[i];
            tab.InactiveButton.SetActive(i != tabIndex);
            tab.ActiveButton.SetActive(i == tabIndex);
            tab.TabContent.SetActive(i == tabIndex);
            tab.PaperContent.SetActive(i == tabIndex);
        }
    }

    public void OnCloseClicked()
    {
        Close();
    }

    public void OnClaimAllClicked()
    {
        CTAAnalyticGenerator.GenerateCTAAnalyticEvent("Inbox", CTAAnalyticGenerator.CountType.Conversion, CTAAnalyticGenerator.CTACategory.MonthlyCard, "Claim All");
        ManagerCollection.Get<InboxManager>().ClaimAllRewardMessages();
    }

    public override void Close()
    {
        Profile.Instance.QueueSave(ManagerCollection.Get<AudioManager>());
        base.Close();
    }

    public override bool BackPressed()
    {
        // Back from the inbox returns to Settings and consumes the press; otherwise the base popup
        // handles it.
        if(m_tabs[(int)TabType.Inbox].ActiveButton.activeSelf)
        {
            ShowTab((int)TabType.Settings);
            return true;
        }

        return base.BackPressed();
    }
    
    [Serializable]
    public class Tab
    {
        /// <summary>
        /// Type is read only when hiding the inbox; ShowTab and BackPressed go by array position.
        /// </summary>
        public TabType Type;
        public GameObject InactiveButton;
        public GameObject ActiveButton;
        public GameObject TabContent;
        public GameObject PaperContent;
    }

    public enum TabType
    {
        Settings,
        Inbox
    }
}
