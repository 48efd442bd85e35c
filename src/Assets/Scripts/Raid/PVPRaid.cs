using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A PvP raid: the player's chosen monsters, sent in one by one, attack an opponent's dungeon against the
/// clock, helped by the chosen spell cards. The score is the room reached.
/// </summary>
public class PVPRaid : Raid
{
    private readonly List<SpellCard> m_spellCards = new List<SpellCard>();
    private float m_timeLimit;

    public List<SpellCard> SpellCards
    {
        get { return m_spellCards; }
    }

    public float TimeRemaining
    {
        get { return Mathf.Max(0.0f, m_timeLimit - m_timeElapsed); }
    }

    public override bool PlayerIsAttacker
    {
        get { return true; }
    }

    public override bool IsPvP()
    {
        return true;
    }

    public void Begin(List<Character> raiders, List<SpellCard> spellCards, RaidingParty raidingParty, PvPRaidSetup setup)
    {
        BeginBasic(raidingParty, setup);

        m_spellCards.Clear();
        m_spellCards.AddRange(spellCards);
        m_timeLimit = setup.TimeLimit;
        m_timeElapsed = 0.0f;
        m_winCondition = WinState.None;

        m_raidingParty.BeginPvPRaid(raiders, setup);
    }

    public override void Update(double deltaTime)
    {
        if (CurrentState == State.Raiding || CurrentState == State.Rampaging)
        {
            m_timeElapsed += (float)deltaTime;
        }

        m_raidingParty.Update(deltaTime, CurrentState == State.Raiding);
        DetermineRoomIndexReached();

        if (CurrentState != State.Complete && CurrentState != State.Completing)
        {
            if (IsFinished() || TimeRemaining <= 0.0f)
            {
                SetWinCondition(IsVictorious() ? WinState.Win : WinState.Loss);
                CurrentState = State.Completing;
                VictoryAnimation();
            }
        }

        RaidManager raidManager = ManagerCollection.Get<RaidManager>();
        if (raidManager.OnRaidStatusUpdated != null)
        {
            raidManager.OnRaidStatusUpdated(this);
        }
    }

    // The attack is won when every monster still standing has made it through the dungeon
    public override bool IsVictorious()
    {
        if (CurrentState == State.QuickVictory)
        {
            return true;
        }

        bool allAliveReachedEnd = m_raidingParty.AliveRaiders.Count > 0;
        for (int i = 0; i < m_raidingParty.AliveRaiders.Count; ++i)
        {
            allAliveReachedEnd &= m_raidingParty.AliveRaiders[i].CurrentState == Raider.State.ReachedEnd;
        }
        return allAliveReachedEnd;
    }

    // Runs the clock out (debug)
    public void SkipTimer()
    {
        m_timeElapsed = m_timeLimit;
    }

    public override void CleanUp()
    {
        base.CleanUp();
        m_spellCards.Clear();
        m_timeLimit = 0.0f;
    }
}
