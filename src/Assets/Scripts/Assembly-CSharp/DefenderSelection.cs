/*
 * Drives a popup for choosing which owned defender and which owned trap sit in one room of one
 * environment. Initialize must run before OpenSelection, because it sets the environment, room and
 * generator. OpenSelection then fills both pooled grids, shows the room info and arrows, and
 * subscribes to multiplier changes until Close or BackPressed unsubscribes. Clicking a grid entry
 * opens a collectable info popup that calls back into AssignDefender or AssignTrap, and these
 * write to the current defense setup and refresh the current-slot widgets. The arrows move between
 * rooms within a clamped range and reuse the same grids.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Clicker.Core;
using MelriLor.Localisation;
using UnityEngine;
using UnityEngine.UI;

public sealed class DefenderSelection : Popup
{
	/// <summary>
	/// Held in m_state: OnEnable and OpenSelection set Shown, OnDisable and Close set Hidden, and
	/// clicking a defender or a trap moves it to MonsterInfo or TrapInfo.
	/// </summary>
	public enum DefenderState
	{
		Hidden,
		Shown,
		MonsterInfo,
		TrapInfo
	}

	/// <summary>
	/// Exposed through CurrentResult, which starts as Cancel and is reset to Cancel by each
	/// populate call, so it reads Selected or Unassign after an assign or unassign that followed
	/// the last populate.
	/// </summary>
	public enum Result
	{
		Cancel,
		Selected,
		Unassign
	}

	[SerializeField]
	private GameObject m_staffActiveTab;

	[SerializeField]
	private GameObject m_staffInactiveTab;

	[SerializeField]
	private GameObject m_trapActiveTab;

	[SerializeField]
	private GameObject m_trapInactiveTab;

	[SerializeField]
	private Transform m_staffGridContainer;

	[SerializeField]
	private Transform m_trapsGridContainer;

	[SerializeField]
	private GameObject m_noTrapText;

	[SerializeField]
	private DefenderSelectItem m_staffTemplate;

	[SerializeField]
	private DefenderSelectTrap m_trapTemplate;

	[SerializeField]
	private DefenderSelectItem m_currentDefenderItem;

	[SerializeField]
	private DefenderSelectTrap m_currentTrapItem;

	[SerializeField]
	private GameObject m_noDefenderContainer;

	[SerializeField]
	private GameObject m_noTrapContainer;

	[SerializeField]
	private ScrollRect m_staffGridScrollRect;

	[SerializeField]
	private ScrollRect m_trapGridScrollRect;

	[SerializeField]
	private RoomUIInfo m_roomUIInfo;

	[SerializeField]
	private RoomUITimer m_roomUITimer;

	[SerializeField]
	private Text m_roomName;

	[SerializeField]
	private GameObject m_leftArrowObject;

	[SerializeField]
	private GameObject m_rightArrowObject;

	[SerializeField]
	private GameObject m_beingAuditedAlertObject;

	/// <summary>
	/// Pooled grid entries are reused across opens and room changes; entries past the current owned
	/// count are hidden, not destroyed.
	/// </summary>
	private List<DefenderSelectItem> m_defenderItems;

	private List<DefenderSelectTrap> m_trapItems;

	private bool m_open;

	private List<Defender> ownedDefenders = new List<Defender>();

	private List<Trap> ownedTraps = new List<Trap>();

	/// <summary>
	/// Holds the owned defender found for this room, or null; AssignDefender compares against it so
	/// that choosing it again unassigns it.
	/// </summary>
	private Defender m_currentDefender;

	private Trap m_currentTrap;

	private int m_environmentIndex;

	private int m_roomIndex;

	private CollectableInfoPopup m_infoPopup;

	private DefenderState m_state;

	private CurrencyGenerator m_currencyGenerator;

	/// <summary>
	/// Guards the multiplier subscription, so repeated OpenSelection calls add the handler once and
	/// the Unregister calls in both Close and BackPressed remove it once.
	/// </summary>
	private bool m_isRegistered;

	/// <summary>
	/// Read once in Initialize; when set it hides the room income UI, suppresses the audit alert
	/// and fixes the room bound at 7.
	/// </summary>
	private bool m_inDefendeSetup;

	public Defender SelectedDefender { get; private set; }

	public Trap SelectedTrap { get; private set; }

	public Result CurrentResult { get; private set; }

	public DefenderState State => m_state;

	protected override void Awake()
	{
		base.Awake();
		SelectedDefender = null;
		SelectedTrap = null;
		m_currencyGenerator = null;
		CurrentResult = Result.Cancel;
		m_defenderItems = new List<DefenderSelectItem>();
		m_trapItems = new List<DefenderSelectTrap>();
	}

	private void Register()
	{
		if (!m_isRegistered)
		{
			ManagerCollection.Get<CurrencyGeneratorManager>().OnMultipliersChanged += OnMultipliersChanged;
			m_isRegistered = true;
		}
	}

	private void Unregister()
	{
		if (m_isRegistered)
		{
			ManagerCollection.Get<CurrencyGeneratorManager>().OnMultipliersChanged -= OnMultipliersChanged;
			m_isRegistered = false;
		}
	}

	/// <summary>
	/// The timer is refreshed only once Initialize has supplied a generator.
	/// </summary>
	private void OnMultipliersChanged()
	{
		if (m_currencyGenerator != null)
		{
			m_roomUITimer.Refresh();
		}
	}

	private void OnEnable()
	{
		m_state = DefenderState.Shown;
		Localisation.OnLanguageChangedEvent += Refresh;
	}

	private void OnDisable()
	{
		m_state = DefenderState.Hidden;
		Localisation.OnLanguageChangedEvent -= Refresh;
	}

	/// <summary>
	/// The room index comes from the generator's Index, so the popup opens on the room of the
	/// generator passed in.
	/// </summary>
	public void Initialize(int environment, CurrencyGenerator currencyGenerator)
	{
		m_environmentIndex = environment;
		m_roomIndex = currencyGenerator.Index;
		m_currencyGenerator = currencyGenerator;
		m_inDefendeSetup = ManagerCollection.Get<DefenseSetupManager>().SetupType == DefenseSetupType.OwnPvPDefense;
	}

	public bool IsSelecting()
	{
		return m_open;
	}

	/// <summary>
	/// True when an active raid in the current environment has reached this room or a deeper one,
	/// e.g. RoomIndexReached 3 with room 2 gives true; it is false outside the own dungeon or while
	/// setting up PvP defense.
	/// </summary>
	private bool HasBeenVisitedByRaidersInCurrentRaid()
	{
		if (!EnvironmentManager.IsInOwnDungeon || m_inDefendeSetup)
		{
			return false;
		}
		Raid raidInEnvironment = ManagerCollection.Get<RaidManager>().GetRaidInEnvironment(EnvironmentManager.CurrentEnvironmentIndex);
		if (RaidManager.IsActive(raidInEnvironment) && raidInEnvironment.RoomIndexReached >= m_roomIndex)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Both lists are filled here because TrapsTabClicked later chooses between the trap grid and
	/// the empty text from ownedTraps.Count; the popup opens on the staff tab.
	/// </summary>
	public void OpenSelection()
	{
		m_state = DefenderState.Shown;
		m_open = true;
		PopulateStaff();
		PopulateTraps();
		PopulateRoomUI();
		StaffTabClicked();
		RefreshNavigationArrows();
		Register();
	}

	/// <summary>
	/// Re-populates the staff grid entries, hidden pooled ones included; trap entries and the
	/// current slots are left as they are.
	/// </summary>
	public void Refresh()
	{
		for (int i = 0; i < m_defenderItems.Count; i++)
		{
			m_defenderItems[i].Populate();
		}
	}

	private void PopulateRoomUI()
	{
		m_roomName.SetLocalisedText(LocalisationStrings.GetRoomName(m_environmentIndex, m_roomIndex));
		// Once raiders reached the room, or during PvP defense setup, the income info is hidden;
		// the audit alert appears only in the raid case.
		if (HasBeenVisitedByRaidersInCurrentRaid() || m_inDefendeSetup)
		{
			m_roomUIInfo.EnableUI(false);
			m_beingAuditedAlertObject.SetActive(!m_inDefendeSetup);
			return;
		}
		m_beingAuditedAlertObject.SetActive(false);
		m_roomUIInfo.EnableUI(true);
		// Initialise runs before Refresh so both widgets read the current generator, which
		// ChangeRoom replaces before calling here.
		m_roomUIInfo.Initialise(m_currencyGenerator);
		m_roomUITimer.Initialise(m_currencyGenerator);
		m_roomUIInfo.Refresh();
		m_roomUITimer.Refresh();
	}

	public void PopulateStaff()
	{
		CurrentResult = Result.Cancel;
		m_staffGridScrollRect.horizontalNormalizedPosition = 0f;
		List<Defender> defenders = ManagerCollection.Get<CharacterManager>().Defenders;
		ownedDefenders.Clear();
		for (int i = 0; i < defenders.Count; i++)
		{
			if (defenders[i].IsOwned)
			{
				ownedDefenders.Add(defenders[i]);
			}
		}
		// Sorting happens before RefreshAssignedDefender, which takes the first match in this
		// order.
		ownedDefenders.Sort(SortDefendersGenerally);
		RefreshAssignedDefender();
		// Pooling example: 5 owned defenders with 8 pooled entries shows entries 0–4 and hides
		// 5–7; with 10 owned, two more entries are cloned from the template.
		for (int j = 0; j < ownedDefenders.Count; j++)
		{
			if (m_defenderItems.Count <= j)
			{
				DefenderSelectItem defenderSelectItem = UnityEngine.Object.Instantiate(m_staffTemplate, m_staffGridContainer);
				defenderSelectItem.transform.localScale = Vector3.one;
				defenderSelectItem.transform.localPosition = Vector3.zero;
				m_defenderItems.Add(defenderSelectItem);
			}
			m_defenderItems[j].SetVisible(visible: true);
			m_defenderItems[j].Initialize(this, ownedDefenders[j]);
		}
		for (int k = ownedDefenders.Count; k < m_defenderItems.Count; k++)
		{
			m_defenderItems[k].SetVisible(visible: false);
		}
	}

	public void StaffTabClicked()
	{
		m_staffActiveTab.SetActive(value: true);
		m_staffInactiveTab.SetActive(value: false);
		m_trapActiveTab.SetActive(value: false);
		m_trapInactiveTab.SetActive(value: true);
		m_staffGridScrollRect.gameObject.SetActive(value: true);
		m_trapGridScrollRect.gameObject.SetActive(value: false);
		m_noTrapText.gameObject.SetActive(value: false);
		// Opening the staff tab marks every defender as seen in the collection.
		ManagerCollection.Get<CharacterManager>().MarkAllSeenInCollection();
	}

	public void RefreshAssignedDefender()
	{
		m_currentDefender = null;
		for (int i = 0; i < ownedDefenders.Count; i++)
		{
			if (ownedDefenders[i].GetActiveRoomIndex() == m_roomIndex && ownedDefenders[i].GetActiveEnvironmentIndex() == m_environmentIndex)
			{
				m_currentDefender = ownedDefenders[i];
				break;
			}
		}
		if (m_currentDefender != null)
		{
			m_currentDefenderItem.gameObject.SetActive(value: true);
			m_noDefenderContainer.SetActive(value: false);
			m_currentDefenderItem.Initialize(this, m_currentDefender);
		}
		else
		{
			m_currentDefenderItem.gameObject.SetActive(value: false);
			m_noDefenderContainer.SetActive(value: true);
		}
	}

	/// <summary>
	/// Orders by rarity, then level, then definition ID, each descending; for a of rarity 1 and b
	/// of rarity 3 the result is 3−1=2, so a sorts after b.
	/// </summary>
	public static int SortDefendersGenerally(Defender a, Defender b)
	{
		int rarityComparison = (int)(b.Definition.Rarity - a.Definition.Rarity);
		if (rarityComparison != 0)
		{
			return rarityComparison;
		}
		int levelComparison = b.Level - a.Level;
		if (levelComparison != 0)
		{
			return levelComparison;
		}
		return b.Definition.ID.CompareTo(a.Definition.ID);
	}

	/// <summary>
	/// Unassigned defenders sort before assigned ones (a assigned and b not gives 1−0=1, so a goes
	/// after b); otherwise a defender placed in this room comes first, then the general order
	/// applies.
	/// </summary>
	public int SortDefendersForPickerRoom(Defender a, Defender b)
	{
		int aAssigned = (a.IsAssigned() ? 1 : 0);
		int bAssigned = (b.IsAssigned() ? 1 : 0);
		int assignedComparison = aAssigned - bAssigned;
		if (assignedComparison != 0)
		{
			return assignedComparison;
		}
		if (a.GetActiveEnvironmentIndex() == m_environmentIndex && a.GetActiveRoomIndex() == m_roomIndex)
		{
			return -1;
		}
		if (b.GetActiveEnvironmentIndex() == m_environmentIndex && b.GetActiveRoomIndex() == m_roomIndex)
		{
			return 1;
		}
		return SortDefendersGenerally(a, b);
	}

	/// <summary>
	/// SelectedDefender is set before the coroutine starts because DisplayDefenderInfo reads it
	/// after the popup has loaded.
	/// </summary>
	public void DefenderClicked(Defender defender)
	{
		SelectedDefender = defender;
		m_state = DefenderState.MonsterInfo;
		ManagerCollection.Get<SoundManager>().PlaySoundType(SFXAudioKey.MonsterSelectInfoPopup);
		ManagerCollection.Get<CollectionSoundManager>().PlayPokeSound(defender, CollectionAudioKey.Poke);
		StartCoroutine(DisplayDefenderInfo());
	}

	public IEnumerator DisplayDefenderInfo()
	{
		SceneTransitionManager sceneManager = ManagerCollection.Get<SceneTransitionManager>();
		yield return StartCoroutine(sceneManager.LoadPopupAysnc(PopupType.CollectableInfo));
		m_infoPopup = sceneManager.GetCurrentPopup<CollectableInfoPopup>();
		if (!(m_infoPopup == null) && m_infoPopup != null)
		{
			// AssignDefender is passed as the callback, so confirming in the info popup assigns
			// through this popup.
			m_infoPopup.PopulateDefender(ownedDefenders, SelectedDefender, SelectMenu.DefensePicker, AssignDefender, null, m_environmentIndex, m_roomIndex);
		}
	}

	public void AssignDefender(Defender defender)
	{
		// Choosing the defender already in this room unassigns it instead, so the assign action
		// works as a toggle.
		if (defender == m_currentDefender)
		{
			UnassignDefender();
			return;
		}
		DefenseSetup currentDefenseSetup = ManagerCollection.Get<DefenseSetupManager>().GetCurrentDefenseSetup();
		currentDefenseSetup.AssignCharacter(defender, m_environmentIndex, m_roomIndex);
		CurrentResult = Result.Selected;
		ManagerCollection.Get<SoundManager>().PlaySoundType(SFXAudioKey.MonsterSelectAssign);
		ManagerCollection.Get<CollectionSoundManager>().PlayPokeSound(defender, CollectionAudioKey.Poke);
		RefreshAssignedDefender();
		defender.AssignedUpdate(0.0);
	}

	public void UnassignDefender()
	{
		DefenseSetup currentDefenseSetup = ManagerCollection.Get<DefenseSetupManager>().GetCurrentDefenseSetup();
		currentDefenseSetup.UnassignCharacter(m_environmentIndex, m_roomIndex);
		// m_currentDefender is cleared before the refresh, which searches ownedDefenders again for
		// this room.
		m_currentDefender = null;
		RefreshAssignedDefender();
		CurrentResult = Result.Unassign;
	}

	/// <summary>
	/// Uses the same pooled pattern as the staff grid, with m_trapItems and the trap template.
	/// </summary>
	public void PopulateTraps()
	{
		CurrentResult = Result.Cancel;
		m_trapGridScrollRect.horizontalNormalizedPosition = 0f;
		List<Trap> traps = ManagerCollection.Get<TrapManager>().Traps;
		ownedTraps.Clear();
		for (int i = 0; i < traps.Count; i++)
		{
			if (traps[i].IsOwned)
			{
				ownedTraps.Add(traps[i]);
			}
		}
		ownedTraps.Sort(SortTrapsGenerally);
		RefreshAssignedTrap();
		for (int j = 0; j < ownedTraps.Count; j++)
		{
			if (m_trapItems.Count <= j)
			{
				DefenderSelectTrap defenderSelectTrap = UnityEngine.Object.Instantiate(m_trapTemplate, m_trapsGridContainer);
				defenderSelectTrap.transform.localScale = Vector3.one;
				defenderSelectTrap.transform.localPosition = Vector3.zero;
				m_trapItems.Add(defenderSelectTrap);
			}
			m_trapItems[j].SetVisible(visible: true);
			m_trapItems[j].Initialize(this, ownedTraps[j]);
		}
		for (int k = ownedTraps.Count; k < m_trapItems.Count; k++)
		{
			m_trapItems[k].SetVisible(visible: false);
		}
	}

	/// <summary>
	/// Uses the same ordering as SortDefendersGenerally: rarity, level, then ID, all descending.
	/// </summary>
	public static int SortTrapsGenerally(Trap a, Trap b)
	{
		int rarityComparison = (int)(b.Definition.Rarity - a.Definition.Rarity);
		if (rarityComparison != 0)
		{
			return rarityComparison;
		}
		int levelComparison = b.Level - a.Level;
		if (levelComparison != 0)
		{
			return levelComparison;
		}
		return b.Definition.ID.CompareTo(a.Definition.ID);
	}

	public void TrapsTabClicked()
	{
		m_staffActiveTab.SetActive(value: false);
		m_staffInactiveTab.SetActive(value: true);
		m_trapActiveTab.SetActive(value: true);
		m_trapInactiveTab.SetActive(value: false);
		m_staffGridScrollRect.gameObject.SetActive(value: false);
		// With no owned traps the grid stays hidden and the empty text shows instead;
		// StaffTabClicked hides that text again.
		if (ownedTraps.Count > 0)
		{
			m_trapGridScrollRect.gameObject.SetActive(value: true);
		}
		else
		{
			m_noTrapText.SetActive(value: true);
		}
		ManagerCollection.Get<TrapManager>().MarkAllSeenInCollection();
	}

	public void RefreshAssignedTrap()
	{
		m_currentTrap = null;
		for (int i = 0; i < ownedTraps.Count; i++)
		{
			// Unlike defenders, traps carry their room and environment as properties.
			if (ownedTraps[i].RoomIndex == m_roomIndex && ownedTraps[i].EnvironmentIndex == m_environmentIndex)
			{
				m_currentTrap = ownedTraps[i];
				break;
			}
		}
		if (m_currentTrap != null)
		{
			m_currentTrapItem.gameObject.SetActive(value: true);
			m_noTrapContainer.SetActive(value: false);
			m_currentTrapItem.Initialize(this, m_currentTrap);
		}
		else
		{
			m_currentTrapItem.gameObject.SetActive(value: false);
			m_noTrapContainer.SetActive(value: true);
		}
	}

	public void TrapClicked(Trap trap)
	{
		SelectedTrap = trap;
		m_state = DefenderState.TrapInfo;
		StartCoroutine(DisplayTrapInfo());
		ManagerCollection.Get<SoundManager>().PlaySoundType(SFXAudioKey.MonsterSelectInfoPopup);
	}

	public IEnumerator DisplayTrapInfo()
	{
		SceneTransitionManager sceneManager = ManagerCollection.Get<SceneTransitionManager>();
		yield return StartCoroutine(sceneManager.LoadPopupAysnc(PopupType.CollectableInfo));
		m_infoPopup = sceneManager.GetCurrentPopup<CollectableInfoPopup>();
		if (!(m_infoPopup == null) && m_infoPopup != null)
		{
			// AssignTrap is the confirm callback for the trap info popup.
			m_infoPopup.PopulateTrap(ownedTraps, SelectedTrap, SelectMenu.DefensePicker, AssignTrap, m_environmentIndex, m_roomIndex);
		}
	}

	public void AssignTrap(Trap trap)
	{
		// Choosing the assigned trap again removes it; any other choice first removes the room's
		// current trap before the new one is added.
		if (trap == m_currentTrap)
		{
			UnassignTrap(m_currentTrap);
			return;
		}
		UnassignTrap(m_currentTrap);
		DefenseSetup currentDefenseSetup = ManagerCollection.Get<DefenseSetupManager>().GetCurrentDefenseSetup();
		// The setup assigns by definition ID, while UnassignTrap removes by the trap's Id.
		currentDefenseSetup.AssignTrap(trap.Definition.ID, m_environmentIndex, m_roomIndex);
		RefreshAssignedTrap();
	}

	public void UnassignTrap()
	{
		UnassignTrap(m_currentTrap);
	}

	private void UnassignTrap(Trap trap)
	{
		// A null trap means nothing is assigned, so the call does nothing and CurrentResult keeps
		// its value.
		if (trap != null)
		{
			DefenseSetup currentDefenseSetup = ManagerCollection.Get<DefenseSetupManager>().GetCurrentDefenseSetup();
			currentDefenseSetup.UnassignTrap(trap.Id);
			m_currentTrap = null;
			RefreshAssignedTrap();
			CurrentResult = Result.Unassign;
		}
	}

	private int GetIndexOfDeepestUnlockedRoom()
	{
		// Count of unlocked generators minus one, e.g. 5 unlocked gives a deepest index of 4.
		return ManagerCollection.Get<CurrencyGeneratorManager>().GetCurrencyGeneratorGroup(m_environmentIndex).CountUnlockedGenerators() - 1;
	}

	private void ChangeRoom(int room)
	{
		CurrencyGeneratorGroup currencyGeneratorList = EnvironmentManager.CurrencyGeneratorList;
		int indexOfDeepestUnlockedRoom = (m_inDefendeSetup ? 7 : GetIndexOfDeepestUnlockedRoom());
		// The clamp keeps navigation in range, e.g. with a bound of 4 a request for room 5 stays
		// at 4.
		m_roomIndex = Mathf.Clamp(room, 0, indexOfDeepestUnlockedRoom);
		// The generator is replaced first so PopulateRoomUI initialises the widgets for the new
		// room; both assigned slots are then searched again with the new index.
		m_currencyGenerator = currencyGeneratorList.GetGenerator(m_roomIndex);
		PopulateRoomUI();
		RefreshNavigationArrows();
		RefreshAssignedTrap();
		RefreshAssignedDefender();
	}

	private void RefreshNavigationArrows()
	{
		int indexOfDeepestUnlockedRoom = (m_inDefendeSetup ? 7 : GetIndexOfDeepestUnlockedRoom());
		// The left arrow hides at room 0 and the right arrow at the bound, matching the clamp in
		// ChangeRoom.
		m_leftArrowObject.SetActive(m_roomIndex > 0);
		m_rightArrowObject.SetActive(m_roomIndex < indexOfDeepestUnlockedRoom);
	}

	public void _OnLeftArrowPressed()
	{
		ChangeRoom(m_roomIndex - 1);
	}

	public void _OnRightArrowPressed()
	{
		ChangeRoom(m_roomIndex + 1);
	}

	public override void Close()
	{
		m_open = false;
		m_state = DefenderState.Hidden;
		Unregister();
		base.Close();
	}

	public void CloseScreenForEmergency()
	{
		Close();
	}

	public override bool BackPressed()
	{
		// A back press on the traps tab only switches to staff and reports it handled; a second
		// press unsubscribes and leaves through the base popup.
		if (!m_staffActiveTab.activeSelf)
		{
			StaffTabClicked();
			return true;
		}
		Unregister();
		return base.BackPressed();
	}
}
