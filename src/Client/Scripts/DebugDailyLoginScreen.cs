/*
 * Debug tab for daily login. It mirrors the DailyLoginManager's next reward index, definition
 * index, cycle type and next claim date into inputs and labels, and passes edits back through the
 * manager's DEBUG_ setters. Populate runs on enable, whenever the manager starts a new calendar,
 * and after several actions. Every handler except ClaimReward returns early while populating is
 * false. Server work runs as coroutines on the manager, and the two that are awaited here refresh
 * the tab once they finish.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MelriLor.Core;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class DebugDailyLoginScreen : DebugMenuTab
{
	[SerializeField] private InputField m_nextRewardInput = null;
	[SerializeField] private InputField m_currentDatabaseInput = null;
	[SerializeField] private Text m_nextClaimDateText = null;
	[SerializeField] private Text m_nextClaimTimeText = null;
	[SerializeField] private Text m_remainingTimeText = null;
	[SerializeField] private Dropdown m_currentCycleDropdown = null;

	private DailyLoginManager m_manager;

	/// <summary>
	/// This is false until the first Populate finishes and false again while Populate writes the
	/// controls. Handlers check it so that setting the input texts and dropdown value, which can
	/// raise their change events, doesn't echo those values back into the manager.
	/// </summary>
	private bool populating;

	public override void Awake()
	{
		base.Awake();

		m_manager = ManagerCollection.Get<DailyLoginManager>();

		// Options follow Database.Types order, so a dropdown index is also a Types index; Populate
		// and ChangeCycleType rely on this.
		List<Dropdown.OptionData> datas = new List<Dropdown.OptionData>();
		for(int i = 0; i < m_manager.Database.Types.Count; ++i)
		{
			datas.Add(new Dropdown.OptionData(m_manager.Database.Types[i]));
		}

		m_currentCycleDropdown.options = datas;
	}

	void OnEnable()
	{
		Populate();
		m_manager.OnNewCalendarStarted += Populate;
	}

	void OnDisable()
	{
		m_manager.OnNewCalendarStarted -= Populate;
	}

	void Update()
	{
		double time = m_manager.NextRewardRemainingTime;

		// A value of zero or less means the next reward can be claimed now, shown as a dash.
		if(time <= 0.0)
		{
			m_remainingTimeText.text = "-";
		}
		else
		{
			m_remainingTimeText.text = TimeFormatterExtensions.TimeToString(time);
		}
	}

	void Populate()
	{
		populating = false;

		m_nextRewardInput.text = m_manager.NextRewardIndex.ToString();
		m_currentDatabaseInput.text = m_manager.CurrentDefinitionIndex.ToString();
		m_currentCycleDropdown.value = m_manager.Database.Types.IndexOf(m_manager.CurrentCycleType);

		m_nextClaimDateText.text = m_manager.NextRewardClaimDateTime.ToLocalTime().ToLongDateString();
		m_nextClaimTimeText.text = m_manager.NextRewardClaimDateTime.ToLocalTime().ToLongTimeString();

		populating = true;
	}

	public void ChangeCurrentDatabaseIndex(int index)
	{
		if(!populating)
			return;

		// The value comes from the field's text rather than the argument. int.Parse throws on
		// non-numeric text. The field is then overwritten with whatever the manager's setter
		// returns.
		m_currentDatabaseInput.text = m_manager.DEBUG_SetCurrentDatabaseIndex(int.Parse(m_currentDatabaseInput.text)).ToString();
	}

	public void ChangeNextRewardIndexIndex(int index)
	{
		if(!populating)
			return;

		m_nextRewardInput.text = m_manager.DEBUG_SetNextRewardIndex(int.Parse(m_nextRewardInput.text)).ToString();
	}

	public void ChangeCycleType(int index)
	{
		if(!populating)
			return;

		m_manager.DEBUG_SetCycleType(m_manager.Database.Types[m_currentCycleDropdown.value]);
		Populate();
	}

	public void ResetClientDailyLogin()
	{
		if(!populating)
			return;

		m_manager.DEBUG_ResetClientTime();
		Populate();
	}

	public void ResetServerDailyLogin()
	{
		if(!populating)
			return;

		// Started on the manager with no refresh afterwards, unlike ResetDailyLogin, which waits
		// for its coroutine and then repopulates.
		m_manager.StartCoroutine(m_manager.DEBUG_ResetServerTime());
	}

	public void ResetDailyLogin()
	{
		if (!populating)
			return;

		StartCoroutine(ResetDailyLoginCoroutine());
	}

	public IEnumerator ResetDailyLoginCoroutine()
	{
		yield return m_manager.StartCoroutine(m_manager.DEBUG_ResetDailyLogin());
		Populate();
	}

	public void ClaimReward()
	{
		// Both branches start the claim. When the reward is due, the debug menu closes; otherwise
		// the tab is refreshed at once, without waiting for the claim.
		if(m_manager.NextRewardRemainingTime <= 0.0)
		{
			m_manager.StartCoroutine(m_manager.ClaimReward());
			ManagerCollection.Get<SceneTransitionManager>().CloseDebugMenu();
		}
		else
		{
			m_manager.StartCoroutine(m_manager.ClaimReward());
			Populate();
		}
	}

	public void RefreshData()
	{
		if(!populating)
			return;

		StartCoroutine(RefreshDataCoroutine());
	}

	public IEnumerator RefreshDataCoroutine()
	{
		yield return m_manager.StartCoroutine(m_manager.RefreshData(false));
		Populate();
	}

	public override void SaveProfile()
	{
		
	}

	public override void LoadProfile()
	{
		
	}
}
