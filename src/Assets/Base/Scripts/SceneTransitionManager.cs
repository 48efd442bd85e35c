/*
 * Drives additive scene loading for three layers of content: full screens, one open section scene
 * at a time, and a stack of popup scenes above it. Initialise copies the inspector lists into
 * lookups, and ShowPopup and ChangeToScreen only find entries after it has run. Every scene load
 * starts in the ChangeScene coroutine, which holds the load-in-progress flag that makes most entry
 * points refuse work until the post-load callback has finished. Pre-load callbacks block input.
 * Post-load callbacks record the new current popup or section, set the UI bars, sorting order and
 * opaque camera settings, then unblock input. Closing removes scenes from the popup stack, takes
 * the current popup from the new top, and restores the UI state of the highest remaining popup or
 * of the section.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Singleton Instance of the SceneTransitionManager that handles all sceen transitions loads and unloads.
/// All Popups have a PopUp type and in order to show one user ShowPopup(...) 
/// </summary>
public sealed class SceneTransitionManager : SingletonInstance<SceneTransitionManager>, IInitialised
{
	/// <summary>
	/// Inspector entry pairing a scene name with a ScreenType; Initialise keeps only the first
	/// entry for each type.
	/// </summary>
	[System.Serializable]
	public class ScreenName
	{
		public string	   Name;
		public ScreenType Type;
	}

	public enum ScreenType
	{
		None,

		Loading,

		Game
	}

	/// <summary>
	/// Used as a minimum canvas sorting order: PostLoadPopup takes Mathf.Max(Sorting, previous
	/// order + offset), so InfrontUiFrame with no previous popup gives Max(50, 0 + 100) = 100.
	/// </summary>
	public enum PopupSort
	{
		BehindUiFrame	=	0,
		InfrontUiFrame	= 50,
	}

	/// <summary>
	/// The numbers do not follow declaration order, and Unity stores serialized enum fields by
	/// their integer value, so renumbering would change what existing inspector entries mean.
	/// ToFlags turns each value into UIStateFlags.
	/// </summary>
	public enum UIState
	{
		DontChange = 0,

		ShowOnlyTopBar = 1,
		ShowOnlyTopBarWallet = 5,
		ShowOnlyTopBarCurrency = 8,
		ShowOnlyTopBarCurrencyNoInteract = 9,

		ShowOnlyBottomBar = 2,

		ShowBothBars = 3,
		ShowNoBars = 4,
        
        ShowTopWalletAndBottomBar = 6,
		ShowTopCurrencyAndBottomBar = 7,
        ShowTopCurrencyAndBottomBarNoInteract = 10,

        ShowTopCurrencyNoWheel = 11,
        ShowTopCurrencyAndBottomBarNoPoison = 12
    }

	/// <summary>
	/// Shared definition for popups and sections. IsOpaque means the environment camera is switched
	/// off and the UI camera clears depth only, for as long as the scene is shown.
	/// </summary>
	[System.Serializable]
	public class PopupName
	{
		public string	  Name;
		public PopupType Type;
		public UIState	 UIState;
		public PopupSort Sorting;
		public bool IsOpaque;
	}

	public enum ShowPopupResult
	{
		Shown,

		FailedToShow
	}

	public enum ShowOrHidePopupResult
	{
		Shown,

		Hidden,

		FailedToShow,

		FailedToHide
	}

	/// <summary>
	/// Step added to the previous popup's sorting order so each newly stacked popup draws above the
	/// one below it.
	/// </summary>
	public static int POPUP_SORTING_OFFSET = 100;

	[SerializeField]
	private List<ScreenName> m_screens										= new List<ScreenName>();
	[SerializeField]
	private List<PopupName> m_popups										= new List<PopupName>();
	[SerializeField]
	private List<PopupName> m_sections									= new List<PopupName>();

	private	PopupType										  m_currentPopupType;
	private	PopupType										  m_currentSectionType;
	private string										  m_currentScreenName;
	private string										  m_previousScreenName;
	private string										  m_currentSectionName;
	private string										  m_currentPopUpName;
	/// <summary>
	/// True from the start of ChangeScene until after its callback; BackPressed, PopPopup,
	/// ShowScene and ChangeToScreen refuse to act while it is set.
	/// </summary>
	private bool										   m_isLoadInProgress;

	/// <summary>
	/// The debug menu scene is kept here and is never pushed onto the popup stack.
	/// </summary>
	private Scene										   m_debugMenu;

	private Dictionary<ScreenType, string>				m_sceneLookup								= new Dictionary<ScreenType, string>();
	private Dictionary<PopupType, PopupName>			  m_popupLookup								= new Dictionary<PopupType, PopupName>();
	private Dictionary<PopupType, PopupName>			  m_sectionLookup							= new Dictionary<PopupType, PopupName>();

	/// <summary>
	/// Open popup scenes with the top popup as the last element; closing always removes from the
	/// end.
	/// </summary>
	private List<Scene>								   m_popUpStack								= new List<Scene>();
	private Popup										 m_currentPopup;
	private Popup										 m_previousPopup;

	private Popup										 m_currentSectionObject;
	private Scene										  m_currentSectionScene;
	private bool										   m_switchingSection;

	/// <summary>
	/// Keeps the last load operation after it finishes, so SceneLoadProgress goes on reporting that
	/// load's final progress.
	/// </summary>
	private AsyncOperation								 m_sceneLoadOperation;

	/// <summary>
	/// Each event starts with an empty delegate, so it can be invoked without a null check.
	/// </summary>
	public event System.Action<PopupType>					   OnPopupClosed								= delegate {};
	public event System.Action<PopupType>					   OnPopupShown									= delegate {};
	public event System.Action<PopupType>					   OnSectionEntered								= delegate {};
	public event System.Action<PopupType>					   OnSectionExited								= delegate {};
	public event System.Action								  OnPreLoadSection								= delegate {};
	public event System.Action								  OnPostLoadSection								= delegate {};

	public bool			IsLoadInProgress	{ get { return m_isLoadInProgress; } }
	public string			CurrentScreenName		{ get { return m_currentScreenName;} }
	public string			PreviousScreen			{ get { return m_previousScreenName;} }

	public Popup			CurrentPopup				{ get { return m_currentPopup;} }
	public Popup			PreviousPopup				{ get { return m_previousPopup;} }
    
	public Popup			CurrentSection				{ get { return m_currentSectionObject;} }
	public bool			IsSwitchingSection		        { get { return m_switchingSection;} }

	/// <summary>
	/// Counts only stacked popups, so an open debug menu or section does not make this true.
	/// </summary>
	public bool			IsPopupVisible	          { get { return m_popUpStack.Count > 0; }}
	public float		SceneLoadProgress       { get { return m_sceneLoadOperation == null ? 0.0f : m_sceneLoadOperation.progress;} }

	/// <summary>
	/// Resolved by a linear name search; a name not in the screen list, such as a popup scene, logs
	/// a warning and yields None.
	/// </summary>
	public ScreenType CurrentScreenType			{ get { return GetScreenTypeByName(m_currentScreenName); }}
	public ScreenType PreviousScreenType	{ get { return GetScreenTypeByName(m_previousScreenName); }}

	public string CurrentPopUpName			{ get { return m_currentPopUpName; }}

	public PopupType CurrentPopupType		    { get { return m_currentPopupType; }}
	public PopupType CurrentSectionType		{ get { return m_currentSectionType; }}
	/// <summary>
	/// An open popup takes precedence over the section underneath it.
	/// </summary>
	public PopupType CurrentPopupOrSectionType	{ get { return m_currentPopupType != PopupType.None ? m_currentPopupType : m_currentSectionType; }}

	/// <summary>
	/// When a type appears twice in a list, the first entry is kept and later ones are only logged.
	/// The currently active scene is then recorded as the current screen.
	/// </summary>
	public void Initialise()
	{
		for (int i = 0; i < m_screens.Count; i++)
		{
			if (!m_sceneLookup.ContainsKey(m_screens[i].Type))
			{
				m_sceneLookup.Add(m_screens[i].Type, m_screens[i].Name);
			}
			else
			{
				DKCLog.Warning("Tried to add scene {0} to {1}.", m_screens[i].Name, m_screens[i].Type);
			}
		}

		for (int i = 0; i < m_popups.Count; i++)
		{
			if (!m_popupLookup.ContainsKey(m_popups[i].Type))
			{
				m_popupLookup.Add(m_popups[i].Type, m_popups[i]);
			}
			else
			{
				DKCLog.Warning("Tried to add popup {0} to {1}.", m_popups[i].Name, m_popups[i].Type);
			}
		}

		for (int i = 0; i < m_sections.Count; i++)
		{
			if (!m_sectionLookup.ContainsKey(m_sections[i].Type))
			{
				m_sectionLookup.Add(m_sections[i].Type, m_sections[i]);
			}
			else
			{
				DKCLog.Warning("Tried to add section {0} to {1}.", m_sections[i].Name, m_sections[i].Type);
			}
		}

		SetFirstScene();
	}

	public void Shutdown()
	{
	}

	//
	// Public Methods
	//
	public void StartExitAppFlow()
	{
		StartCoroutine(ExitApp());
	}

	public void SetFirstScene()
	{
		m_currentScreenName = SceneManager.GetActiveScene().name;
	}

	/// <summary>
	/// Handles back in priority order: nothing while loading, then the top popup's own handler,
	/// then popping the popup, then the section's own handler, then closing the section.
	/// </summary>
	public BackPressedResult BackPressed()
	{
		if (m_isLoadInProgress)
		{
			return BackPressedResult.NotHandled;
		}

		// A popup whose BackPressed returns true has handled the press itself and stays open.
		if (m_currentPopup != null && m_currentPopup.BackPressed())
		{
			return BackPressedResult.ConsumedByCustomHandler;
		}

		if (PopPopup())
		{
			return BackPressedResult.PopupPopped;
		}

		if (m_currentSectionObject != null)
		{
			if (m_currentSectionObject.BackPressed())
			{
				return BackPressedResult.ConsumedByCustomHandler;
			}

			CloseCurrentSection();
			return BackPressedResult.SectionExited;
		}

		return BackPressedResult.NotHandled;
	}

	public bool PopPopup()
	{
		if (m_isLoadInProgress)
		{
			return	false;
		}

		if (m_popUpStack.Count> 0)
		{
			CloseTopPopupAndLoadNextSceneDown();
			return	true;
		}

		return	false;
	}

	/// <summary>
	/// Yields until no load is in progress. If ShowPopup did not start a load, the wait ends at
	/// once, unless another load was already running, in which case it waits for that one.
	/// </summary>
	public IEnumerator LoadPopupAysnc(PopupType type)
	{
		ShowPopup(type);

		yield return	new WaitUntil(() =>
								{
									return	!m_isLoadInProgress;
								} );
	}

    /// <summary>
    /// Shows a Popup based on its type 
    /// </summary>
    /// <param name="type"> The type of the popup you to show </param>
    /// <returns></returns>
	public ShowPopupResult ShowPopup(PopupType type)
	{
		ShowPopupResult		result		= ShowPopupResult.FailedToShow;
		PopupName			popup;
		bool				popupExists	= false;
		bool				isAPopup	= false;
		// Sections are checked first, so a type listed as both a section and a popup is always
		// opened as a section. Shown means the load was started or the scene was already visible,
		// not that loading has finished.
		if (m_sectionLookup.TryGetValue(type, out popup))
		{
			popupExists = true;
		}
		else if (m_popupLookup.TryGetValue(type, out popup))
		{
			popupExists = true;
			isAPopup = true;
		}
		else
		{
			DKCLog.Warning("Tried to open Popup {0} but it doesn't exist.", type);
		}

        // Debug is a special popup that is handled gracefully on another code path
		if ( popupExists && type == PopupType.Debug  )
		{
			// Goes straight to ChangeScene, bypassing ShowScene's checks and the popup stack.
			ShowDebugMenu(popup, PostOpenDebugMenu);
			result = ShowPopupResult.Shown;
		}
		else if ( popupExists )
		{
			if (isAPopup)
			{
				result = ShowScene(popup, PreLoadPopup, PostLoadPopup);
			}
			else
			{
				result = ShowScene(popup, PreLoadSection, PostLoadSection);
			}
		}
		return result;
	}

	/// <summary>
	/// Handles four cases. It fails while a load is running. It succeeds without work when the name
	/// is already the current screen or popup. For a popup already in the stack, it closes down to
	/// that popup and reruns the callbacks without loading. Otherwise it runs the pre-load callback
	/// and starts an additive load.
	/// </summary>
	private ShowPopupResult ShowScene(PopupName definition, System.Action preLoadCallback, System.Action<PopupName, Scene> postLoadCallback)
	{
		if (m_isLoadInProgress)
		{
			return ShowPopupResult.FailedToShow;
		}
		else if (m_currentScreenName == definition.Name || m_currentPopUpName == definition.Name)
		{
			// We are already showing the scene, return success.
			return ShowPopupResult.Shown;
		}
		else if (IsPopupAlreadyInStack(definition.Name) && ClosePopupsUntilSpecificPopupIsFound(definition.Name))
		{
			// If the popup is in the open queue then it will always be the current view if we
			// don't find it something else is going hold on to it and unloading it would be a bad time
			if (preLoadCallback != null)
			{
				preLoadCallback();
			}

			if (postLoadCallback != null)
			{
				// The active scene is the reopened popup's scene here, because
				// ClosePopupsUntilSpecificPopupIsFound ends by activating the next scene down.
				postLoadCallback(definition, SceneManager.GetActiveScene());
			}

			return ShowPopupResult.Shown;
		}
		else
		{
			// Tell the other objects that we are about to change scenes
			if (preLoadCallback != null)
			{
				preLoadCallback();
			}

			// The post-load callback runs inside ChangeScene after the scene is loaded and made
			// active.
			StartCoroutine(ChangeScene<PopupName>(definition.Name, definition, postLoadCallback));
			return ShowPopupResult.Shown;
		}
	}

	private void PreLoadPopup()
	{
		// Blocks input under the PopupLoading flag; PostLoadPopup lifts the same flag, so input
		// stays blocked for the whole load.
		ManagerCollection.Get<InputManager>().DisableSystem(InputBlockFlags.PopupLoading);
	}

	/// <summary>
	/// Makes the loaded scene the top popup, then in order applies UI bars, focus, the shown event,
	/// opaque camera settings and sorting, activates the popup, unfocuses the one below, and
	/// re-enables input.
	/// </summary>
	private void PostLoadPopup(PopupName popupDefinition, Scene activeScene)
	{
		m_previousPopup = m_currentPopup;
		m_currentPopup = GetPopupFromScene(activeScene);
		m_currentPopUpName = activeScene.name;
		m_currentPopupType = popupDefinition.Type;

		// On the reopen path the scene is already in the stack, so it is not added twice.
		if (!IsPopupAlreadyInStack(activeScene.name))
		{
			m_popUpStack.Add(activeScene);
		}

		ToggleUI(popupDefinition.UIState);

		// On the reopen path the current popup can equal the previous one, and then focus is not
		// sent again.
		if (m_currentPopup != null && m_currentPopup != m_previousPopup)
		{
			m_currentPopup.OnPopupFocused();
		}

		OnPopupShown(popupDefinition.Type);

		if (popupDefinition.IsOpaque)
		{
			Cameras.Instance.EnvironmentCamera.enabled = false;
			Cameras.Instance.UICamera.clearFlags = CameraClearFlags.Depth;
		}

		// ChestSummary keeps its own sorting order. For example, a previous popup at 100 with
		// Sorting 0 gives Max(0, 100 + 100) = 200, and CloudConflict would get Max(0, 100 + 10000)
		// = 10100.
		if ((popupDefinition.Type != PopupType.ChestSummary) && CurrentPopup != null)
		{
			int sortOverride = POPUP_SORTING_OFFSET;
			if (popupDefinition.Type == PopupType.CloudConflict)
			{
				//Force this popup to appear above everything
				sortOverride = (POPUP_SORTING_OFFSET * 100);
			}

			int minimumAllowed = (int)popupDefinition.Sorting;
			int oldSort = PreviousPopup != null ? PreviousPopup.PopupCanvas.sortingOrder : 0;
			CurrentPopup.PopupCanvas.sortingOrder = Mathf.Max(minimumAllowed, oldSort + sortOverride);
		}

		if (m_currentPopup != null && m_currentPopup != m_previousPopup)
		{
			// Set the popups GO active after we have changed the sorting order so that
			// we don't get multiple sorting orders showing the old and new ones.
			m_currentPopup.OnPopupLoaded();
		}

		if (m_previousPopup != null)
		{
			m_previousPopup.OnPopupUnfocused();
		}

		ManagerCollection.Get<InputManager>().EnableSystem(InputBlockFlags.PopupLoading);
	}


	private void PreLoadSection()
	{
		// Stays true until the end of PostLoadSection, across the whole section load.
		m_switchingSection = true;
		OnPreLoadSection();

		ManagerCollection.Get<InputManager>().DisableSystem(InputBlockFlags.PopupLoading);

		// All popups should be cleared before we transition to a new section.
		PopAllPopups();

		// If we are already in an open section then close it.
		// Note: This method fires SectionExited(...) which in the end will
		//		 postpone the current UIState to be restore in favour of switching
		//		 to a new UIState. ToggleUI(...) in PostLoadSection(...) will
		//		 change that UIState.
		CloseCurrentSection(false);
	}

	/// <summary>
	/// Records the loaded scene as the open section, applies its UI state and focus, fires the
	/// entered and post-load events, and then unblocks input.
	/// </summary>
	private void PostLoadSection(PopupName popupDefinition, Scene activeScene)
	{
		m_currentSectionScene = activeScene;
		m_currentSectionObject = GetPopupFromScene(activeScene);
		m_currentSectionType = popupDefinition.Type;
		m_currentSectionName = activeScene.name;

		ToggleUI(popupDefinition.UIState);

		if (m_currentSectionObject != null)
		{
			m_currentSectionObject.OnPopupFocused();
		}

		OnSectionEntered(popupDefinition.Type);

		OnPostLoadSection();

		// Cleared only after the events, so their handlers still see IsSwitchingSection as true.
		m_switchingSection = false;

		if (popupDefinition.IsOpaque)
		{
			Cameras.Instance.EnvironmentCamera.enabled = false;
			Cameras.Instance.UICamera.clearFlags = CameraClearFlags.Depth;
		}

		ManagerCollection.Get<InputManager>().EnableSystem(InputBlockFlags.PopupLoading);
	}


	/// <summary>
	/// The int parameter is the placeholder ChangeScene passes through for screen loads. Popup
	/// tracking is reset and the stack list is emptied.
	/// </summary>
	private void PostLoadScene(int unused, Scene activeScene)
	{
		m_currentScreenName = activeScene.name;
		m_currentPopUpName = string.Empty;
		m_currentPopupType = PopupType.None;
		m_popUpStack.Clear();
	}

	/// <summary>
	/// Only sets the debug menu's sorting order to one above the previous popup, e.g. previous 200
	/// and Sorting 50 gives Max(50, 201) = 201. Current-popup tracking is left untouched.
	/// </summary>
	private void PostOpenDebugMenu(PopupName popupDefinition, Scene activeScene)
	{
		m_debugMenu = activeScene;

		Popup popup = GetDebugMenuPopup();
		if (popup != null)
		{
			int minimumAllowed = (int)popupDefinition.Sorting;
			int oldSort = PreviousPopup != null ? PreviousPopup.PopupCanvas.sortingOrder : 0;
			popup.PopupCanvas.sortingOrder = Mathf.Max(minimumAllowed, oldSort + 1);
		}
	}

	public void ToggleUI(UIState state)
	{
		// DontChange, or a missing UserInterfaceManager instance, leaves the bars as they are.
		if (state == UIState.DontChange)
		{
			return;
		}

		UserInterfaceManager userInterfaceManager = SingletonInstance<UserInterfaceManager>.Instance;
		if (userInterfaceManager == null)
		{
			return;
		}

		userInterfaceManager.SetUIState(ToFlags(state));
	}

	/// <summary>
	/// ShowOnlyTopBar and ShowOnlyTopBarCurrency produce the same flags. ShowNoBars, DontChange and
	/// any unlisted value produce None.
	/// </summary>
	private UIStateFlags ToFlags(UIState state)
	{
		UIStateFlags stateFlags = UIStateFlags.None;

		switch (state)
		{
			case UIState.ShowOnlyTopBar:
				stateFlags = UIStateFlags.TopBar | UIStateFlags.Currency;
				break;
			case UIState.ShowOnlyBottomBar:
				stateFlags = UIStateFlags.BottomBar;
				break;
			case UIState.ShowBothBars:
				stateFlags = UIStateFlags.BottomBar | UIStateFlags.TopBar | UIStateFlags.Currency;
				break;
			case UIState.ShowNoBars:
				stateFlags = UIStateFlags.None;
				break;
			case UIState.ShowOnlyTopBarWallet:
				stateFlags = UIStateFlags.TopBar;
				break;
			case UIState.ShowTopWalletAndBottomBar:
				stateFlags = UIStateFlags.TopBar | UIStateFlags.BottomBar;
				break;
			case UIState.ShowTopCurrencyAndBottomBar:
				stateFlags = UIStateFlags.TopBar | UIStateFlags.BottomBar | UIStateFlags.Currency;
				break;
			case UIState.ShowOnlyTopBarCurrency:
				stateFlags = UIStateFlags.TopBar | UIStateFlags.Currency;
				break;
			case UIState.ShowOnlyTopBarCurrencyNoInteract:
				stateFlags = UIStateFlags.Currency;
				break;
			case UIState.ShowTopCurrencyAndBottomBarNoInteract:
				stateFlags = UIStateFlags.BottomBar | UIStateFlags.Currency;
				break;
			case UIState.ShowTopCurrencyNoWheel:
				stateFlags = UIStateFlags.Currency | UIStateFlags.BottomBar | UIStateFlags.CurrencyNoWheel;
				break;
			case UIState.ShowTopCurrencyAndBottomBarNoPoison:
				stateFlags = UIStateFlags.Currency | UIStateFlags.BottomBar | UIStateFlags.CurrencyNoPoison;
				break;
		}

		return stateFlags;
	}

	public void SetUIState(PopupType type)
	{
		ToggleUI(PopupUIState(type));
	}

	/// <summary>
	/// A type with no registered scene is ignored without a warning; otherwise the name overload
	/// decides whether loading starts.
	/// </summary>
	public void ChangeToScreen(ScreenType type, bool unloadResources = false)
	{
		string result = string.Empty;
		if (m_sceneLookup.TryGetValue(type, out result))
		{
			ChangeToScreen(result, unloadResources);
		}
	}

	private ScreenType GetScreenTypeByName(string name)
	{
		for (int i = 0; i < m_screens.Count; i++)
		{
			if (m_screens[i].Name == name)
			{
				return m_screens[i].Type;
			}
		}

		DKCLog.Warning("Could not find ScreenType with name {0}.", name);
		return ScreenType.None;
	}

	/// <summary>
	/// Popups are searched before sections; a null or unknown name gives None.
	/// </summary>
	private PopupType GetPopupTypeByName(string name)
	{
		if( name != null)
		{
			for (int i = 0; i < m_popups.Count; i++)
			{
				if (m_popups[i].Name == name)
				{
					return m_popups[i].Type;
				}
			}

			for (int i = 0; i < m_sections.Count; i++)
			{
				if (m_sections[i].Name == name)
				{
					return m_sections[i].Type;
				}
			}
		}

		return PopupType.None;
	}

	/// <summary>
	/// Popups are closed by their scene name. A section is only closed when it is the one currently
	/// open; anything else logs a warning.
	/// </summary>
	public void ClosePopupOrSection(PopupType type)
	{
		PopupName result;
		if (m_popupLookup.TryGetValue(type, out result))
		{
			ClosePopup(result.Name);
		}
		else
		{
			if (m_currentSectionType == type)
			{
				CloseSection();
			}
			else
			{
				DKCLog.Warning("Tried to close Popup {0} but it doesn't exist.", type);
			}
		}
	}

	/// <summary>
	/// Unknown types fall back to ShowBothBars.
	/// </summary>
	public UIState PopupUIState(PopupType popupType)
	{
		PopupName definition;
		if (m_popupLookup.TryGetValue(popupType, out definition))
		{
			return definition.UIState;
		}
		else if (m_sectionLookup.TryGetValue(popupType, out definition))
		{
			return definition.UIState;
		}

		// have something as a default value
		return UIState.ShowBothBars;
	}

	/// <summary>
	/// Called after the popup has left the stack, so the restored UI state comes from the remaining
	/// popups or the section. The name must resolve to a type in the popup lookup, because the
	/// dictionary indexer is used.
	/// </summary>
	private void PopupClosed(string sceneName)
	{
		PopupType type = GetPopupTypeByName(sceneName);
		OnPopupClosed(type);

		UIState nextUiState = GetPreviousUIState();
		ToggleUI(nextUiState);

		if (m_popupLookup[type].IsOpaque)
		{
			Cameras.Instance.EnvironmentCamera.enabled = true;
			Cameras.Instance.UICamera.clearFlags = CameraClearFlags.Nothing;
		}
	}

	/// <summary>
	/// toggleUI is false when PreLoadSection closes the old section, so the new section's state is
	/// applied only once it is loaded.
	/// </summary>
	private void SectionExited(string sceneName, bool toggleUI)
	{
		PopupType type = GetPopupTypeByName(sceneName);
		OnSectionExited(type);

		if (toggleUI)
		{
			UIState nextUiState = GetPreviousUIState();
			ToggleUI(nextUiState);
		}

		if (m_sectionLookup[type].IsOpaque)
		{
			Cameras.Instance.EnvironmentCamera.enabled = true;
			Cameras.Instance.UICamera.clearFlags = CameraClearFlags.Nothing;
		}
	}

	/// <summary>
	/// Walks the stack from the top and returns the first popup state that is not DontChange.
	/// Failing that, it returns the open section's state, with ShowNoBars while the PvP hub shows
	/// its AttackerPicker page. With no popup or section it returns ShowBothBars.
	/// </summary>
	private UIState GetPreviousUIState()
	{
		for (int i = m_popUpStack.Count - 1; i >= 0; i--)
		{
			for (int j = 0; j < m_popups.Count; j++)
			{
				PopupName definition = m_popups[j];
				if (definition.Name == m_popUpStack[i].name)
				{
					if (definition.UIState != UIState.DontChange)
					{
						return definition.UIState;
					}
				}
			}
		}

		if (m_currentSectionType != PopupType.None)
		{
			if (m_currentSectionType == PopupType.PvPHub)
			{
				PVPHubPopupNew pvpPopup = GetCurrentPopup<PVPHubPopupNew>();
				if (pvpPopup != null && pvpPopup.CurrentPage != null && pvpPopup.CurrentPage.Type == PVPHubPopupNew.PageType.AttackerPicker)
				{
					return UIState.ShowNoBars;
				}
			}
			return m_sectionLookup[m_currentSectionType].UIState;
		}

		return UIState.ShowBothBars;
	}
    
	/// <summary>
	/// Acts as a toggle. Hiding goes through BackPressed, so it acts on whatever is on top: custom
	/// handlers first, then the top popup, then the section. Any other result counts as
	/// FailedToHide.
	/// </summary>
	public ShowOrHidePopupResult ShowOrHidePopup(PopupType type)
	{
		ShowOrHidePopupResult		result		= ShowOrHidePopupResult.FailedToShow;
		if (m_currentSectionType == type || m_currentPopupType == type)
		{
			BackPressedResult backPressedResult = BackPressed();
			if (backPressedResult == BackPressedResult.PopupPopped || backPressedResult == BackPressedResult.SectionExited)
			{
				result = ShowOrHidePopupResult.Hidden;
			}
			else
			{
				result = ShowOrHidePopupResult.FailedToHide;
			}

			if (result == ShowOrHidePopupResult.Hidden)
			{
				// After a successful hide, EnterDungeon fires OnSectionEntered(None) if no popup
				// remains current.
				EnterDungeon();
			}
		}
		else
		{
			ShowPopupResult showResult = ShowPopup(type);
			if (showResult == ShowPopupResult.Shown)
			{
				result = ShowOrHidePopupResult.Shown;
			}
			else
			{
				result = ShowOrHidePopupResult.FailedToShow;
			}
		}
		return	result;
	}

	public void EnterDungeon()
	{
		// If there are no popups open, call the event to enter the dungeon.
		if (m_currentPopup == null)
		{
			OnSectionEntered(PopupType.None);
		}
	}

	/// <summary>
	/// Waits for the load to finish, then for the current popup or section object to report that it
	/// has closed.
	/// </summary>
	public IEnumerator ShowAndWaitOnPopup(PopupType type)
	{
		yield return LoadPopupAysnc(type);

		Popup p = GetCurrentPopup<Popup>();
		yield return p.WaitForClose();
	}

	/// <summary>
	/// Shows the exit confirmation and waits for it to close. On Confirm it refreshes
	/// notifications, saves the profile, yields one frame and then kills the process.
	/// </summary>
	private	IEnumerator	ExitApp( )
	{
		yield return	ShowAndWaitOnPopup( PopupType.ExitConfirmation );

		if( ExitConfirmationPopup.PopupResult == ExitConfirmationPopup.Result.Confirm )
		{
		    ManagerCollection.Get<NotificationsManager>().RefreshNotifications();

			SingletonInstance<Profile>.Instance.SaveAll();
			yield return	null;
			
			Process.GetCurrentProcess().Kill();
		}
	}

	/// <summary>
	/// Matches by scene name anywhere in the stack, not only at the top.
	/// </summary>
	private bool IsPopupAlreadyInStack(string screenName)
	{
		bool result = false;
		for (int i = (m_popUpStack.Count - 1); i >= 0; i--)
		{
			if (m_popUpStack[i].name == screenName)
			{
				result = true;
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Traced with stack [A,B,C] and target A: C is closed, leaving [A,B]; A is now second from the
	/// top, so the loop breaks with true and B is closed, leaving A on top and active. If the
	/// target is already on top with two or more popups, it returns true with nothing closed. If
	/// the target is never found, every popup is closed and it returns false.
	/// </summary>
	private bool ClosePopupsUntilSpecificPopupIsFound(string screenName)
	{
		bool result = false;
		// There needs to be atleast 2 popups open before we try this logic
		while (m_popUpStack.Count > 1)
		{
			if (m_popUpStack[m_popUpStack.Count - 1].name == screenName)
			{
				return true;
			}
			int indexBelowTopPopup = m_popUpStack.Count - 2;
			if (m_popUpStack[indexBelowTopPopup].name == screenName )
			{
				result = true;
				break;
			}
			CloseTopPopup();
		}

		CloseTopPopupAndLoadNextSceneDown();

		return result;
	}

	/// <summary>
	/// Each close fires PopupClosed and a UI restore; the active scene is not changed here.
	/// </summary>
	private void PopAllPopups()
	{
		while(m_popUpStack.Count > 0)
		{
			CloseTopPopup();
		}
	}

	public void ClosePopup( string screenName )
	{
		// The helper leaves the target on top, and CloseTopPopup then removes it too, so [A,B,C]
		// closing A ends empty.
		ClosePopupsUntilSpecificPopupIsFound(screenName);
		CloseTopPopup();
	}

	public void CloseSection()
	{
		CloseCurrentSection();
	}

	public void CloseEverything()
	{
		PopAllPopups();
		CloseCurrentSection();
	}

	/// <summary>
	/// Starts the load directly, without ShowScene's in-progress check, duplicate check or input
	/// blocking.
	/// </summary>
	private void ShowDebugMenu(PopupName definition, System.Action<PopupName, Scene> callback)
	{
		StartCoroutine(ChangeScene<PopupName>(definition.Name, definition, callback));
	}

	public void CloseDebugMenu()
	{
		// The next scene down is activated before the unload, and PopupClosed then restores UI and
		// cameras; the popup stack itself is not changed.
		if (m_debugMenu.isLoaded)
		{
			ActivateNextPopupSceneDownFromTop();
			SceneManager.UnloadSceneAsync(m_debugMenu);

			PopupClosed(m_debugMenu.name);
		}
	}

	public Popup GetDebugMenuPopup()
	{
		return GetPopupFromScene(m_debugMenu);
	}

	/// <summary>
	/// The popup is checked before the section object. When neither is a T, including when both are
	/// null, it logs a warning and returns null.
	/// </summary>
	public T GetCurrentPopup<T>() where T : Popup
	{
		if (m_currentPopup is T)
		{
			return m_currentPopup as T;
		}
		else if (m_currentSectionObject is T)
		{
			return m_currentSectionObject as T;
		}

		DKCLog.Warning("Tried to get Popup of type {0} but it isn't the current Popup", typeof(T).ToString());
		return null;
	}

    /// <summary>
    /// Changes to a screen based on the screens name
    /// Screen are things like Game or Loading
    /// </summary>
    /// <param name="screenName"></param>
    /// <param name="unloadResources"> if true then it will remove resources that are loaded into memory </param>
    /// <returns>if the screen has started to change</returns>
	public bool ChangeToScreen(string screenName, bool unloadResources = false)
	{
		// Returns false when a load is running or the name is already the current screen. True
		// only means the loading coroutine has started.
		if (m_isLoadInProgress || m_currentScreenName == screenName)
		{
			return false;
		}

		if (unloadResources)
		{
			Resources.UnloadUnusedAssets();
		}

		StartCoroutine(ChangeScene<int>(screenName, 0, PostLoadScene));
		return true;
	}

	/// <summary>
	/// Generic so that screen loads can pass a placeholder int while popup and section loads pass
	/// their definition to the callback. Loading is additive, so scenes already open stay loaded.
	/// </summary>
	private IEnumerator ChangeScene<T>(string screenName, T data, System.Action<T, Scene> callback)
	{
		// Updated on every load, including popups and sections, although the current screen name
		// only changes in PostLoadScene.
		m_previousScreenName = m_currentScreenName;
		m_isLoadInProgress = true;

		m_sceneLoadOperation = SceneManager.LoadSceneAsync(screenName, LoadSceneMode.Additive);

		yield return m_sceneLoadOperation;

		Scene activeScene = SceneManager.GetSceneByName(screenName);
		// The new scene becomes the active scene, which ShowScene and
		// ActivateNextPopupSceneDownFromTop later rely on.
		SceneManager.SetActiveScene(activeScene);

		if (callback != null)
		{
			callback(data, activeScene);
		}

		// Cleared only after the callback, so calls made from inside the callback are still
		// refused as loading.
		m_isLoadInProgress = false;
	}

	public void UnloadScreen(string name)
	{
		// Empty names and names that do not match a loaded scene are ignored.
		if (string.IsNullOrEmpty(name) || !SceneManager.GetSceneByName(name).IsValid())
		{
			return;
		}

		SceneManager.UnloadSceneAsync(name);
	}

	/// <summary>
	/// Scans root objects in order and returns the first active root with a Popup. Otherwise it
	/// returns the first inactive one, or null. An unloaded scene logs an error and returns null.
	/// </summary>
	private Popup GetPopupFromScene(Scene newScene)
	{
		if (newScene.isLoaded)
		{
			GameObject[] roots = newScene.GetRootGameObjects();
			Popup fallbackPopup = null;

			for (int i = 0; i < roots.Length; i++)
			{
				GameObject root = roots[i];
				Popup popup = root.GetComponent<Popup>();
				if( popup != null)
				{
                    // Refresh runs on each scanned Popup root that has this component; roots after
                    // the first active Popup are never reached.
                    var anniver = root.GetComponent<AnniversaryOnly>();
                    if(anniver != null)
				    {
				        anniver.Refresh();
                    }
                    if (root.activeInHierarchy) 
					{
						return popup;
					}
					else if (fallbackPopup == null)
					{
						fallbackPopup = popup;
					}
				}
			}

			return fallbackPopup;
		}
		else
		{
			DKCLog.Error("Tried to get main script for Popup {0} but the scene isn't loaded", newScene.name);
		}
		return	null;
	}

	private void CloseTopPopupAndLoadNextSceneDown()
	{
		// Must run before CloseTopPopup, because it reads the entry second from the top, which
		// exists only while the top is still in the stack.
		Scene nextSceneDown = ActivateNextPopupSceneDownFromTop();
		CloseTopPopup();

		// Update the popup references
		if (m_currentPopup != null && m_currentPopup != m_previousPopup)
		{
			m_currentPopup.OnPopupFocused();
		}
		else if (m_currentSectionObject != null)
		{
			m_currentSectionObject.OnPopupFocused();
		}

		// Notifies the scene that is now underneath, whether a popup, a section or the screen.
		SendSceneRegainedFocusMessage(nextSceneDown);
	}

	/// <summary>
	/// With two or more popups, the one below the top becomes current. Otherwise popup tracking is
	/// cleared and the section scene is used, or the screen if no section name is set. The result
	/// is made active only if it is loaded.
	/// </summary>
	private Scene ActivateNextPopupSceneDownFromTop()
	{
		Scene result;
		// If there are enough popups open then set the next one down
		if (m_popUpStack.Count > 1)
		{
			result = m_popUpStack[m_popUpStack.Count - 2];
			m_currentPopUpName = result.name;
			m_currentPopupType = !string.IsNullOrEmpty(m_currentPopUpName) ? GetPopupTypeByName(m_currentPopUpName) : PopupType.None;
		}
		else // If we are closing the last popup then we need the open section information
		{
			m_currentPopUpName = string.Empty;
			m_currentPopupType = !string.IsNullOrEmpty(m_currentPopUpName) ? GetPopupTypeByName(m_currentPopUpName) : PopupType.None;
			string sectionName = !string.IsNullOrEmpty(m_currentSectionName) ? m_currentSectionName : m_currentScreenName;
			result = SceneManager.GetSceneByName(sectionName);
		}

		if (result.isLoaded)
		{
			SceneManager.SetActiveScene(result);
		}

		return result;
	}

	/// <summary>
	/// For example, [A,B] becomes [A]: B's scene unload starts, A's Popup becomes current and B's
	/// becomes previous. The active scene is not changed here.
	/// </summary>
	private void CloseTopPopup()
	{
		if (m_popUpStack.Count == 0)
		{
			return;
		}

		Scene popupScene = m_popUpStack[m_popUpStack.Count - 1];
		string sceneName = popupScene.name;

		// Unload the scene then let it fire it's callback to close the popup
		SceneManager.UnloadSceneAsync(popupScene);

		m_popUpStack.RemoveAt(m_popUpStack.Count - 1);
		m_previousPopup = m_currentPopup;

		// Set the current values based on what we have open now
		if (m_popUpStack.Count > 0)
		{
			Scene scene = m_popUpStack[m_popUpStack.Count - 1];
			m_currentPopup = GetPopupFromScene(scene);
			m_currentPopUpName = scene.name;
			m_currentPopupType = !string.IsNullOrEmpty(m_currentPopUpName) ? GetPopupTypeByName(m_currentPopUpName) : PopupType.None;
		}
		else
		{
			m_currentPopUpName = string.Empty;
			m_currentPopupType = PopupType.None;
			m_currentPopup = null;
		}

		// If we are closing the last popup then we need to refresh the UIState
		// We will pick the uiState based on the section that we are running under
		PopupClosed(sceneName);
	}


	private void CloseCurrentSection(bool toggleUI = true)
	{
		// No-op when no section scene is loaded.
		if (m_currentSectionScene.isLoaded)
		{
			string sceneName = m_currentSectionScene.name;
			SceneManager.UnloadSceneAsync(m_currentSectionScene);

			// The section fields are reset before SectionExited, so GetPreviousUIState no longer
			// sees a section and uses the popups or ShowBothBars.
			m_currentSectionScene = new Scene();
			m_currentSectionObject = null;
			m_currentSectionType = PopupType.None;
			m_currentSectionName = string.Empty;

			SectionExited(sceneName, toggleUI);

			if (!string.IsNullOrEmpty(m_currentScreenName))
			{
				SceneManager.SetActiveScene(SceneManager.GetSceneByName(m_currentScreenName));
			}
		}
	}

	/// <summary>
	/// SendMessage reaches the components on each root object, not its children;
	/// DontRequireReceiver avoids an error when nothing handles it.
	/// </summary>
	private void SendSceneRegainedFocusMessage(Scene scene)
	{
		if (!scene.isLoaded)
		{
			return;
		}

		GameObject[] rootGameObjects = scene.GetRootGameObjects();
		for (int i = 0; i < rootGameObjects.Length; i++)
		{
			rootGameObjects[i].SendMessage("OnSceneRegainedFocus", SendMessageOptions.DontRequireReceiver);
		}
	}
}
