/*
 * Debug panel section for the PVP leaderboard event and player XP. Each frame it shows the current
 * event's end time, name and ID, or placeholder text when no event exists. The day dropdown picks
 * which cached per-day score entry fills the rank, tier and score fields. Buttons add or reset XP
 * and grant the current leaderboard reward offline through the leaderboard manager. The manager
 * reference is fetched in Awake, which Unity runs before OnEnable subscribes Populate to
 * CurrentEventFullyLoaded; OnDisable removes that handler. The XP text and selected day persist
 * through SaveProfile and LoadProfile.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class DebugPVPSection : DebugCollapsableSection
{
	[SerializeField] private Dropdown m_dayDropdown;

	[SerializeField] private Text m_lbExpiryText;
	[SerializeField] private Text m_lbNameText;
	[SerializeField] private Text m_lbTierText;
	[SerializeField] private Text m_lbRankText;
	[SerializeField] private InputField m_lbScoreInput;
	[SerializeField] private Text m_lbEventIDText;

	[SerializeField] private InputField m_xpAmountInput;

	[SerializeField] private UberButton m_sendDefenseResultsToSelf;
	[SerializeField] private UberButton m_generateMonstersInEmptyDungeonsToggle;

	/// <summary>
	/// Per-day score entries searched by PopulatePlayerInfo; while this is null, every player field
	/// shows "-".
	/// </summary>
	private List<EventService.UserLeaderboardData> m_playerScoreBoards;
	private LeaderboardEventManager m_leaderboardEventManager;

	public void OnEnable()
	{
		m_leaderboardEventManager.CurrentEventFullyLoaded += Populate;
	}

	public void OnDisable()
	{
		m_leaderboardEventManager.CurrentEventFullyLoaded -= Populate;
	}

	private void Awake()
	{
		m_leaderboardEventManager = ManagerCollection.Get<LeaderboardEventManager>();
	}

	private void Start()
	{
		RefreshGenerateMonstersInEmptyDungeons();
		RefreshSendDefenseResultsToSelf();
	}

	/// <summary>
	/// Polled every frame, so the labels follow event changes without a callback; the end timestamp
	/// is converted to a DateTime and shown in the local long format.
	/// </summary>
	private void Update()
	{
		LeaderboardEventManager leaderboardManager = ManagerCollection.Get<LeaderboardEventManager>();
		TopEmployeeEvent currentEvent = leaderboardManager.CurrentEvent;
		if (currentEvent != null)
		{
			System.DateTime serverEventEndTimeUTC = currentEvent.EventEndTimestamp.ToDateTime();
			m_lbExpiryText.text = serverEventEndTimeUTC.LocalLongDateTimeString();
			m_lbNameText.text = currentEvent.EventName;
			m_lbEventIDText.text = leaderboardManager.CurrentEventID.ToString();
		}
		else
		{
			m_lbExpiryText.text = "No Tournament Active";
			m_lbNameText.text = "No Tournament Active";
			m_lbEventIDText.text = "-";
		}
	}

	private IEnumerator RefreshPlayerInfo()
	{
		yield return null;
	}

	public void PopulatePlayerInfo()
	{
		bool isFound = false;
		EventService.UserLeaderboardData data = new EventService.UserLeaderboardData();
		if(m_playerScoreBoards != null)
		{
			// Dropdown indices are zero-based while days start at 1: index 0 selects day 1, and
			// index 2 selects day 3.
			int day = m_dayDropdown.value + 1;
			// The first entry whose Day matches wins, and any later entry for the same day is
			// ignored.
			for(int i= 0; i < m_playerScoreBoards.Count; i++)
			{
				data = m_playerScoreBoards[i];
				if(data.Day == day)
				{
					data = m_playerScoreBoards[i];
					isFound = true;
					break;
				}
			}
		}
		// isFound, not data, decides the output, because data still holds the last inspected entry
		// when nothing matched.
		if(isFound)
		{
			m_lbRankText.text = data.Rank.ToString();
			m_lbTierText.text = data.Tier.ToString();
			m_lbScoreInput.text = data.Score.ToString();
		}
		else
		{
			m_lbRankText.text = "-";
			m_lbTierText.text = "-";
			m_lbScoreInput.text = "-";
		}
	}

	public void AddXP()
	{
		PlayerLevel level = ManagerCollection.Get<PlayerLevel>();
		// The input must be integer text; int.Parse throws on anything else, including empty text.
		int amount = int.Parse(m_xpAmountInput.text);
		level.AddXP(amount);
	}

	public void ResetXP()
	{
		ManagerCollection.Get<PlayerLevel>().ResetXP();
	}

	public void ClaimLeaderboardReward()
	{
	}

	private IEnumerator ClaimLeaderboardRewardCoroutine()
	{
		yield break;
	}

	public void ClaimLeaderboardReward_Offline()
	{
		LeaderboardEventManager leaderboardManager = ManagerCollection.Get<LeaderboardEventManager>();
		// Two guards stop with a logged error: no current event, or a tier below 1, which the
		// message treats as not being on the leaderboard.
		if (leaderboardManager.CurrentEvent == null)
		{
			DKCLog.Error("No leaderboard active. No Reward to claim =D");
			return;
		}
		if (leaderboardManager.CurrentTier < 1)
		{
			DKCLog.Error("Currently not on the leaderboard. No Reward to claim =D");
			return;
		}

		var score = leaderboardManager.UserScore;

		LeaderboardDailyReward finalReward = LeaderboardEventManagerUtilities.GetFinalRewardFromLeaderboardEntry(score);
		// The null-conditional leaves chestID null when no final reward is found for the score,
		// and it is still passed on.
		string chestID = finalReward?.ChestID;

		SingletonInstance<SceneTransitionManager>.Instance.CloseDebugMenu();
		leaderboardManager.ProcessLeaderboardReward(chestID, leaderboardManager.CurrentEventID, leaderboardManager.CurrentTier, leaderboardManager.UserScore.rank);
	}

	private void RefreshGenerateMonstersInEmptyDungeons()
	{
	}

	public void ToggleGenerateMonstersInEmptyDungeons()
	{
	}

	private void RefreshSendDefenseResultsToSelf()
	{
	}

	public void ToggleSendDefenseResultsToSelf()
	{
	}

	public void SetScoreButtonPressed()
	{
	}

	public void DeleteScoreButtonPressed()
	{
	}

	private IEnumerator DeleteScoreButtonCoroutine()
	{
		yield return null;
	}

	private IEnumerator SetScoreButtonCoroutine()
	{
		yield return null;
	}

	public void RefreshPlayerInfoButtonPressed()
	{
	}

	public void ChangePlayerInfoDay(bool increment)
	{
		// Steps wrap around: with 7 days, decrementing from index 0 gives (0 - 1 + 7) % 7 = 6, and
		// incrementing from 6 gives (6 + 1 + 7) % 7 = 0. The player fields are then refreshed for
		// the new day.
		int oldValue = m_dayDropdown.value;
		int optionsCount = m_dayDropdown.options.Count;
		if (increment)
			m_dayDropdown.value = (oldValue + 1 + optionsCount) % optionsCount;
		else
			m_dayDropdown.value = (oldValue - 1 + optionsCount) % optionsCount;
		PopulatePlayerInfo();
	}

	public override void SaveProfile(MelriLor.Core.Storage.DictionaryValue data)
	{
		data.BulkSet("XpAmount", m_xpAmountInput.text);
		data.BulkSet("DayDropdown", m_dayDropdown.value);
	}

	public override void LoadProfile(MelriLor.Core.Storage.DictionaryValue data)
	{
		// Missing keys fall back to "0" XP and the first day.
		m_xpAmountInput.text = data.SafeGet("XpAmount", "0");
		m_dayDropdown.value = data.SafeGet("DayDropdown", 0);
	}
}
