/// <summary>
/// Holds the shared state of a raid: the raiding party, the environment, the state, the win
/// condition and the furthest room reached. Subclasses supply the PvP flag, the attacker flag, the
/// per-frame Update and the victory test. BeginBasic must run before the party-based members,
/// because they dereference m_raidingParty. A raid is finished on victory or when no raiders are
/// left alive. QuickVictory works out the room reached and plays the winners' victory animation;
/// CleanUp resets the state, win condition and environment.
/// </summary>
public abstract class Raid {
    public enum State {
        Inactive,
        Starting,
        Raiding,
        Rampaging,
        QuickVictory,
        Completing,
        Complete
    }

    public enum WinState
    {
        None,
        Win,
        Loss,
        Forfeit,
        Conflict,
    }

    protected RaidingParty m_raidingParty;
    protected IRaidEnvironment m_environment;

    protected float m_timeElapsed;
    protected WinState m_winCondition = WinState.None;

    protected bool m_usedAutoTap;

    public RaidingParty RaidingParty { get { return m_raidingParty; } }
    public IRaidEnvironment Environment { get { return m_environment; } }

    public State CurrentState { get; set; } = State.Inactive;
    public WinState WinCondition { get { return m_winCondition; } }
    
    public int RoomIndexReached { get; protected set; } = 0;
    public float TimeElapsed { get { return m_timeElapsed; } }
    public int PlayersRemainingAlive { get { return m_raidingParty.AliveRaiders.Count; }}
    /// <summary>
    /// Adds hits from both alive and dead raiders, so hits are not lost when a raider dies.
    /// </summary>
    public int RaidingPartyHits {
        get {
            int totalRaidingHits = 0;
            for (int i = 0; i < m_raidingParty.AliveRaiders.Count; ++i)
            {
                totalRaidingHits += m_raidingParty.AliveRaiders[i].HitsTaken;
            }

            for (int i = 0; i < m_raidingParty.DeadRaiders.Count; ++i)
            {
                totalRaidingHits += m_raidingParty.DeadRaiders[i].HitsTaken;
            }

            return totalRaidingHits;
        } 
    }

    public abstract bool PlayerIsAttacker { get; }

    public bool UsedAutoTap
    {
      get { return m_usedAutoTap; }
      set { m_usedAutoTap = value; }
    }

    public abstract bool IsPvP();

    protected void BeginBasic(RaidingParty raidingParty, IRaidEnvironment environment) {
        CurrentState = State.Starting;
        m_raidingParty = raidingParty;
        m_environment = environment;

        // -1 marks that no room has been reached yet. DetermineRoomIndexReached only ever raises
        // it.
        RoomIndexReached = -1;
    }

    public abstract void Update( double deltaTime );

    public virtual bool IsDefeated() {
        // Subclasses may override this; the base rule is an empty alive list.
        bool isDefeated = m_raidingParty.AliveRaiders.Count == 0;
        return isDefeated;
    }

    public bool IsFinished() {
        bool isFinished = IsVictorious() || IsDefeated();
        return isFinished;
    }

    public abstract bool IsVictorious();

    public void QuickVictory() {
        // The state must be set first: DetermineRoomIndexReached branches on QuickVictory, so this
        // order selects the floor-counting branch.
        CurrentState = State.QuickVictory;

        DetermineRoomIndexReached();
        VictoryAnimation();
    }

    protected void DetermineRoomIndexReached() {
        // Takes the highest room among alive raiders. For example, raiders moving in room 2 and
        // ReachedEnd in room 3 give 2 and 4, so RoomIndexReached becomes 4 if it was lower.
        if ( State.QuickVictory != CurrentState ) {
            for( int i = 0; i < m_raidingParty.AliveRaiders.Count; i++ ) {
                Raider raider = m_raidingParty.AliveRaiders[i];
                int roomReached;
                if ( Raider.State.ReachedEnd != raider.CurrentState ) {
                    // Raider.ReachedEnd means it was killed as a result of the boss dying, so it has technically also reached the end.
                    // This is a bit confusing but think of it like "They would have reached the end.".
                    roomReached = raider.RoomIndex;
                } else {
                    roomReached = raider.RoomIndex + 1;
                }
                if ( roomReached > RoomIndexReached ) {
                    RoomIndexReached = roomReached;
                }
            }
        } else {
            // QuickVictories mean that all remaining raiders are victorious, so they should have reached the floor.
            if ( m_raidingParty.AliveRaiders.Count > 0 ) {
                // Counts up from the current value and stops at the first index that
                // FloorIsUnlocked rejects. For example, starting at 2 with floors up to 4
                // unlocked, it ends at 5.
                while ( m_environment.FloorIsUnlocked( RoomIndexReached ) ) {
                    RoomIndexReached += 1;
                }
            }
        }
    }

    protected void VictoryAnimation() {
        if ( PlayerIsAttacker ) {
            if ( IsVictorious() ) {
                //live raiders perform victory
                float maxVictoryx = m_raidingParty.AliveRaiders.Count / 9f * 0.85f;
                float minVictoryx = 0.05f;
                for( int i = 0; i < m_raidingParty.AliveRaiders.Count; i++ ) {
                    m_raidingParty.AliveRaiders[i].JumpToBottom();
                    
                    //Scaling formula to Linearly scale the the victory offset, 
                    //disregarding the interpolations to from min to max spread that the raiderslot manager does.
                    //That ensures that the offset between 2 victory slots is always the same regardless of how many raiders are going into the victory animation. 
                    float victoryN = m_raidingParty.AliveRaiders.Count > 1 ? (float) i / ((float) (m_raidingParty.AliveRaiders.Count - 1)) : 0f;
                    victoryN = 1f - victoryN;
                    victoryN = minVictoryx + (victoryN * maxVictoryx);
                                
                    m_raidingParty.AliveRaiders[i].Victory(victoryN);
                }
            } else {
                //defenders (if still alive) perform victory
                DefenseSetup defenseSetup = ManagerCollection.Get<DefenseSetupManager>().GetCurrentDefenseSetup();
                System.Collections.Generic.List<Defender> defenders = defenseSetup.Defenders;
                for( int i = 0; i < defenders.Count; i++ ) {
                    Defender defender = defenders[i];
                    if ( defender.IsAlive() ) {
                        defender.Victory();
                    }
                }
            }
        } else {
            //defenders (if still alive) perform victory
            if ( false == IsVictorious() )
            {
                DefenseSetup defenseSetup = ManagerCollection.Get<DefenseSetupManager>().GetCurrentDefenseSetup();
                System.Collections.Generic.List<Defender> defenders = defenseSetup.Defenders;
                for( int i = 0; i < defenders.Count; i++ ) {
                    Defender defender = defenders[i];
                    if ( defender.IsAlive() ) {
                        defender.Victory();
                    }
                }
            }
        }
    }
    
    public void SetWinCondition( WinState condition ) {
        m_winCondition = condition;
    }

    /// <summary>
    /// Resets the win condition, environment and state, but leaves the party and RoomIndexReached
    /// as they were.
    /// </summary>
    public virtual void CleanUp() {
        m_winCondition = WinState.None;
        m_environment = null;
        CurrentState = State.Inactive;
    }
}
