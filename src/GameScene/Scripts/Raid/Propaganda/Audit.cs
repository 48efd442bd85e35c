/*
 * Runs a non-PvP raid in which the player defends while a raiding party tries to reach the end and
 * steal the player's soft currency. Begin stores the definition, resets the counters and starts
 * the party. Update is then called each tick: it advances time and the party, lets each alive
 * raider that has reached the end steal once, and moves the raid to Completing when IsFinished
 * reports true. StealSoftCurrency takes a share of the wallet and adds it to CurrencyLost. Chest
 * lookups are passed to the AuditManager's chests along with this raid.
 */
using Clicker.Core;
using UnityEngine;
using UnityEngine.EventSystems;
using MelriLor.ExtensionMethods.Collections;

public class Audit : Raid
{
    // Members.

    private PvPRaidSetup m_raidSetup;

    private RaidDefinition m_definition;
    private string m_environmentDefinitionID;

    double m_currencyLost;

    // Properties.

    public RaidDefinition Definition { get { return m_definition; } }
    public string EnvironmentDefinitionID { get { return m_environmentDefinitionID; } }
    public double CurrencyLost { get { return m_currencyLost; } }
    /// <summary>
    /// Always false here, because in this raid the raiders steal from the player's own wallet.
    /// </summary>
    public override bool PlayerIsAttacker { get { return false; } }

    public override bool IsPvP()
    {
        return false;
    }

    // Methods.

    public void Begin(RaidDefinition raidDefinition, int levelOffset, RaidingParty raidingParty, CurrencyGeneratorGroup environment)
    {
        BeginBasic(raidingParty, environment);

        // These fields are reset on every Begin, so an Audit reused for a later raid starts again
        // from zero currency lost and zero time.
        m_definition = raidDefinition;
        m_environmentDefinitionID = raidDefinition.LocationId;
        m_currencyLost = 0;
        m_timeElapsed = 0;

        m_raidingParty.BeginRaid(raidDefinition, levelOffset, environment);
    }
    public override void Update(double deltaTime)
    {
        m_timeElapsed += (float)deltaTime;

        // The second argument is true only while the state is Raiding.
        m_raidingParty.Update(deltaTime, CurrentState == State.Raiding);
        DetermineRoomIndexReached();

        // Sub-situations.
        if (CurrentState != Raid.State.Complete
            && CurrentState != Raid.State.Completing)
        {
            for (int i = 0; i < m_raidingParty.AliveRaiders.Count; ++i)
            {
                Raider raider = m_raidingParty.AliveRaiders[i];

                // The flag limits each raider to one steal, even though it stays in ReachedEnd for
                // every later update.
                if (raider.CurrentState == Raider.State.ReachedEnd && !raider.HasStolenCurrency)
                {
                    raider.HasStolenCurrency = true;
                    // This does nothing unless the state is still Raiding.
                    StealSoftCurrency();
                }
            }

            // Steals are handled before the finish check, so a raider reaching the end on the last
            // tick still steals before the state becomes Completing.
            if (IsFinished())
            {
                CurrentState = Raid.State.Completing;
                VictoryAnimation();
            }
        }

        // The null check is needed because invoking a delegate with no subscribers would throw.
        if (ManagerCollection.Get<RaidManager>().OnRaidStatusUpdated != null)
        {
            ManagerCollection.Get<RaidManager>().OnRaidStatusUpdated(this);
        }
    }

    public override bool IsDefeated()
    {
        // If they are all dead.
        bool isDefeated = m_raidingParty.AliveRaiders.Count == 0;
        return isDefeated;
    }

    public override bool IsVictorious()
    {
        if (CurrentState == State.QuickVictory)
        {
            return true;
        }
        // If they all survived, ignoring whether or not all of the Raid has been killed.
        bool allAliveReachedEnd = m_raidingParty.AliveRaiders.Count > 0;
        for (int i = 0; i < m_raidingParty.AliveRaiders.Count; ++i)
        {
            Raider raider = m_raidingParty.AliveRaiders[i];
            allAliveReachedEnd &= raider.CurrentState == Raider.State.ReachedEnd;
        }
        return allAliveReachedEnd;
    }

    public override void CleanUp()
    {
        base.CleanUp();
        m_definition = null;
    }

    public void StealSoftCurrency()
    {
        if (CurrentState != State.Raiding)
        {
            return;
        }

        RaidValues raidValues = ManagerCollection.Get<AuditManager>().RaidValues;
        Wallet wallet = SingletonInstance<Profile>.Instance.GetWallet(Currency.SoftCurrency);

        // Example: a wallet of 1000 and a percentage of 0.1 give a steal of 100. That leaves 900,
        // which is above 1, so the amount is taken and added to m_currencyLost. If the remainder
        // would be 1 or less, nothing is taken or recorded.
        double stealingAmount = wallet.Value * raidValues.EnemyGoldStealPercentage;
        if (wallet.Value - stealingAmount > 1)
        {
            SingletonInstance<UserInterfaceManager>.Instance.TopBar.PlayCurrencyStolen(stealingAmount.CurrencyToString(2, false, false));
            wallet.Add(-stealingAmount, EconomyTracking.Context.Raid_Steal);
            m_currencyLost += stealingAmount;
        }
    }
    public Chest GetCurrentChest()
    {
        return ManagerCollection.Get<AuditManager>().Chests.PeekCurrentChest(this);
    }
    public Chest TakeCurrentChest()
    {
        return ManagerCollection.Get<AuditManager>().Chests.TakeCurrentChest(this);
    }
}
