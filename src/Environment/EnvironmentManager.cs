/*
 * Singleton that owns the current dungeon environment and the vertical auto-scroll between its
 * rooms. Initialise builds the rooms, initialises the UI and raid helpers, selects environment 0,
 * and measures room positions into a table that maps room indices to normalized scroll positions.
 * ChangeEnvironment rebuilds through EnvironmentConstructor and raises OnEnvironmentIndexChanged.
 * PvP raids and defense setup swap in a temporary environment and later restore the local one.
 * LerpToRoom and SmoothToRoom block scroll input and let Update move the scroll rect until it
 * reaches the target.
 */
using System;
using UnityEngine;
using AppServer;

[RequireComponent(typeof(EnvironmentConstructor))]
public class EnvironmentManager : SingletonInstance<EnvironmentManager>, IInitialised, IProfileDelegate
{
	private enum AutoScrollType
	{
        NotScrolling,
        Spring,
        ConstantSpeed,
        SmoothFixedTime
	}
  
	[SerializeField]
	private EnvironmentPresent m_environmentPresent;
	[SerializeField]
	private EnvironmentUI m_ui;
	[SerializeField]
	private EnvironmentRaidManager m_environmentRaidManager;
	[SerializeField]
	private RaidTimerButton m_raidTimerButton;
	[SerializeField]
	private EnvironmentFloor m_topEnvironmentFloor;
	[SerializeField]
	private RaiderUIManager m_raiderUIManager;
	[SerializeField]
	private AudioProducer m_environmentSound;

	public Action OnEnvironmentIndexChanged;

    private RoomCollection m_rooms;
	private EnvironmentConstructor m_constructor;
	private SproingyScrollRect m_scrollRect;
	private EnvironmentManager.AutoScrollType m_autoScrollType;
	
	private float m_targetVerticalScrollPos;
	private float m_startVerticalScrollPos;

	/// <summary>
	/// Cumulative depth per scroll stop. Element 0 is the top and always 0, element i is derived
	/// from the position of room i-1, and the last element is the full depth used for normalizing.
	/// </summary>
	private float[] m_adjustedRoomHeights;

	private CameraScroll m_cameraScroll;
	private float m_lerpSpeed;
	private float m_scrollTimeElapsed;

	/// <summary>
	/// -1 means nothing has been built yet, so the first ChangeEnvironment(0) always rebuilds.
	/// </summary>
	private int m_currentEnvironmentIndex = -1;

	private EnvironmentContext m_context = new EnvironmentContext();
    
	private bool m_isInitialised;
	
	/// <summary>
	/// Environment to go back to after a temporary environment, or -1 when none has been recorded.
	/// </summary>
	private int m_localEnvironmentIndex = -1;
	/// <summary>
	/// Index of the temporary PvP environment, or -1 while in the player's own dungeon. While it is
	/// set, ChangeEnvironment accepts only this index.
	/// </summary>
	private int m_pvpRaidEnvironmentIndex = -1;
    
	private float m_defaultSpringScrollSpeed = 7.5f;

    /// <summary>
    /// Stays -1 until StorePosition runs.
    /// </summary>
    private float m_lastPosition = -1;

	#region Object Properties
	
	public static EnvironmentContext Context
	{
		get
		{
			return s_instance.m_context;
		}
	}

	public static EnvironmentUI UI
	{
		get
		{
			return s_instance.m_ui;
		}
	}

	public static RoomCollection Rooms
	{
		get
		{
			return s_instance.m_rooms;
		}
	}
    
	public static EnvironmentRaidManager EnvironmentRaidManager
	{
		get
		{
			return s_instance.m_environmentRaidManager;
		}
	}

	public static EnvironmentPresent EnvironmentPresent
	{
		get
		{
			return s_instance.m_environmentPresent;
		}
	}
	
	public static RaiderUIManager RaiderUIManager
	{
		get
		{
			return s_instance.m_raiderUIManager;
		}
	}

	public static AudioProducer TopSoundController
	{
		get
		{
			return s_instance.m_environmentSound;
		}
	}

