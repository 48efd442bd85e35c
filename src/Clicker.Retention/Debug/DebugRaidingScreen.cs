/*
 * Debug menu tab for raids (audits) and PVP matchmaking. Each frame it shows the seconds until the
 * next audit. Buttons step the location and sequence indices, force an audit at them, or run a
 * matchmaking request behind a full-screen darkening overlay. Leaderboard entries can be turned
 * into text, including a defense power level computed by loading the entry's remote dungeon into a
 * fresh defense setup. The inputs persist under the DebugRaiding storage key, and save, load and
 * post-load are forwarded to each collapsable section in list order.
 */
using Clicker.Core;
using MelriLor.Core.Storage;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DebugRaidingScreen : DebugMenuTab
{
	const string DEFAULT_VALUE = "Default";

	[SerializeField] private Popup m_popup;
	[SerializeField] private Text m_nextRaidText;

	[SerializeField] private UberButton m_toggleMatchMakingToggle;
	[SerializeField] private Text m_lastMatchedText;
	[SerializeField] private Text m_playerStatText;
	[SerializeField] private Text m_matchedOpponentText;
	[SerializeField] private Text m_matchingStepText;
	[SerializeField] private Text m_matchingStepDescriptionText;
	[SerializeField] private Text m_consideredRankRangeText;
	[SerializeField] private DebugMatchMakingItem m_passEementTemplate;
	[SerializeField] private Transform m_consideredMatchesContainer;
	[SerializeField] private Transform m_allLeaderboardMatchesContainer;
	[SerializeField] private Transform m_prunedLeaderboardMatchesContainer;

	[SerializeField] private InputField m_locationIndexInput;
	[SerializeField] private InputField m_sequenceIndexInput;
	[SerializeField] private Dropdown m_matchMakingTypeOptionDropdown;
	[SerializeField] private InputField m_matchMakingTypeIDInputField;

	[SerializeField] private List<DebugCollapsableButton> m_sections;

	private DebugMatchMakingItem m_allLeaderboardMatchesItem;
	private DebugMatchMakingItem m_prunedMatchesItem;
	private List<DebugMatchMakingItem> m_concideredMatchingItems = new List<DebugMatchMakingItem>();

	private void Start()
	{
	}

	private void Update()
	{
		int envIndex = EnvironmentManager.CurrentEnvironmentIndex;
		AuditManager auditManager = ManagerCollection.Get<AuditManager>();
		double nextAuditTime = auditManager.SecondsRemainingBeforeNextAudit;
		// Negative time shows "-". Otherwise N0 rounds to whole seconds with group separators,
		// e.g. 1234.6 becomes "1,235s" under an English culture.
		m_nextRaidText.text = nextAuditTime >= 0.0 ? string.Format("{0:N0}s", nextAuditTime) : "-";
	}

	public void StartRaid()
	{
		// Both inputs must hold integer text or int.Parse throws. The next audit environment and
		// its audit index are forced before StartAudit runs, and then the popup closes.
		ManagerCollection.Get<AuditManager>().ForceSetNextAuditEnvironment(int.Parse(m_locationIndexInput.text));
		ManagerCollection.Get<AuditManager>().ForceSetAuditIndexForEnvironment(int.Parse(m_locationIndexInput.text), int.Parse(m_sequenceIndexInput.text));
		ManagerCollection.Get<AuditManager>().StartAudit();
		m_popup.Close();
	}

	public void ChangeLocationIndex(bool increment)
	{
		int current = int.Parse(m_locationIndexInput.text);
		if (increment)
		{
			CurrencyGeneratorManager clickerManager = ManagerCollection.Get<CurrencyGeneratorManager>();
			// The location is clamped to the range -1 to MaxGeneratorGroups; e.g. decrementing 0
			// gives -1, and decrementing again stays at -1.
			current = Mathf.Min(current + 1, clickerManager.MaxGeneratorGroups);
		}
		else
		{
			current = Mathf.Max(current - 1, -1);
		}
		m_locationIndexInput.text = current.ToString();
	}

	public void ChangeSequenceIndex(bool increment)
	{
		int current = int.Parse(m_sequenceIndexInput.text);
		if (increment)
		{
			// The sequence index has no upper bound, only the same lower bound of -1.
			current++;
		}
		else
		{ 
			current = Mathf.Max(current - 1, -1);
		}
		m_sequenceIndexInput.text = current.ToString();
	}

	public void SendFakeAttackResult(int score)
	{
	}

	private void RefreshMatchMakingOptions()
	{
	}

	public void MatchMakeDebugTogglePressed()
	{
	}

	public void MatchMakeButtonPressed()
	{
		StartCoroutine(MatchMakeCoroutine());
	}

	private IEnumerator MatchMakeCoroutine()
	{
		FullScreenDarkenator darkenator = ManagerCollection.Get<FullScreenDarkenator>();
		// The overlay uses the GenericServerRequest flag and is hidden with that same flag only
		// after the request finishes and the results are refreshed.
		darkenator.ShowDarkenator(DarkenatorFlag.GenericServerRequest);

		PVPAttackRaidManager attackManager = ManagerCollection.Get<PVPAttackRaidManager>();
		int attackpower = attackManager.GetAttackPowerLevel();
		LeaderboardEventManager leaderboardManager = ManagerCollection.Get<LeaderboardEventManager>();

		// Yielding the manager's coroutine suspends this one until the opponent request completes.
		yield return ManagerCollection.Get<PVPAttackRaidManager>().MatchMakeNewOpponent(leaderboardManager.CurrentEventID, attackpower);

		RefreshMatchMaking();
		darkenator.HideDarkenator(DarkenatorFlag.GenericServerRequest);
	}

	private void RefreshMatchMaking()
	{
	}

	private float PowerLevel( LeaderboardEntry entry )
	{
		CurrencyGeneratorManager clickerManager = ManagerCollection.Get<CurrencyGeneratorManager>();
		CharacterManager characterManager = ManagerCollection.Get<CharacterManager>();
		TrapManager trapManager = ManagerCollection.Get<TrapManager>();

		// New collections and a new setup are built on every call, sized by the generator
		// manager's group limit and per-group limit.
		CharacterCollection m_boardCharacters = new CharacterCollection( characterManager, false );
		TrapCollection m_boardTraps = new TrapCollection( trapManager, false );

		DefenseSetup setup = new DefenseSetup(m_boardCharacters, m_boardTraps, clickerManager.MaxGeneratorGroups, clickerManager.MaxGeneratorsPerGroup);
		setup.LoadRemoteDungeon( entry.u );

		return setup.CalculatePowerLevel( Character.Side.Defense );
	}

	private string GetLeaderboardEntryString(LeaderboardEntry entry)
	{
		// A null u is shown as "null" for the user level and as "bot" in place of the monster
		// count.
		return string.Format("{0}:\n\tTier {1}\n\tRank {2}\n\tUser Level {3}\n\tScore {4}\n\tID {5}\n\tBotType {6}\n\tPower Level {7}\n\tMonsters In Dungeon: {8}",
				            entry.alias,
							entry.Tier,
							entry.rank,
							entry.u == null ? "null" : entry.u.level.ToString(),
							entry.score,
							entry.id,
							entry.bot_type.ToString(),
							PowerLevel(entry),
							entry.u == null ? "bot" : entry.u.mon.Count.ToString());
	}

	public override void SaveProfile()
	{         
		// The stored dictionary is cleared before rewriting, so only Location and Sequence remain;
		// each section saves before FinishBulk ends the bulk write.
		DictionaryValue data = KeyValueStorage.GrabDictionary("DebugRaiding");
		data.BulkClear();
		data.BulkSet("Location", m_locationIndexInput.text);
		data.BulkSet("Sequence", m_sequenceIndexInput.text);

		for (int i = 0; i < m_sections.Count; i++)
		{
			m_sections[i].SaveProfile();
		}

		data.FinishBulk();
	}

	public override void LoadProfile()
	{
		// The inputs keep their current text when no DebugRaiding entry exists, but the sections
		// always load.
		if (KeyValueStorage.TryGetKeyValue("DebugRaiding", out DictionaryValue data))
		{
			m_locationIndexInput.text = data.SafeGet("Location", "0");
			m_sequenceIndexInput.text = data.SafeGet("Sequence", "0");
		}

		for (int i = 0; i < m_sections.Count; i++)
		{
			m_sections[i].LoadProfile();
		}
	}

	public override void PostLoadProfile()
	{
		base.PostLoadProfile();
		for (int i = 0; i < m_sections.Count; i++)
		{
			m_sections[i].PostLoadProfile();
		}
	}
}
