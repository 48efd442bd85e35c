/*
 * Drives a purchased room's UI. Initialise hands the generator to the timer, info, defender and
 * upgrade-animation widgets, syncs them to the current level and rarity, tags the purchase button
 * as a tutorial target and subscribes to environment, multiplier and trophy events. Each frame,
 * Update hides defender status during PvP defense setup. In the player's own dungeon it toggles
 * timers, portrait selection and the purchase button depending on whether raiders have reached
 * this room in the current raid. Defender selection loads a popup asynchronously, and the purchase
 * button stays hidden while that popup is selecting.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Clicker.Core;
using Clicker.Core.Raids;
using Assets.Shared;
using MelriLor;

[System.Serializable]
public class RoomUIPurchasedState : RoomUIState
{
	[Header("Room UI Components")]
	[SerializeField] private RoomUITimer m_timerUI;
	[SerializeField] private RoomUIInfo m_roomInfoUI;
	[SerializeField] private RoomUIDefenderStatus m_defenderUI;
	[SerializeField] private GameObject m_defenderSelectContainer;
	[SerializeField] private RoomUpgradeAnim m_upgradeAnim;

	private DefenderSelection m_selectionScreen;

	private bool m_shouldShow = false;
	/// <summary>
	/// Guards Register and Unregister so each handler is attached at most once.
	/// </summary>
	private bool m_isRegistered;
	
	public RoomUIDefenderStatus DefenderUI
	{
		get { return m_defenderUI; }
	}

#region RoomUIState Methods

	public override void Initialise(CurrencyGenerator generator)
	{
		base.Initialise(generator);

		m_defenderUI.Unregister();

		m_timerUI.Initialise(generator);
		m_roomInfoUI.Initialise(generator);
		m_defenderUI.Initialise(generator);
		m_upgradeAnim.Initialise(generator);

		// Passing the current count and level as both old and new reuses the level-up handlers to
		// sync the widgets with the generator's present state.
		OnRoomLeveledUp(generator.Count, generator.Count);
		OnRoomRarityLeveledUp(generator.CurrentLevel, generator.CurrentLevel);

		m_timerUI.Refresh();
		m_roomInfoUI.Refresh();
		m_defenderUI.Refresh();

		m_purchaseButton.gameObject.RequireComponent<TutorialVisualTarget>().SetTargetId("room_" + generator.Index + "_upgrade");

		// Unregister then Register leaves exactly one subscription per event even when Initialise
		// runs again for a new generator.
		Unregister();
		Register();
	}

	private void Register()
	{
		if (m_isRegistered == false)
		{
			SingletonInstance<EnvironmentManager>.Instance.OnEnvironmentIndexChanged += OnEnvironmentChanged;
			ManagerCollection.Get<CurrencyGeneratorManager>().OnMultipliersChanged += OnMultipliersChanged;
			ManagerCollection.Get<TrophyManager>().OnTrophyEarned += OnTrophyEarned;
            m_isRegistered = true;
        }
	}

	private void Unregister()
	{
		if(m_isRegistered)
		{
			SingletonInstance<EnvironmentManager>.Instance.OnEnvironmentIndexChanged -= OnEnvironmentChanged;
			ManagerCollection.Get<CurrencyGeneratorManager>().OnMultipliersChanged -= OnMultipliersChanged;
			ManagerCollection.Get<TrophyManager>().OnTrophyEarned -= OnTrophyEarned;
            m_isRegistered = false;
        }
	}

	public void OnEnvironmentChanged()
	{
		// Changing environment closes any open defender-selection popup and restores the purchase
		// button.
		StopSelectingDefender();
	}

	public void OnRoomLeveledUp( int oldCount, int newCount )
	{
		m_timerUI.Refresh();
		m_roomInfoUI.RefreshLevel();
		m_upgradeAnim.CheckUpgrade();

		RefreshPriceOnPurchaseButton();
	}

	public void OnRoomRarityLeveledUp( CurrencyGeneratorLevelDefinition oldLevel, CurrencyGeneratorLevelDefinition newLevel )
	{
		m_roomInfoUI.RefreshRarity();
	}

	private void OnTrophyEarned(CurrencyGeneratorGroup generatorGroup, CurrencyGeneratorRarity rarity, CurrencyGeneratorRarity lowestRarity) {
		// Only rooms belonging to the group that earned the trophy refresh their timer.
		if(m_generator.List == generatorGroup) {
			m_timerUI.Refresh();
		}
	}

	private void OnMultipliersChanged()
    {
		m_timerUI.Refresh();
	}
	
	protected override void Update()
	{
		bool inPvp = ManagerCollection.Get<CharacterManager>().InPvPDefenseSetup;
		if( inPvp )
		{
			m_defenderUI.Hide();
		}
		else
		{
			m_defenderUI.Show();
		}

		// During PvP defense setup the ShouldUpdate gate is skipped, so the layout below is
		// applied even outside the player's own dungeon.
		if( !inPvp )
		{
			if( ShouldUpdate() == false )
			{
				return;
			}
		}
		
		base.Update();
		
		// This branch is reached only during PvP setup: timers and the purchase button are hidden,
		// while portrait selection is on and level text is off.
		if (EnvironmentManager.IsInOwnDungeon == false)
        {
			//if not in own dungeon, disable timers
			m_timerUI.EnableUI(false);
			m_defenderUI.EnablePortraitSelect( inPvp );
			m_purchaseButtonContainer.SetActive(false);
			m_roomInfoUI.SetLevelVisibility(!inPvp);
		}
		else
		{
			m_roomInfoUI.SetLevelVisibility(true);

			// Once raiders have reached this room, it is locked: no timer, no portrait selection
			// and no purchase, and any open selection screen is force-closed.
			if ( HasBeenVisitedByRaidersInCurrentRaid() )
			{
				m_timerUI.EnableUI( false );
				
				m_defenderUI.EnablePortraitSelect( false );
				m_defenderUI.SetHasBeenVisitedByRaidState(true);
				m_purchaseButtonContainer.SetActive( false );

				if (m_selectionScreen != null)
				{
					m_selectionScreen.CloseScreenForEmergency();
				}
				
			}
			else
			{
				m_timerUI.EnableUI( true );
				m_defenderUI.EnablePortraitSelect( true );
				m_defenderUI.SetHasBeenVisitedByRaidState(false);

				// The purchase button shows only when there is no selection screen or it is not
				// currently selecting.
				m_purchaseButtonContainer.SetActive( m_selectionScreen == null ||
					( m_selectionScreen != null && m_selectionScreen.IsSelecting() == false ) );
			}
		}
	}

	public bool HasBeenVisitedByRaidersInCurrentRaid()
	{
		if( EnvironmentManager.IsInOwnDungeon == false )
		{
			return false;
		}

		Raid raid = ManagerCollection.Get<RaidManager>().GetRaidInEnvironment( EnvironmentManager.CurrentEnvironmentIndex );
		
		// Rooms at or before the raid's reached index count as visited, for example
		// RoomIndexReached 3 marks rooms 0 to 3.
		if( RaidManager.IsActive( raid ) && raid.RoomIndexReached >= m_generator.Index )
		{
			return true;
		}

		return false;
	}

	#endregion

	#region Additional Methods

	/// <summary>
	/// Lerps the camera to the room and waits for the popup to load. If no DefenderSelection popup
	/// results, it stops without hiding the purchase button.
	/// </summary>
	public IEnumerator SelectDefenderCoroutine()
	{
		{
			SingletonInstance<EnvironmentManager>.Instance.LerpToRoom(m_generator.Index);
			SceneTransitionManager sceneManager = ManagerCollection.Get<SceneTransitionManager>();
			yield return StartCoroutine(sceneManager.LoadPopupAysnc(PopupType.DefenderSelect));
			m_selectionScreen = sceneManager.GetCurrentPopup<DefenderSelection>();

			if (m_selectionScreen == null) {
				yield break;
			}
		}
		
		if(m_selectionScreen != null )
		{
			m_selectionScreen.Initialize( EnvironmentManager.CurrentEnvironmentIndex, m_generator );
			m_selectionScreen.OpenSelection();
		}

		m_purchaseButtonContainer.SetActive(false);
	}

	public void RefreshDefenderUI()
	{
		m_defenderUI.Refresh();
	}

	public void StartDefenderSelection()
	{
		// Selection is refused once raiders have reached the room.
		if (HasBeenVisitedByRaidersInCurrentRaid())
		{
			return;
		}

		StartCoroutine( SelectDefenderCoroutine() );
	}

	public void StopSelectingDefender()
	{
		if (m_selectionScreen != null )
		{
			m_selectionScreen.Close();
			m_purchaseButtonContainer.SetActive(true);
		}
	}

	public bool IsSelectingDefender()
	{
		// True only while a popup exists and reports that it is selecting.
		return m_selectionScreen != null && m_selectionScreen.IsSelecting();
	}

	#endregion
}