	public static RaidTimerButton RaidTimer
	{
		get
		{
			return s_instance.m_raidTimerButton;
		}
	}

	public static int CurrentEnvironmentIndex
	{
		get
		{
			return s_instance.m_currentEnvironmentIndex;
		}
	}

	public static bool IsInitialised
	{
		get
		{
			return s_instance.m_isInitialised;
		}
	}

    public static bool IsInOwnDungeon
    {
        get
        {
            // False when no instance exists, and also while a temporary environment is active.
            return s_instance != null ? s_instance.m_pvpRaidEnvironmentIndex == -1 : false;
        }
    }

	public static int PvPDefenseLocationIndex
	{
		get
		{
		    return ManagerCollection.Get<LifetimeStats>().HighestOwnedEnvironment;
		}
	}

    /// <summary>
    /// Negative room indices map to the top environment floor. All others are looked up in the room
    /// collection.
    /// </summary>
    public static IFloor GetFloor(int roomIndex)
    {
        if (roomIndex < 0)
        {
            return Instance.m_topEnvironmentFloor;
        }

        return Instance.m_rooms.GetRoom(roomIndex);
    }

    /// <summary>
    /// Follows the current index, so during a temporary environment it returns that environment's
    /// group.
    /// </summary>
    public static Clicker.Core.CurrencyGeneratorGroup CurrencyGeneratorList
	{
		get
		{
			return Clicker.Core.CurrencyGeneratorManager.Instance.GetCurrencyGeneratorGroup(CurrentEnvironmentIndex);
		}
	}

	public bool IsLerping
	{
		get
		{
            return !(m_autoScrollType == EnvironmentManager.AutoScrollType.NotScrolling);
		}
	}

	public void SetScrollEnabled(bool enabled)
	{
		m_scrollRect.CanScroll = enabled;
	}
	
	public float LerpSpeed
	{
		get
		{
			return m_lerpSpeed;
		}
		set
		{
			m_lerpSpeed = value;
		}
	}

	public SproingyScrollRect ScrollRect
	{
		get
		{
			return m_scrollRect;
		}
	}
    
	#endregion

	#region IInitialised

    public void Initialise()
	{
		m_context.Initialise();

        ManagerCollection.Get<PrestigeManager>().OnPrestigeVisualPass += OnPrestige;

		// Rooms are built before the sub-managers initialise and before ChangeEnvironment(0).
		// Their positions are read further down, so this order must hold.
		m_constructor = GetComponent<EnvironmentConstructor>();
        m_rooms = GetComponentInChildren<RoomCollection>();
        m_constructor.BuildRooms();

        m_ui.Initialise();
		m_environmentRaidManager.Initialise();
		m_raiderUIManager.Initialise();
		m_raidTimerButton.Initialise();

		m_scrollRect = transform.GetComponentInParent<SproingyScrollRect>();
		m_lerpSpeed = m_defaultSpringScrollSpeed;

		ChangeEnvironment(0);

        // One slot per generator room plus one for the top.
        int adjustedRoomHeightsCount = ManagerCollection.Get<Clicker.Core.CurrencyGeneratorManager>().MaxGeneratorsPerGroup + 1;
        float[] rawNormalizedRoomHeights = new float[adjustedRoomHeightsCount];
		m_adjustedRoomHeights = new float[adjustedRoomHeightsCount];

		m_cameraScroll = transform.GetComponentInParent<CameraScroll>();

		float minOffset = m_cameraScroll.MinYOffset();
		float maxOffset = m_cameraScroll.MaxYOffset();

		rawNormalizedRoomHeights[0] = maxOffset;
		for (int i = 1; i < rawNormalizedRoomHeights.Length; ++i)
		{
			rawNormalizedRoomHeights[i] = Mathf.Clamp(m_rooms.GetRoom(i-1).transform.position.y, minOffset, maxOffset);
		}

		// Example: maxOffset 2, minOffset -8 and room y positions 0, -5, -12 give raw values 2, 0,
		// -5, -8 (the last one clamped) and adjusted heights 0, 2, 7, 10. Raw element 0 is not
		// read by this loop.
		m_adjustedRoomHeights[0] = 0f;
		for (int i = 1; i < m_adjustedRoomHeights.Length; ++i)
		{
			m_adjustedRoomHeights[i] = Mathf.Abs(rawNormalizedRoomHeights[i]) + maxOffset;
		}
		
		m_isInitialised = true;
		
        // Starts at 0.1 and eases to the top position (1, for room -1) over 0.2 seconds.
        m_scrollRect.verticalNormalizedPosition = 0.1f;
		SmoothToRoom(-1, 0.2f);
	}

