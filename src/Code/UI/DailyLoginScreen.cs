using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The daily login calendar: one item per day of the current calendar, the next reward claimable once its timer runs out.
/// Holds the colours and reward icons its items use.
/// </summary>
public class DailyLoginScreen : MonoBehaviour
{
    [Serializable]
    public class VisualIconMap
    {
        public CollectableType CollectableType;
        public Rarity CollectableRarity;
        public string ImageKey;
        public Sprite Image;
    }

    [SerializeField]
    private List<DailyLoginItem> m_items = new List<DailyLoginItem>();

    [SerializeField]
    private List<VisualIconMap> m_rewardImageList = new List<VisualIconMap>();

    [Header("Colours")]
    [SerializeField]
    private Color m_backgroundRewardColorNormal = Color.white;

    [SerializeField]
    private Color m_backgroundRewardColorTimer = Color.white;

    [SerializeField]
    private Color m_backgroundRewardColorReadyToClaim = Color.white;

    [SerializeField]
    private Color m_backgroundRewardColorClaimed = Color.white;

    [SerializeField]
    private Color m_backgroundRewardTitleClaimedTextColor = Color.white;

    [SerializeField]
    private Color m_backgroundRewardTitleUnclaimedTextColor = Color.white;

    [SerializeField]
    private Color m_backgroundRewardRewardClaimedColor = Color.white;

    [SerializeField]
    private Color m_backgroundRewardRewardUnclaimedColor = Color.white;

    private DailyLoginManager m_manager = null;
    private int m_displayedSeconds = -1;

    public List<VisualIconMap> RewardImageList { get { return m_rewardImageList; } }

    public Color BackgroundRewardColorNormal { get { return m_backgroundRewardColorNormal; } }
    public Color BackgroundRewardColorTimer { get { return m_backgroundRewardColorTimer; } }
    public Color BackgroundRewardColorReadyToClaim { get { return m_backgroundRewardColorReadyToClaim; } }
    public Color BackgroundRewardColorClaimed { get { return m_backgroundRewardColorClaimed; } }
    public Color BackgroundRewardTitleClaimedTextColor { get { return m_backgroundRewardTitleClaimedTextColor; } }
    public Color BackgroundRewardTitleUnclaimedTextColor { get { return m_backgroundRewardTitleUnclaimedTextColor; } }
    public Color BackgroundRewardRewardClaimedColor { get { return m_backgroundRewardRewardClaimedColor; } }
    public Color BackgroundRewardRewardUnclaimedColor { get { return m_backgroundRewardRewardUnclaimedColor; } }

    private void OnEnable()
    {
        m_manager = ManagerCollection.Get<DailyLoginManager>();
        m_manager.OnDailyLoginClaimed += Populate;
        m_manager.OnNewCalendarStarted += Populate;
        m_manager.OnCalendarRefresh += Populate;
        Populate();
    }

    private void OnDisable()
    {
        if (m_manager != null)
        {
            m_manager.OnDailyLoginClaimed -= Populate;
            m_manager.OnNewCalendarStarted -= Populate;
            m_manager.OnCalendarRefresh -= Populate;
        }
    }

    private void Update()
    {
        // Refresh the timer once a second
        if (m_manager != null)
        {
            int seconds = Mathf.CeilToInt((float)m_manager.NextRewardRemainingTime);
            if (seconds != m_displayedSeconds)
            {
                Populate();
            }
        }
    }

    public void Populate()
    {
        if (m_manager == null)
        {
            return;
        }

        m_displayedSeconds = Mathf.CeilToInt((float)m_manager.NextRewardRemainingTime);

        DailyLoginDefinition definition = m_manager.CurrentCalendarDefinition;
        int days = definition != null ? Mathf.Min(definition.Rewards.Length, m_items.Count) : 0;
        double timeRemaining = Math.Max(0.0, m_manager.NextRewardRemainingTime);

        for (int i = 0; i < m_items.Count; i++)
        {
            bool used = i < days;
            m_items[i].gameObject.SetActive(used);
            if (!used)
            {
                continue;
            }

            // The last day of a calendar holds its big (gems) reward
            bool special = i == definition.Rewards.Length - 1;
            m_items[i].Initialize(this);
            m_items[i].Populate(definition.Rewards[i], i, m_manager.NextRewardIndex, timeRemaining, special);
        }
    }

    public void ClaimButtonPressed()
    {
        if (m_manager == null || m_manager.NextRewardRemainingTime > 0.0)
        {
            return;
        }

        // Runs on the manager: the claim waits for the reward popup, which may outlive this screen
        m_manager.StartCoroutine(m_manager.ClaimReward());
    }
}
