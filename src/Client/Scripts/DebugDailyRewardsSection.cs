/*
 * Debug section for a leaderboard event's daily rewards. Populate lists the current event's
 * rewards for today and its unclaimed rewards as pooled rows, and each row can reset its own day.
 * The section also claims, test-claims, claims all and resets rewards through the EventService,
 * using the manager's CurrentEventID. Each server call runs as a coroutine on the
 * LeaderboardEventManager and repopulates when done, and a successful claim also closes the debug
 * menu and grants every returned chest. The day and tier inputs are saved into and restored from
 * the dictionary that DebugCollapsableButton supplies.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;
using MelriLor.Core.Storage;
using MelriLor.UI;
using MelriLor.Localisation;

/// <summary>
/// One row of a reward list. It shows day, chest ID, tier and rank, and keeps the reward and its
/// owning section so its reset button can report back.
/// </summary>
public class DebugDailyRewardRow : MonoBehaviour
{
	[SerializeField] private Text m_dayText = null;
	[SerializeField] private Text m_rewardTextID = null;
	[SerializeField] private Text m_tierText = null;
	[SerializeField] private Text m_rankText = null;
	[SerializeField] private UberButton m_resetButton = null;

	public LeaderboardDailyReward LeaderboardDailyReward
	{
		get { return m_leaderboardDailyReward; }
	}

	private LeaderboardDailyReward m_leaderboardDailyReward;
	private DebugDailyRewardsSection m_dailyRewardsSection;

	/// <summary>
	/// Called by CreateElements each time a pooled row is reused, so all four labels and both
	/// references are overwritten.
	/// </summary>
	public void Initialize(LeaderboardDailyReward item, DebugDailyRewardsSection section)
	{
		m_dayText.SetText(item.Day.ToString());
		m_rewardTextID.SetText(item.ChestID);
		m_tierText.SetText(item.Tier.ToString());
		m_rankText.SetText(item.Rank.ToString());
		m_leaderboardDailyReward = item;
		
		m_dailyRewardsSection = section;
	}

	public void ResetButtonPressed()
	{
		// The section resets this reward's day on the server, then repopulates.
		m_dailyRewardsSection.OnResetReward(this);
	}
}

public class DebugDailyRewardsSection : DebugCollapsableSection
{
	[SerializeField] private InputField m_dailyRewardDayInput = null;
	[SerializeField] private InputField m_dailyRewardTierInput = null;

	[SerializeField]private DebugDailyRewardRow m_todaysRewardsRowTemplate = null;
	[SerializeField] private Transform m_todaysDailyRewardsRowContainer = null;
	[SerializeField]private DebugDailyRewardRow m_unclaimedDailyRewardsRowTemplate = null;
	[SerializeField] private Transform m_unclaimedDailyRewardsRowContainer = null;

	private List<DebugDailyRewardRow> m_todaysDailyRewardsRowElements = new List<DebugDailyRewardRow>();
	private List<DebugDailyRewardRow> m_unclaimedDailyRewardsRowElements = new List<DebugDailyRewardRow>();

	private LeaderboardEventManager m_leaderboardEventManager;

	void Awake()
	{
		m_leaderboardEventManager = ManagerCollection.Get<LeaderboardEventManager>();
	}

	public void OnEnable()
	{
		// Paired with OnDisable, so Populate reruns whenever the current event finishes loading,
		// but only while this section is enabled.
		m_leaderboardEventManager.CurrentEventFullyLoaded += Populate;
	}

	public void OnDisable()
	{
		m_leaderboardEventManager.CurrentEventFullyLoaded -= Populate;
	}

	public override void Populate()
	{
		List<LeaderboardDailyReward> todaysDailyRewardsResults = m_leaderboardEventManager.CurrentEvent.TodaysDailyRewards;
		CreateElements(todaysDailyRewardsResults, ref m_todaysDailyRewardsRowElements, ref m_todaysRewardsRowTemplate, ref m_todaysDailyRewardsRowContainer);

		List<LeaderboardDailyReward> unclaimedDailyRewardsResults = m_leaderboardEventManager.CurrentEvent.UnclaimedDailyRewards;
		CreateElements(unclaimedDailyRewardsResults, ref m_unclaimedDailyRewardsRowElements, ref m_unclaimedDailyRewardsRowTemplate, ref m_unclaimedDailyRewardsRowContainer);
	}

	public void ResetButtonPressed()
	{
		// int.Parse throws on a non-numeric day, in which case no coroutine is started.
		int day = int.Parse(m_dailyRewardDayInput.text);

		// Started on the manager rather than on this component, so the coroutine's lifetime
		// follows the manager's object instead of this section's.
		m_leaderboardEventManager.StartCoroutine(ResetButtonPressedCoroutine(day));
	}

	public void CollectButtonPressed()
	{
		int day = int.Parse(m_dailyRewardDayInput.text);
		int tier = int.Parse(m_dailyRewardTierInput.text);

		// Identical to TestCollectButtonPressed except that isTestClaim is false.
		m_leaderboardEventManager.StartCoroutine(CollectButtonPressedCoroutine(day, tier, false));
	}

	public void TestCollectButtonPressed()
	{
		int day = int.Parse(m_dailyRewardDayInput.text);
		int tier = int.Parse(m_dailyRewardTierInput.text);

		m_leaderboardEventManager.StartCoroutine(CollectButtonPressedCoroutine(day, tier, true));
	}

	public IEnumerator CollectButtonPressedCoroutine(int day, int tier, bool isTestClaim)
	{
		long event_id = m_leaderboardEventManager.CurrentEventID;
		var request = ManagerCollection.Get<OnlineServiceManager>().GetService<EventService>().ClaimDailyReward(event_id, day, tier, isTestClaim);
		// The coroutine waits on the request object until it completes. On failure it ends without
		// closing the menu or repopulating.
		yield return request;
		if (request.IsSuccessful)
		{
			SingletonInstance<SceneTransitionManager>.Instance.CloseDebugMenu();
			DKCLog.Log("Claimed Reward");

			List<LeaderboardDailyReward> claimedRewards = request.Data.DailyRewards;
			for(int i = 0; i < claimedRewards.Count; ++i)
			{
				DKCLog.Log(string.Format("Day: {0} Tier: {1} Rank: {2} ChestID: {3}", claimedRewards[i].Day, claimedRewards[i].Tier, claimedRewards[i].Rank, claimedRewards[i].ChestID));
				Chest chest = ManagerCollection.Get<ChestManager>().MakeChest(claimedRewards[i].ChestID);
				// Chests are granted one at a time, each waiting for the previous
				// ObtainChestRoutine to finish, and all are tagged with the Debug economy context.
				yield return ManagerCollection.Get<ChestRewardManager>().ObtainChestRoutine(chest, EconomyTracking.Context.Debug);
			}

			Populate();
		}
	}

	public void CollectAllButtonPressed()
	{
		m_leaderboardEventManager.StartCoroutine(CollectAllButtonPressedCoroutine());
	}

	public IEnumerator CollectAllButtonPressedCoroutine()
	{
		long event_id = m_leaderboardEventManager.CurrentEventID;
		// Claims all of the event's daily rewards in one request; the returned rewards are handled
		// as in CollectButtonPressedCoroutine.
		var request = ManagerCollection.Get<OnlineServiceManager>().GetService<EventService>().ClaimDailyRewards(event_id);
		yield return request;
		if (request.IsSuccessful)
		{
			SingletonInstance<SceneTransitionManager>.Instance.CloseDebugMenu();
			DKCLog.Log("Claimed Rewards");

			List<LeaderboardDailyReward> claimedRewards = request.Data.DailyRewards;
			for(int i = 0; i < claimedRewards.Count; ++i)
			{
				DKCLog.Log(string.Format("Day: {0} Tier: {1} Rank: {2} ChestID: {3}", claimedRewards[i].Day, claimedRewards[i].Tier, claimedRewards[i].Rank, claimedRewards[i].ChestID));
				Chest chest = ManagerCollection.Get<ChestManager>().MakeChest(claimedRewards[i].ChestID);
				yield return ManagerCollection.Get<ChestRewardManager>().ObtainChestRoutine(chest, EconomyTracking.Context.Debug);
			}

			Populate();
		}
	}

	public void ResetAllButtonPressed()
	{
		m_leaderboardEventManager.StartCoroutine(ResetAllButtonPressedCoroutine());
	}

	IEnumerator ResetAllButtonPressedCoroutine()
	{
		long event_id = m_leaderboardEventManager.CurrentEventID;
		// Populate follows whether or not the reset succeeded.
		yield return ManagerCollection.Get<OnlineServiceManager>().GetService<EventService>().ResetAllDailyRewards(event_id);
		Populate();
	}

	public void OnResetReward(DebugDailyRewardRow debugDailyRewardRow)
	{
		// The reset uses only the row's day; the reward's tier and rank play no part.
		int day = debugDailyRewardRow.LeaderboardDailyReward.Day;

		m_leaderboardEventManager.StartCoroutine(ResetButtonPressedCoroutine(day));
	}

	IEnumerator ResetButtonPressedCoroutine(int day)
	{
		long event_id = m_leaderboardEventManager.CurrentEventID;
		yield return ManagerCollection.Get<OnlineServiceManager>().GetService<EventService>().ResetDailyReward(event_id, day);
		Populate();
	}

	/// <summary>
	/// Reuses rows from listToPopulate and instantiates clones of the template under container only
	/// when there are more items than rows. With 3 items and 5 rows, rows 0–2 are reinitialised and
	/// shown and rows 3–4 are hidden; with 7 items, two new rows are added. A null list counts as
	/// empty and hides every row.
	/// </summary>
	private void CreateElements(List<LeaderboardDailyReward> data, ref List<DebugDailyRewardRow> listToPopulate, ref DebugDailyRewardRow template, ref Transform container)
	{
		int count = (data == null ? 0 : data.Count);
		// The template stays hidden so that only its clones appear in the list.
		template.Hide();
		for (int i = 0; i < count; ++i)
		{
			LeaderboardDailyReward item = data[i];
			if (i >= listToPopulate.Count)
			{
				listToPopulate.Add(Instantiate(template, container));
			}
			DebugDailyRewardRow row = listToPopulate[i];
			row.Initialize(item, this);
			row.Show();
		}

		for (int i = count; i < listToPopulate.Count; ++i)
		{
			listToPopulate[i].Hide();
		}
	}

	public override void SaveProfile(DictionaryValue data)
	{
		// Writes into the dictionary that DebugCollapsableButton has just cleared and will finish
		// afterwards.
		data.BulkSet("m_dailyRewardDayInput", m_dailyRewardDayInput.text);
		data.BulkSet("m_dailyRewardTierInput", m_dailyRewardTierInput.text);
	}

	public override void LoadProfile(DictionaryValue data)
	{
		// Missing keys fall back to day 1 and tier 1.
		m_dailyRewardDayInput.text = data.SafeGet<string>("m_dailyRewardDayInput", "1");
		m_dailyRewardTierInput.text = data.SafeGet<string>("m_dailyRewardTierInput", "1");
	}
}