    public void Shutdown()
	{
		m_context.Shutdown();
		m_environmentRaidManager.Shutdown();
		m_raiderUIManager.Shutdown();
		m_raidTimerButton.Shutdown();

        ManagerCollection.Get<PrestigeManager>().OnPrestigeVisualPass -= OnPrestige;
	}

	private void OnPrestige()
	{
		// Clearing the index forces environment 0 to rebuild even if it is already current. The
		// view then jumps to the top and scroll input is enabled again.
		m_currentEnvironmentIndex = -1;
		ChangeEnvironment(0);
        JumpToRoom(-1);
	}
	#endregion

	public bool ChangeEnvironment(int newIndex)
	{
		bool hasChanged = false;
		// While a temporary environment is active, any other index returns false without
		// rebuilding.
		if (m_pvpRaidEnvironmentIndex == -1 || newIndex == m_pvpRaidEnvironmentIndex)
		{
			if (m_currentEnvironmentIndex != newIndex )
			{
				m_currentEnvironmentIndex = newIndex;
				
				m_constructor.BuildEnvironment(m_currentEnvironmentIndex);
				
				hasChanged = true;

				if (OnEnvironmentIndexChanged != null)
				{
					OnEnvironmentIndexChanged();
				}
			}
		}
		return hasChanged;
	}
	
	public bool LoadRemoteDungeon(UserState opponentState, PvPRaidSetup raidSetup)
	{
		// Returns false and changes nothing when the setup's index is outside the generator
		// groups.
		if (ChangeToTempEnvironment(raidSetup.EnvironmentIndex))
		{
            m_rooms.GoingToPvP();
			return true;
		}
		return false;
	}
	
	public void RestoreLocalDungeon()
	{
        m_rooms.ReturningFromPvP();
		ReturnFromTempEnvironment();
	}
	
	public void EnterPvPDefenseSetup()
	{
		if (ChangeToTempEnvironment(PvPDefenseLocationIndex))
		{
            m_rooms.EnteringDefenseSetup();
		}
	}
	
	public void ExitPvPDefenseSetup()
	{
        m_rooms.ExitingDefenseSetup();
		ReturnFromTempEnvironment();
	}
	
	private bool ChangeToTempEnvironment(int environmentIndex)
	{
		Clicker.Core.CurrencyGeneratorManager gm = ManagerCollection.Get<Clicker.Core.CurrencyGeneratorManager>();
		if (environmentIndex >= 0 && environmentIndex < gm.MaxGeneratorGroups)
		{
			// Raid state is cleaned and the local index is remembered before switching, so
			// ReturnFromTempEnvironment can go back to it.
			m_environmentRaidManager.CleanUpForPvP(environmentIndex);
			
			m_pvpRaidEnvironmentIndex = environmentIndex;
			m_localEnvironmentIndex = m_currentEnvironmentIndex;

			bool changedEnvironment = ChangeEnvironment(environmentIndex);
			// When the temporary index is already current no rebuild happens, but listeners are
			// still notified. A listener exception is logged rather than stopping the switch.
			if (!changedEnvironment)
			{
				if (OnEnvironmentIndexChanged != null)
				{
					try
					{
						OnEnvironmentIndexChanged();
					}
					catch (Exception e)
					{
						Debug.LogException(e);
					}
				}
			}
		}
		else
		{
			return false;
		}
		return true;
	}
	
	private void ReturnFromTempEnvironment()
	{
		m_environmentRaidManager.CleanUpForPvP(m_pvpRaidEnvironmentIndex);
		// Cleared before ChangeEnvironment, which would otherwise reject the local index.
		m_pvpRaidEnvironmentIndex = -1;
		
		// If no local index was recorded, the current one is kept.
		if (m_localEnvironmentIndex == -1)
			m_localEnvironmentIndex = m_currentEnvironmentIndex;

        bool changedEnvironment = ChangeEnvironment(m_localEnvironmentIndex);
		if (!changedEnvironment)
		{
			if (OnEnvironmentIndexChanged != null)
			{
				try
				{
					OnEnvironmentIndexChanged();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}
	}
    
	/// <summary>
	/// On each frame of an auto-scroll, moves the scroll rect according to the active mode. It
	/// finishes once within 0.001 of the target, then snaps to it and enables scroll input again.
	/// </summary>
	private void Update()
	{
		if (m_autoScrollType != AutoScrollType.NotScrolling)
		{
			m_scrollTimeElapsed += Time.deltaTime;

			float newPosition = -1f;

			switch (m_autoScrollType)
			{
				case AutoScrollType.Spring:
					// Covers the fraction m_lerpSpeed * deltaTime of the remaining distance, so it
					// slows near the target. At speed 7.5 and 60 fps it closes about 12.5% of the
					// gap per frame.
					newPosition = Mathf.Lerp(m_scrollRect.verticalNormalizedPosition, m_targetVerticalScrollPos, m_lerpSpeed * Time.deltaTime);
					break;
				case AutoScrollType.ConstantSpeed:
					float frameLerpSpeed = m_lerpSpeed * Time.deltaTime;
					// Moves by m_lerpSpeed * deltaTime per frame, clamped between 0 and the
					// target.
					newPosition = Mathf.Clamp(m_scrollRect.verticalNormalizedPosition + frameLerpSpeed, 0, m_targetVerticalScrollPos);
					break;
				case AutoScrollType.SmoothFixedTime:
					// Here m_lerpSpeed holds the duration in seconds. Mathf.SmoothStep clamps t,
					// so the target is reached once that time has passed.
					float t = m_scrollTimeElapsed / m_lerpSpeed;
					newPosition = Mathf.SmoothStep(m_startVerticalScrollPos, m_targetVerticalScrollPos, t);
					break;
			}

			m_scrollRect.verticalNormalizedPosition = newPosition;

			float delta = Mathf.Abs(m_scrollRect.verticalNormalizedPosition - m_targetVerticalScrollPos);
			
			if (delta < 0.001f)
			{
				InputManager im = ManagerCollection.Get<InputManager>();
				im.EnableSystem(InputBlockFlags.EnvironmentScroll);
				
                m_scrollRect.verticalNormalizedPosition = m_targetVerticalScrollPos;
				m_autoScrollType = AutoScrollType.NotScrolling;
				m_scrollTimeElapsed = 0;
			}
		}
	}

    public void LerpToRoom(int roomIndex)
	{
		LerpToRoom(roomIndex, m_defaultSpringScrollSpeed);
	}
	
	/// <summary>
	/// Blocks manual environment scrolling until Update reaches the target. The speed stays in
	/// m_lerpSpeed, where LerpSpeed can read it later.
	/// </summary>
	public void LerpToRoom(int roomIndex, float lerpSpeed)
	{
		InputManager im = ManagerCollection.Get<InputManager>();
		im.DisableSystem(InputBlockFlags.EnvironmentScroll);
		
		m_targetVerticalScrollPos = CalculateTargetNormalizedPosition(roomIndex);
		m_autoScrollType = AutoScrollType.Spring;
		m_lerpSpeed = lerpSpeed;
		m_scrollTimeElapsed = 0f;
	}

	public void SmoothToRoom(int roomIndex, float period)
	{
		InputManager im = ManagerCollection.Get<InputManager>();
		im.DisableSystem(InputBlockFlags.EnvironmentScroll);
		
		m_targetVerticalScrollPos = CalculateTargetNormalizedPosition(roomIndex);
		m_autoScrollType = AutoScrollType.SmoothFixedTime;
		// The period shares m_lerpSpeed with the spring speed, so while this mode runs LerpSpeed
		// reads a duration.
		m_lerpSpeed = period;
		m_scrollTimeElapsed = 0f;
		m_startVerticalScrollPos = m_scrollRect.verticalNormalizedPosition;
	}
	
	public float CalculateTargetNormalizedPosition( int roomIndex )
	{
		// Indices are clamped from -1 (top) to the last room. The result is 1 minus the stop's
		// share of the full depth. With heights 0, 2, 7, 10, room -1 gives 1, room 1 gives 1 -
		// 7/10 = 0.3, and the last room gives 0.
		roomIndex = Mathf.Clamp( roomIndex, -1, (m_adjustedRoomHeights.Length - 2) );
		
		return 1f - (m_adjustedRoomHeights[roomIndex + 1] / m_adjustedRoomHeights[m_adjustedRoomHeights.Length - 1]);
	}

    public void StorePosition()
    {
        m_lastPosition = m_scrollRect.verticalNormalizedPosition;
    }

    /// <summary>
    /// Snaps to the stored position and cancels any auto-scroll in progress.
    /// </summary>
    public void RestorePosition()
    {
        m_targetVerticalScrollPos = m_lastPosition;

        // Force the transition
        m_scrollRect.verticalNormalizedPosition = m_lastPosition;

        // Kill it
        m_autoScrollType = AutoScrollType.NotScrolling;
    }

    public void JumpToRoom(int roomIndex)
	{
		// Snaps without animation and releases the scroll input block that the lerp methods set.
		m_targetVerticalScrollPos = CalculateTargetNormalizedPosition(roomIndex);

        // Jump to destination
        m_scrollRect.verticalNormalizedPosition = m_targetVerticalScrollPos;

		InputManager im = ManagerCollection.Get<InputManager>();
		im.EnableSystem(InputBlockFlags.EnvironmentScroll);

        m_autoScrollType = AutoScrollType.NotScrolling;
	}
	
	/// <summary>
	/// Turns the scroll position into a depth (1 - position) and scans the bands between
	/// consecutive heights. On a shared boundary the later band wins. With heights 0, 2, 7, 10 and
	/// position 0.5, the depth 0.5 falls in the 0.2 to 0.7 band, so room 1 is returned. At position
	/// 1 the result is room 0, and a depth outside 0 to 1 gives -1.
	/// </summary>
	public int DetermineBottomMostVisibleRoomIndex()
	{
		int index = -1;
		float normalizedVerticalPosition = m_scrollRect.verticalNormalizedPosition;
		float normalizedMaximumHeight = m_adjustedRoomHeights[m_adjustedRoomHeights.Length - 1];

		float roomMinNormalizedHeight = 0;
		float roomMaxNormalizedHeight = 0;

		for (int i = 0; i < m_adjustedRoomHeights.Length; ++i)
		{
			roomMaxNormalizedHeight = m_adjustedRoomHeights[i] / normalizedMaximumHeight;

			if ( 1 - normalizedVerticalPosition >= roomMinNormalizedHeight &&
			     1 - normalizedVerticalPosition <= roomMaxNormalizedHeight)
			{
				index = i - 1;
			}
			roomMinNormalizedHeight = roomMaxNormalizedHeight;
		}
		
		return index;
	}

	#region IProfileDelegate
	public string Id 
	{
		get
		{
			return GetType().Name;
		}
	}
	
	public void SaveProfile()
	{
		m_context.SaveProfile();
	}
	
	/// <summary>
	/// Only the context holds saved state; this manager's own fields are not persisted.
	/// </summary>
	public void LoadProfile()
	{
		m_context.LoadProfile();
	}
	
	public void PostLoadProfile()
	{
		// Listeners are notified only after the context has settled its multi-buy stage.
		m_context.PostLoadProfile();

		if (OnEnvironmentIndexChanged != null)
		{
			OnEnvironmentIndexChanged();
		}
    }
	#endregion
}
