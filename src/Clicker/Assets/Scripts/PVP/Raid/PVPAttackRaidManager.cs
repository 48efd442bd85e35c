/*
 * Runs the attacking side of a PvP raid as a chain of coroutines driven by an internal State value
 * that is broadcast through StateChanged. GoRaiding takes the selected monsters and spell cards
 * and gets an opponent, either a scripted intro bot or server matches filtered by MassageUserData.
 * It then loads the opponent's dungeon into the OpponentPvPDefense setup and starts the raid
 * through RaidManager. When RaidManager raises OnRaidEnded, EndResultsCoroutine builds a
 * PvPAttackResult, shows and submits it, and restores the local dungeon. Intro-bot progress
 * (m_introBotIndex, m_isBotsDone) persists through the profile save and load methods, and bot data
 * comes from LoadData.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AppServer;
using Clicker.Core;
using Fabric.Crashlytics;
using MelriLor.Analytics;
using MelriLor.Cloud;
using MelriLor.CloudConfig;
using MelriLor.Core;
using MelriLor.Core.Storage;
using UnityEngine;

public sealed partial class PVPAttackRaidManager : MonoBehaviour, IProfileDelegate, IDataLoadable
{
    /// <summary>
    /// Raised from OnStateChanged after every ChangeState call, with the state just entered.
    /// </summary>
    public System.Action<State> StateChanged;

    /// <summary>
    /// Holds the candidate opponents for the current matchmaking attempt. GoRaiding resets it to an
    /// empty result first, so Matches stays null unless the bot path or a successful server request
    /// fills it.
    /// </summary>
    private EventService.GetOpponentsResult m_currentOpponents;
    /// <summary>
    /// The opponent picked at random from m_currentOpponents; read by the getters, the results
    /// popup and the result submission, and set back to null at the end of EndResultsCoroutine.
    /// </summary>
    private LeaderboardEntry m_selectedOpponent;

    private State m_state = State.Nothing;
    private EventService m_eventService;
    private long m_eventId;
    private PvPRaidSetup m_raidSetup;
    private Raid m_raid;
    private bool m_forfeit = false;
    /// <summary>
    /// Index into m_botData of the next scripted intro bot; it advances only after a raid that was
    /// not forfeited.
    /// </summary>
    private int m_introBotIndex;
    /// <summary>
    /// Once true, GoRaiding stops using intro bots and always goes to server matchmaking.
    /// </summary>
    private bool m_isBotsDone = false;

    private PVPRaidBotDatabase m_botData;
    private PVPDefenseLevelOffsetDatabase m_levelOffsetData;

    /// <summary>
    /// Own copies of the caller's lists, so the raid uses a stable selection even if the caller
    /// later changes its lists.
    /// </summary>
    private List<Character> m_selectedMonsters = new List<Character>();
    private List<SpellCard> m_selectedSpellCards = new List<SpellCard>();

    public const float ATTACK_RAID_TIME_LIMIT = 120.0f;

    public State CurrentState { get { return m_state; } }
    public bool DidForfeit { get { return m_forfeit; } }

    public void Initialise(EventService eventService)
    {
        m_eventService = eventService;
    }

    public void Shutdown()
    {
    }

    /// <summary>
    /// The opponent getters return defaults (empty name, level 1, not subscribed) until the state
    /// has gone past SelectingOpponent, which depends on the declaration order of State.
    /// </summary>
    public string GetOpponentName()
    {
        string name = string.Empty;

        if (m_state > PVPAttackRaidManager.State.SelectingOpponent && m_selectedOpponent != null)
        {
            name = m_selectedOpponent.alias ?? string.Empty;
        }

        return name;
    }

    public int GetOpponentLevel()
    {
        int level = 1;

        if (m_state > PVPAttackRaidManager.State.SelectingOpponent && m_selectedOpponent != null)
        {
            level = m_selectedOpponent.u.level;
        }

        return level;
    }

    public bool GetOpponentSubscribed()
    {
        bool isSubscribed = false;

        if (m_state > PVPAttackRaidManager.State.SelectingOpponent && m_selectedOpponent != null)
        {
            isSubscribed = m_selectedOpponent.IsSubscriber;
        }

        return isSubscribed;
    }

    /// <summary>
    /// Any state other than Nothing counts, including matchmaking and the results display, so
    /// GoRaiding refuses a second call during all of them.
    /// </summary>
    public bool IsRaiding()
    {
        return m_state != PVPAttackRaidManager.State.Nothing;
    }

    /// <summary>
    /// The flag makes EndResultsCoroutine skip the bot step and the result submission. The raid is
    /// ended only if RaidManager still reports it active.
    /// </summary>
    public void Forfeit()
    {
        m_forfeit = true;

        RaidManager raidManager = ManagerCollection.Get<RaidManager>();
        PVPRaid pvpRaid = raidManager.GetCurrentPvPRaid();

        if (RaidManager.IsActive(pvpRaid))
        {
            raidManager.EndRaid(pvpRaid);
        }
    }

    /// <summary>
    /// Coroutine that must be started with StartCoroutine. Every path except a successfully started
    /// raid ends by closing the matchmaking popup, showing the PvP hub, clearing the monster list
    /// and going back to Nothing. A started raid returns early in Raiding and leaves the cleanup to
    /// EndResultsCoroutine.
    /// </summary>
    public IEnumerator GoRaiding(long eventID, List<Character> selectedMonsters, List<SpellCard> spellCards)
    {
        if (!IsRaiding())
        {
            if (selectedMonsters.Count == 0)
            {
                DKCLog.Warning("Tried to go raiding with no monsters selected.");
                yield break;
            }

            // The forfeit flag is cleared here so a forfeit in an earlier raid does not suppress
            // results for this one.
            m_forfeit = false;
            m_selectedMonsters.Clear();
            m_selectedMonsters.AddRange(selectedMonsters);
            // The parameters are pointed at the member copies so that every later step works on
            // the same lists.
            selectedMonsters = m_selectedMonsters;

            m_selectedSpellCards.Clear();
            m_selectedSpellCards.AddRange(spellCards);
            spellCards = m_selectedSpellCards;

            ChangeState(PVPAttackRaidManager.State.Matchmaking);

			// The popup is loaded before any network request so it is already on screen while the
			// request runs; its ShouldAbort flag is checked after each later step.
			yield return StartCoroutine(ManagerCollection.Get<SceneTransitionManager>().LoadPopupAysnc(PopupType.PvPMatchmaking));

            if (!ManagerCollection.Get<OnlineServiceManager>().IsDedicatedServerConnected())
            {
            	yield return App.AttemptReconnect();
            }

            // Computed once, after the lists are copied, and used both for the matchmaking request
            // and for the raid setup.
            int totalPowerLevel = GetAttackPowerLevel();

            bool opponentIsBot = false;
            m_currentOpponents = new EventService.GetOpponentsResult();
            // Intro-bot path: used while bot data is loaded, bots are not marked done and scripted
            // bots remain. Only the energy cooldown is sent to the server, and the opponent is
            // built locally. If SetEnergy fails, Matches stays null and the attempt ends with
            // "Failed to get opponents".
            if (m_botData != null && !m_isBotsDone && m_introBotIndex < m_botData.Count)
            {
                int cooldownSeconds = ManagerCollection.Get<EnergyManager>().CooldownSeconds;
                var operation = m_eventService.SetEnergy(eventID, cooldownSeconds);
                yield return StartCoroutine(operation.RetryableWait(false));
                if (operation.IsSuccessful)
                {
                    opponentIsBot = true;

                    // Get our own data for the bot
                    m_currentOpponents = new EventService.GetOpponentsResult();
                    m_currentOpponents.Matches = new List<LeaderboardEntry>();
                    PVPRaidBotDefinition botDef = m_botData[m_introBotIndex];
                    // The bot's defender levels and artifacts are scaled from the player's own
                    // monsters and artifacts.
                    m_currentOpponents.Matches.Add(CreateLeaderboardEntryForBot(botDef, m_selectedMonsters));

                    var energyManager = ManagerCollection.Get<EnergyManager>();
                    if (energyManager != null)
                    {
                        energyManager.ParseEnergyRequest(operation.Request);
                    }
                }
            }
            else
            {
                yield return MatchMakeNewOpponent(eventID, totalPowerLevel);
            }

            // The abort flag is checked again because the player can cancel while a request is
            // pending.
            if (m_currentOpponents.Matches != null && m_currentOpponents.Matches.Count > 0 && !PVPMatchmakingPopup.ShouldAbort)
            {
                m_eventId = eventID;
                ChangeState(PVPAttackRaidManager.State.SelectingOpponent);

                // select opponent
                var opponent = UnityEngine.Random.Range(0, m_currentOpponents.Matches.Count);
                m_selectedOpponent = m_currentOpponents.Matches[opponent];

                AppServer.UserState opponentUserState = m_selectedOpponent.u;
                // Pads the opponent's location grid before anything reads it. The player's profile
                // is saved straight after, once the bot or opponent is chosen.
                TouchUpUserData(m_selectedOpponent, m_selectedMonsters);
                ManagerCollection.Get<CharacterManager>().SaveProfile();

                m_raidSetup = new PvPRaidSetup();
                m_raidSetup.OpponentLevel = opponentUserState.level;
                m_raidSetup.AttackerLevel = ManagerCollection.Get<PlayerLevel>().DetermineLevel();
                CurrencyGeneratorManager currencyManager = ManagerCollection.Get<CurrencyGeneratorManager>();
                m_raidSetup.NumberOfUnlockedRooms = currencyManager.MaxGeneratorsPerGroup;
                m_raidSetup.AttackerPowerLevel = totalPowerLevel;
                m_raidSetup.OpponentName = m_selectedOpponent.alias;
                m_raidSetup.TimeLimit = ManagerCollection.Get<DatabaseManager>().PVPRaidValues.RaidTimeSeconds;

                ManagerCollection.Get<LeaderboardEventManager>().OnPVPMatchUp();

                ChangeState(PVPAttackRaidManager.State.GoingToOpponentDungeon);
                // Swaps the opponent's data into the character, artifact, defense-setup and
                // environment managers; every failure branch below has to call RestoreLocalDungeon
                // to undo it.
                bool loadedSuccessfully = LoadRemoteDungeonAndSelectRaidEnvironment(opponentUserState, m_raidSetup);

                // Begin raiding!
                if (loadedSuccessfully)
                {
                    // Tier-based level boosts apply only to real opponents; bot defenders keep
                    // their generated levels.
                    if (opponentIsBot == false)
                    {
                        int localPlayerTier = LeaderboardEventManagerUtilities.GetLocalPlayerCurrentTierID();
                        ModifyDefenderLevels(localPlayerTier);
                    }

                    // An opponent power level of zero means the loaded setup has nothing to fight,
                    // and it is treated as an unraidable dungeon.
                    if (m_raidSetup.OpponentPowerLevel > 0)
                    {
                        // The opponent's defense setup stays inactive while the matchmaking popup
                        // shows the match-up, and it is switched back on only if the player does
                        // not abort.
                        ManagerCollection.Get<DefenseSetupManager>().GetDefenseSetup(DefenseSetupType.OpponentPvPDefense).Active = false;
                        PVPMatchmakingPopup matchmakingPopup = ManagerCollection.Get<SceneTransitionManager>().GetCurrentPopup<PVPMatchmakingPopup>();
                        if (matchmakingPopup != null && !PVPMatchmakingPopup.ShouldAbort)
                        {
                            matchmakingPopup.Populate(m_raidSetup, m_selectedOpponent);
                            yield return matchmakingPopup.WaitForClose();
                        }

                        RaidManager raidManager = ManagerCollection.Get<RaidManager>();
                        m_raid = null;

                        // Don't actually raid if the player has aborted
                        if (!PVPMatchmakingPopup.ShouldAbort)
                        {
                            ManagerCollection.Get<DefenseSetupManager>().GetDefenseSetup(DefenseSetupType.OpponentPvPDefense).Active = true;
                            NotifyDefendersOfRaidStarted();
                            // m_raid stays null if the player aborted or if StartPvPRaid returns
                            // null; both cases fall through to the restore and log below.
                            m_raid = raidManager.StartPvPRaid(m_raidSetup, m_selectedMonsters, m_selectedSpellCards);
                        }
                        if (m_raid != null)
                        {
                            // Subscribed only after a successful start. HandleRaidEnded removes
                            // the handler again, so each raid gets one results pass.
                            raidManager.OnRaidEnded += HandleRaidEnded;

                            // JumpToRoom is passed -1 as its room index before the state becomes
                            // Raiding.
                            SingletonInstance<global::EnvironmentManager>.Instance.JumpToRoom(-1);
                            ChangeState(PVPAttackRaidManager.State.Raiding);
                            yield break;
                        }

                        RestoreLocalDungeon();

                        if (PVPMatchmakingPopup.ShouldAbort)
                        {
                            DKCLog.Log("Player cancelled raiding after dungeon loaded");
                        }
                        else
                        {
                            DKCLog.Error("Failed to start PVP raid!");
                        }
                    }
                    else
                    {
                        RestoreLocalDungeon();

                        DKCLog.Error("Opponent had no raidable dungeons!");
                    }
                }
                else
                {
                    RestoreLocalDungeon();

                    DKCLog.Error("Failed to load remote dungeon!");
                }
            }
            else if (PVPMatchmakingPopup.ShouldAbort)
            {
                DKCLog.Log("Player cancelled matchmaking");
            }
            else
            {
                DKCLog.Warning("Failed to get opponents");
            }

            ManagerCollection.Get<SceneTransitionManager>().ClosePopupOrSection(PopupType.PvPMatchmaking);
            ManagerCollection.Get<SceneTransitionManager>().ShowPopup(PopupType.PvPHub);
            m_selectedMonsters.Clear();

            ChangeState(PVPAttackRaidManager.State.Nothing);
        }
        else
        {
            DKCLog.Warning("Tried to go raiding when already raiding.");
        }
    }

    /// <summary>
    /// Each power total is rounded separately before they are added, so 10.4 for monsters and 5.4
    /// for spells gives 10 + 5 = 15, not 16.
    /// </summary>
    public int GetAttackPowerLevel()
    {
        int monsterPowerLevel = Mathf.RoundToInt(PowerLevel.CalculateForAttackers(m_selectedMonsters));
        int spellPowerLevel = Mathf.RoundToInt(PowerLevel.CalculateForSpellCards(m_selectedSpellCards));
        return monsterPowerLevel + spellPowerLevel;
    }

    /// <summary>
    /// Steps the RetryableWait enumerator by hand instead of passing it to StartCoroutine, so the
    /// abort flag can be checked between steps. An abort stops the request loop and leaves
    /// m_currentOpponents as GoRaiding reset it, with no matches.
    /// </summary>
    public IEnumerator MatchMakeNewOpponent(long eventID, int attackPower)
    {
        int cooldownSeconds = ManagerCollection.Get<EnergyManager>().CooldownSeconds;
        var operation = m_eventService.GetOpponents(eventID, cooldownSeconds, attackPower);

        var operationRunner = operation.RetryableWait(false);
        while (operationRunner.MoveNext())
        {
            if (PVPMatchmakingPopup.ShouldAbort)
            {
                yield break;
            }

            yield return operationRunner.Current;
        }

        if (operation.IsSuccessful)
        {
            var energyManager = ManagerCollection.Get<EnergyManager>();
            if (energyManager != null)
            {
                energyManager.ParseEnergyRequest(operation.Request);
            }

            // The server result replaces the empty placeholder; energy data from the same request
            // is parsed first.
            m_currentOpponents = operation.Data;

            if (m_currentOpponents.Matches != null)
            {
                // Walks backwards so that RemoveAt does not shift entries that have not been
                // checked yet. Matches that MassageUserData rejects are dropped, and bot matches
                // get generated data here.
                for (int matchIndex = m_currentOpponents.Matches.Count - 1; matchIndex >= 0; matchIndex--)
                {
                    if ( ! MassageUserData(m_currentOpponents.Matches[matchIndex], m_selectedMonsters))
                    {
                        m_currentOpponents.Matches.RemoveAt(matchIndex);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns false, and leaves some managers partly loaded, if the artifact or environment load
    /// fails or any step throws. Callers then run RestoreLocalDungeon. Exceptions are logged and
    /// reported to Crashlytics instead of being passed on.
    /// </summary>
    private static bool LoadRemoteDungeonAndSelectRaidEnvironment(UserState opponentUserState, PvPRaidSetup pvpRaidState)
    {
        bool loadedSuccessfully = false;

        try
        {
            var setupManager = ManagerCollection.Get<DefenseSetupManager>();
            // The active setup is switched to the opponent's before any remote data loads, and
            // RestoreLocalDungeon switches it back to OwnAuditDefense.
            setupManager.ChangeActiveSetupType(DefenseSetupType.OpponentPvPDefense);

            ManagerCollection.Get<CharacterManager>().LoadRemoteDungeon(opponentUserState);
            DefenseSetup opponentSetup = setupManager.GetDefenseSetup(DefenseSetupType.OpponentPvPDefense);
            opponentSetup.LoadRemoteDungeon(opponentUserState);

            bool success = ManagerCollection.Get<ArtifactManager>().LoadRemoteDungeon(opponentUserState);
            if (!success)
            {
                return false;
            }

            // Work out raid environment
            float maxLevel = 0.0f;
            int locationIndex = 0;

            // A stored dloc other than -1 is used as it stands. For -1 the strongest generator
            // group is chosen: with group power levels 0, 12 and 30, index 2 wins. If every group
            // is at 0, none beats the starting maxLevel of 0 and the index stays -1.
            locationIndex = opponentUserState.dloc;

            if (locationIndex == -1)
            {
                CurrencyGeneratorManager currencyManager = ManagerCollection.Get<CurrencyGeneratorManager>();
                for (int i = 0; i < currencyManager.MaxGeneratorGroups; ++i)
                {
                    float powerLevel = opponentSetup.CalculatePowerLevelForLocation(i, Character.Side.Defense);
                    if (powerLevel > maxLevel)
                    {
                        locationIndex = i;
                        maxLevel = powerLevel;
                    }
                }
            }

            // maxLevel is replaced here by the power of the whole opponent setup, so
            // OpponentPowerLevel covers all locations and not only the chosen one.
            maxLevel = PowerLevel.CalculateForSetup(DefenseSetupType.OpponentPvPDefense, Character.Side.Defense);

            pvpRaidState.EnvironmentIndex = locationIndex;
            pvpRaidState.OpponentPowerLevel = Mathf.RoundToInt(maxLevel);

            bool environmentLoadedSuccessfully = SingletonInstance<global::EnvironmentManager>.Instance.LoadRemoteDungeon(opponentUserState, pvpRaidState);

            if ( ! environmentLoadedSuccessfully)
            {
                return false;
            }

            loadedSuccessfully = true;
        }
        catch (Exception e)
        {
            DKCLog.Exception(e);
            Crashlytics.RecordCustomException("LoadRemoteDungeonException", e.Message, e.StackTrace);
            loadedSuccessfully = false;
        }

        return loadedSuccessfully;
    }

    /// <summary>
    /// Undoes LoadRemoteDungeonAndSelectRaidEnvironment in roughly the reverse order: artifacts,
    /// characters, the opponent setup, then the active setup type and the environment. Exceptions
    /// are logged and reported but not passed on.
    /// </summary>
    private static void RestoreLocalDungeon()
    {
        try
        {
            var setupManager = ManagerCollection.Get<DefenseSetupManager>();
            DefenseSetup opponentSetup = setupManager.GetDefenseSetup(DefenseSetupType.OpponentPvPDefense);
            // The PvP defenders are cleaned up by the EnvironmentManager
            ManagerCollection.Get<ArtifactManager>().RestoreLocalDungeon();
            ManagerCollection.Get<CharacterManager>().RestoreLocalDungeon();
            opponentSetup.UnloadRemoteDungeon();
            setupManager.ChangeActiveSetupType(DefenseSetupType.OwnAuditDefense);

            SingletonInstance<global::EnvironmentManager>.Instance.RestoreLocalDungeon();
        }
        catch (Exception e)
        {
            DKCLog.Exception(e);
            Crashlytics.RecordCustomException("RestoreLocalDungeonException", e.Message, e.StackTrace);
        }
    }

    /// <summary>
    /// Removes the handler before anything else so that a later OnRaidEnded cannot start a second
    /// results coroutine for the same manager.
    /// </summary>
    private void HandleRaidEnded(Raid raid)
    {
        ManagerCollection.Get<RaidManager>().OnRaidEnded -= HandleRaidEnded;
        StartCoroutine(EndResultsCoroutine(raid));
    }

    /// <summary>
    /// Results are built and submitted only for the raid this manager started and only if it is
    /// PvP. Any other raid just restores the local dungeon. Both branches clean up the raid through
    /// RaidManager and reset the per-raid fields and state.
    /// </summary>
    public IEnumerator EndResultsCoroutine(Raid raid)
    {
        if (raid == m_raid && raid.IsPvP())
        {
            if ( ! m_forfeit)
            {
                // An intro bot counts as used only after a raid that was not forfeited. Reaching
                // the last index marks bots as done, so with 3 bot definitions, finishing the
                // third raid sets the index to 3 and m_isBotsDone to true.
                if (m_introBotIndex < m_botData.Count)
                {
                    m_introBotIndex++;

                    if (m_introBotIndex >= m_botData.Count)
                    {
                        m_isBotsDone = true;
                    }
                }

                DefenseSetupManager defenseSetupManager = ManagerCollection.Get<DefenseSetupManager>();
                DefenseSetup defenseSetup = defenseSetupManager.GetDefenseSetup(DefenseSetupType.OpponentPvPDefense);
                List<Defender> defenders = defenseSetup.Defenders;

                PvPAttackResult result = new PvPAttackResult();
                result.SetValuesFromDefender(m_selectedOpponent);
                result.Location = m_raidSetup.EnvironmentIndex;
                // A negative room index, such as -1, is reported as a score of 0.
                result.AttackScore = Mathf.Max(raid.RoomIndexReached, 0);
                result.DefenderPowerLevel = m_raidSetup.OpponentPowerLevel;
                result.AttackerPowerLevel = m_raidSetup.AttackerPowerLevel;
                // Casualties and totals count only defenders at the raided environment index, not
                // the opponent's whole setup.
                result.DefenderCasualties = DeadDefenderCount(defenders, m_raidSetup.EnvironmentIndex);
                result.TotalDefenders = TotalDefenderCount(defenders, m_raidSetup.EnvironmentIndex);
                result.AttackerCasualties = raid.RaidingParty.DeadRaiders.Count;
                // Total attackers is rebuilt from the two raider lists, so 2 dead and 3 alive
                // gives 5.
                result.TotalAttackers = result.AttackerCasualties + raid.RaidingParty.AliveRaiders.Count;

                result.AttackerMonsterID = ManagerCollection.Get<CharacterManager>().GetAvatarMonsterID(result.Location);

                // The result submission runs to completion before the local dungeon is restored
                // and the dungeon state is submitted.
                yield return StartCoroutine(SendResultsAndDisplaySummaryCoroutine(result));
            }

            RestoreLocalDungeon();

            ManagerCollection.Get<OnlineServiceManager>().SubmitDungeonState();

            ManagerCollection.Get<SpellCardManager>().ResetSpellEffects();

            ManagerCollection.Get<SceneTransitionManager>().ShowPopup(PopupType.PvPHub);
        }
        else
        {
            RestoreLocalDungeon();
        }

        ManagerCollection.Get<RaidManager>().CleanUpPvPRaid(raid);
        m_raidSetup = null;
        m_eventId = 0;
        m_selectedMonsters.Clear();
        m_selectedOpponent = null;

        ChangeState(State.Nothing);
    }

    /// <summary>
    /// A defender counts as dead when its health is at or below zero and it is at the given
    /// location.
    /// </summary>
    private static int DeadDefenderCount(List<Defender> defenders, int locationIndex)
    {
        int count = 0;
        for (int i = 0; i < defenders.Count; ++i)
        {
            var defender = defenders[i];
            if (defender.EnvironmentIndex == locationIndex && defender.Health <= 0)
            {
                count++;
            }
        }

        return count;
    }

    private static int TotalDefenderCount(List<Defender> defenders, int locationIndex)
    {
        int count = 0;
        for (int i = 0; i < defenders.Count; ++i)
        {
            var defender = defenders[i];
            if (defender.EnvironmentIndex == locationIndex)
            {
                count++;
            }
        }

        return count;
    }

    /// <summary>
    /// For each selected monster, in order, appends the health fraction of the first raider with
    /// the same definition, looking in the alive raiders before the dead ones. A raider at 30 of
    /// 120 health gives 0.25. If no raider matches, 1.0 is appended and an error is logged, so the
    /// output list always has one entry per monster.
    /// </summary>
    private static void StoreHealthPercentage(List<float> raiderDamageResult, List<Character> selectedMonsters, Raid raid)
    {
        for (int i = 0; i < selectedMonsters.Count; ++i)
        {
            var monster = selectedMonsters[i];
            Raider raider = null;

            for (int j = 0; j < raid.RaidingParty.AliveRaiders.Count; ++j)
            {
                Raider orderedRaider = raid.RaidingParty.AliveRaiders[j];
                if (orderedRaider.Definition == monster.Definition)
                {
                    raider = orderedRaider;
                    break;
                }
            }

            if (raider == null)
            {
                for (int j = 0; j < raid.RaidingParty.DeadRaiders.Count; ++j)
                {
                    Raider orderedRaider = raid.RaidingParty.DeadRaiders[j];
                    if (orderedRaider.Definition == monster.Definition)
                    {
                        raider = orderedRaider;
                        break;
                    }
                }
            }

            if (raider != null)
            {
                var healthPercent = raider.Health / (float)raider.MaxHealth;
                raiderDamageResult.Add(healthPercent);
            }
            else
            {
                raiderDamageResult.Add(1.0f);
                DKCLog.Error("Missing raider on return");
            }
        }
    }

    /// <summary>
    /// Expects raiderHPPercent to line up index by index with selectedMonsters, as
    /// StoreHealthPercentage produces it. A monster with 80 health, 100 max and 0.5 takes 80 - 50 =
    /// 30 damage.
    /// </summary>
    private static void ApplyHealth(List<Character> selectedMonsters, List<float> raiderHPPercent)
    {
        for (int i = 0; i < selectedMonsters.Count; ++i)
        {
            Character monster = selectedMonsters[i];
            float hpPercent = raiderHPPercent[i];

            int excessDamage = monster.Health - Mathf.FloorToInt(monster.MaxHealth * hpPercent);
            monster.Damage(new DamageInfo(excessDamage, DamageType.None));
        }
    }

    /// <summary>
    /// Input is blocked from the one-second pause until the results popup has loaded. The opponent
    /// id is read after the popup closes, so m_selectedOpponent must still be set here, which holds
    /// because EndResultsCoroutine clears it only after this coroutine finishes.
    /// </summary>
    private IEnumerator SendResultsAndDisplaySummaryCoroutine(PvPAttackResult result)
    {
        ManagerCollection.Get<InputManager>().DisableSystem(InputBlockFlags.RaidResults);
        yield return new WaitForSeconds(1.0f);

        ChangeState(State.DisplayingRaidResults);

        PVPResultPlayerPopulator.Result localPlayerResult, remotePlayerResult;
        result.GetPlayerResults(out localPlayerResult, out remotePlayerResult);

        // A tie counts as a loss for the lifetime stats, because the local score has to be
        // strictly greater.
        ManagerCollection.Get<LifetimeStats>().OnPVPRaidComplete(localPlayerResult.Score > remotePlayerResult.Score);

        yield return StartCoroutine(ManagerCollection.Get<SceneTransitionManager>().LoadPopupAysnc(PopupType.PvPAttackResults));

        ManagerCollection.Get<InputManager>().EnableSystem(InputBlockFlags.RaidResults);

        AttackResultsPopup popup = ManagerCollection.Get<SceneTransitionManager>().GetCurrentPopup<AttackResultsPopup>();
        if (popup != null)
        {
            popup.Populate(localPlayerResult, remotePlayerResult);
            yield return popup.WaitForClose();
        }

        // mark as complete
        long opponentId = m_selectedOpponent.id;
        yield return StartCoroutine(ManagerCollection.Get<LeaderboardEventManager>().SubmitAttackResultCoroutine(m_eventId, opponentId, result.AttackScore, result.AttackerPowerLevel, result.DefenderPowerLevel, result.AttackerCasualties, result.DefenderCasualties, 
            result.TotalAttackers, result.TotalDefenders, result.Location, result.AttackerMonsterID));
    }

    /// <summary>
    /// Bot entries are always built as Easy, so GenerateUserDataForBot uses the Easy ranges
    /// together with the bot definition's fixed defenders.
    /// </summary>
    private LeaderboardEntry CreateLeaderboardEntryForBot(PVPRaidBotDefinition bot, List<Character> raiders)
    {
        var entry = new LeaderboardEntry(0, 0, string.Empty, 0, 1);

        var aliasKey = bot.PlayerNameKey ?? "John";
        entry.alias = MelriLor.Core.Singleton<MelriLor.Localisation.Localisation>.Instance.Translate(aliasKey);
        entry.rank = bot.LeaderboardRank;
        entry.bot_type = BotType.Easy;
        GenerateUserDataForBot(entry, raiders, bot);
        return entry;
    }

    /// <summary>
    /// Entries without user data, and entries the server marks as bots, are accepted once fake data
    /// has been generated. Real players are kept only if CharacterManager accepts their monsters.
    /// </summary>
    private bool MassageUserData(LeaderboardEntry match, List<Character> raiders)
    {
        bool isValid = false;

        if (match.u == null || match.bot_type != BotType.None) // Note: These already have had data generated
        {
            GenerateUserDataForBot(match, raiders);
            isValid = true;
        }
        else
        {
            if (match.u != null)
            {
                isValid = ManagerCollection.Get<CharacterManager>().MonstersAreValid(match.u);
            }
        }

        return isValid;
    }

    /// <summary>
    /// Pads the opponent's loc grid to at least MaxGeneratorGroups rows of MaxGeneratorsPerGroup
    /// rooms. Only rows that were too short get their existing values raised to at least 1; rows
    /// already long enough are kept as they are. With 3 groups and 4 rooms, [[2,0]] becomes
    /// [[2,1,1,1],[1,1,1,1],[1,1,1,1]].
    /// </summary>
    private void TouchUpUserData(LeaderboardEntry match, List<Character> raiders)
    {
        var group = ManagerCollection.Get<CurrencyGeneratorManager>();
        int maxGroups = group.MaxGeneratorGroups;
        int maxRooms = group.MaxGeneratorsPerGroup;
        int lowestLevel = 1;

        var user = match.u;
        int[][] correctedLocations;
        int arrayLength = user.loc != null ? user.loc.Length : 0;
        // When the grid already has enough rows, it is edited in place instead of being copied
        // into a new array.
        if (arrayLength < maxGroups)
        {
            correctedLocations = new int[maxGroups][];
        }
        else
        {
            correctedLocations = user.loc;
        }

        for (int groupIdx = 0; groupIdx < arrayLength; ++groupIdx)
        {
            var userLocation = user.loc[groupIdx];
            int subArrayLength = userLocation != null ? userLocation.Length : 0;
            if (subArrayLength < maxRooms)
            {
                int[] correctedRooms = new int[maxRooms];
                for (int roomIndex = 0; roomIndex < subArrayLength; ++roomIndex)
                {
                    correctedRooms[roomIndex] = Mathf.Max(userLocation[roomIndex], lowestLevel);
                }

                for (int roomIndex = subArrayLength; roomIndex < maxRooms; ++roomIndex)
                {
                    correctedRooms[roomIndex] = lowestLevel;
                }

                userLocation = correctedRooms;
            }

            correctedLocations[groupIdx] = userLocation;
        }

        for (int groupIdx = arrayLength; groupIdx < maxGroups; ++groupIdx)
        {
            var userLocation = new int[maxRooms];
            for (int roomIndex = 0; roomIndex < maxRooms; ++roomIndex)
            {
                userLocation[roomIndex] = lowestLevel;
            }

            correctedLocations[groupIdx] = userLocation;
        }

        user.loc = correctedLocations;
    }

    /// <summary>
    /// Adds a per-rarity level offset to each defender in the opponent setup. Tiers of 0 or below
    /// are treated as tier 4. Defenders of any other rarity get an offset of 0 but are still logged
    /// and re-leveled.
    /// </summary>
    private void ModifyDefenderLevels(int localPlayerTier)
    {
        if (m_levelOffsetData == null)
        {
            return;
        }

        int correctedTier = localPlayerTier;
        if (correctedTier <= 0)
        {
            correctedTier = 4;
        }

        PVPDefenseLevelOffsetDefinition defLevelDef = null;

        // Iterate over the level offset definitions until we find
        // the one that the tier exceeds the PVP tier of
        for (int i = 0; i < m_levelOffsetData.Count; i++)
        {
            if (m_levelOffsetData[i].PvPTier >= correctedTier)
            {
                defLevelDef = m_levelOffsetData[i];
            }
        }

        if (defLevelDef == null)
        {
            return;
        }

        var defenseSetupManager = ManagerCollection.Get<DefenseSetupManager>();
        DefenseSetup defenseSetup = defenseSetupManager.GetDefenseSetup(DefenseSetupType.OpponentPvPDefense);
        List<Defender> defenders = defenseSetup.Defenders;
        for (int i = 0; i < defenders.Count; ++i)
        {
            Defender d = defenders[i];
            int levelOffset = 0;
            switch (d.Definition.Rarity)
            {
                case Rarity.Epic:   levelOffset = defLevelDef.DefenseLevelOffsetEpic;     break;
                case Rarity.Rare:   levelOffset = defLevelDef.DefenseLevelOffsetRare;     break;
                case Rarity.Common: levelOffset = defLevelDef.DefenseLevelOffsetCommon;   break;
                default: break;
            }

            DKCLog.Debug("Boosting defender level for {0}. Base level is {1}, bossting by +{2}", d.ToString(), d.Level, levelOffset);

            d.SetLevel(d.Level + levelOffset);
        }
    }

    /// <summary>
    /// Overwrites match.u with fake defender, location and relic data scaled to the player's own
    /// collection and to the bot type, where None is treated as Medium. With a bot definition, its
    /// defenders are placed as listed; without one, random unlocked monsters are used.
    /// </summary>
    public void GenerateUserDataForBot(LeaderboardEntry match, List<Character> raiders, PVPRaidBotDefinition botDef = null)
    {
        BotType botType = match.bot_type == BotType.None ? BotType.Medium : match.bot_type;
        float botTypeFraction = (float) botType;
        botTypeFraction *= botTypeFraction;

        UserState userState = match.u ?? new AppServer.UserState();
        userState.level = Mathf.Max((int)botType, userState.level); // HACK: iOS has users with 0 levels - to avoid bots always victorious.

        CurrencyGeneratorManager group = ManagerCollection.Get<CurrencyGeneratorManager>();
        int maxGroups = group.MaxGeneratorGroups;
        int maxRooms = group.MaxGeneratorsPerGroup;

        // Calculate the average level of monsters.
        float averageMonsterLevel = 0.0f;
        for (int i = 0; i < raiders.Count; ++i)
        {
            averageMonsterLevel += raiders[i].Level;
        }
        // Divides by the raider count. GoRaiding rejects an empty selection, so the lists it
        // passes in are not empty.
        averageMonsterLevel /= raiders.Count;

        // Owned defenders are spread over the generator groups, rounding up: 10 defenders over 3
        // groups gives 4.
        int defendersPerGroup = Mathf.CeilToInt(ManagerCollection.Get<CharacterManager>().OwnedDefendersCount() / (float)maxGroups);

        int defenderMinCount = 0;
        int defenderMaxCount = 0;
        int defenderLevelOffsetMin = 0;
        int defenderLevelOffsetMax = 0;

        if (botType == BotType.Easy)
        {
            defenderMinCount = 1;
            defenderMaxCount = Mathf.Max(defendersPerGroup, 1);
            defenderLevelOffsetMin = -2;
            defenderLevelOffsetMax = 0;
        }
        else if (botType == BotType.Medium)
        {
            // Medium with 4 per group: min = max(3, 4) = 4 and max = max(5, 4) = 5.
            defenderMinCount = Mathf.Max(defendersPerGroup - 1, 4);
            defenderMaxCount = Mathf.Max(defendersPerGroup + 1, defenderMinCount);
            defenderLevelOffsetMin = -2;
            defenderLevelOffsetMax = 0;
        }
        else if (botType >= BotType.Hard)
        {
            defenderMinCount = 7;
            defenderMaxCount = 8;
            defenderLevelOffsetMin = -1;
            defenderLevelOffsetMax = 4;
        }

        // Every room in every group starts at level 1, whatever grid the entry had before.
        userState.loc = new int[maxGroups][];
        for (int i = 0; i < maxGroups; ++i)
        {
            userState.loc[i] = new int[maxRooms];
            for (int j = 0; j < maxRooms; ++j)
            {
                userState.loc[i][j] = 1;
            }
        }

        if (botDef != null)
        {
            int chosenDungeon = UnityEngine.Random.Range(0, maxGroups);
            userState.dloc = chosenDungeon;
            userState.mon = new List<Monster>(botDef.Defenders.Count);

            // Room index follows the position in the bot definition, so a skipped entry (empty ID
            // or level 0 or below) leaves its room empty instead of shifting later defenders.
            for (int defIdx = 0; defIdx < botDef.Defenders.Count; defIdx++)
            {
                PVPRaidBotDefinition.BotCharacterDefinition charDef = botDef.Defenders[defIdx];
                if ( ! string.IsNullOrEmpty(charDef.ID) && charDef.Level > 0)
                {
                    Monster monster = new Monster();
                    monster.id = charDef.ID;
                    monster.lvl = charDef.Level;
                    monster.loc = chosenDungeon;
                    monster.rm = defIdx;

                    userState.mon.Add(monster);
                }
            }
        }
        else
        {
            var unlockedMonsters = ManagerCollection.Get<CharacterManager>().GetUnlockedMonsters();
            var monsterIDs = new List<string>(unlockedMonsters.Count);
            for (int i = 0; i < unlockedMonsters.Count; ++i)
            {
                monsterIDs.Add(unlockedMonsters[i].ID);
            }
            monsterIDs.Shuffle();

            int randomMonsterCount = 0;
            int minPossibleMonsterCount = Mathf.Min(defenderMinCount, maxRooms);
            int maxPossibleMonsterCount = Mathf.Min(defenderMaxCount, maxRooms);
            // The upper bound is exclusive and both bounds are capped at the room count: Easy with
            // 4 per group and 6 rooms draws 1 to 3 monsters, and Medium with min 4 and max 5
            // always gives 4.
            randomMonsterCount = UnityEngine.Random.Range(minPossibleMonsterCount, maxPossibleMonsterCount);

            userState.mon = new List<Monster>(randomMonsterCount);
            
            int randomDungeon = UnityEngine.Random.Range(0,maxGroups);
            userState.dloc = randomDungeon;

            int[] randomRoomIndexes = new int[maxRooms];
            for (int i = 0; i < maxRooms; ++i)
            {
                randomRoomIndexes[i] = i;
            }
            randomRoomIndexes.Shuffle(1, maxRooms-1);

            for (int i = 0; i < randomMonsterCount; ++i)
            {
                // Shuffled unlocked IDs are taken in order, each index once, so the count is also
                // limited by how many monsters are unlocked.
                if (userState.mon.Count < monsterIDs.Count)
                {
                    // The offset is drawn with the exclusive upper bound: for -2 to 0 it is -2 or
                    // -1, so an average level of 5 gives level 3 or 4, never below 1.
                    var monsterLevel = Mathf.Max(Mathf.RoundToInt((averageMonsterLevel + UnityEngine.Random.Range(defenderLevelOffsetMin, defenderLevelOffsetMax))), 1);
                    var newMonster = new Monster();
                    int monIdx = userState.mon.Count;

                    newMonster.id = monsterIDs[monIdx];
                    newMonster.lvl = monsterLevel;
                    newMonster.loc = randomDungeon;
                    newMonster.rm = randomRoomIndexes[i];
                    userState.mon.Add(newMonster);
                }
            }
        }

        List<Artifact> ownedArtifacts = ManagerCollection.Get<ArtifactManager>().OwnedArtifacts;
        int ownedCount = ownedArtifacts.Count;

        // Candidate relics come from the shuffled list of all artifacts, and levels are based on
        // the player's owned artifacts. With none owned, the average level stays 0.
        List<Artifact> unlockedArtifactsCopy = new List<Artifact>(ManagerCollection.Get<ArtifactManager>().Artifacts.Count);
        unlockedArtifactsCopy.AddRange(ManagerCollection.Get<ArtifactManager>().Artifacts);
        unlockedArtifactsCopy.Shuffle();

        float averageArtefactLevel = 0.0f;
        if (ownedCount > 0)
        {
            for (int i = 0; i < ownedCount; ++i)
            {
                averageArtefactLevel += ownedArtifacts[i].Level;
            }
            averageArtefactLevel /= ownedCount;
        }

        int artifactMinCount = 0;
        int artifactMaxCount = 0;
        int artifactLevelOffsetMin = 0;
        int artifactLevelOffsetMax = 0;

        // Ranges for an owned count of 6: Easy draws from 0 to 2, Medium from 3 to 5 and Hard from
        // 6 to 10, all with exclusive maxima. The draw is then capped by the number of artifacts
        // available.
        if (botType == BotType.Easy)
        {
            artifactMinCount = 0;
            artifactMaxCount = Mathf.Max(ownedCount - 3, 0);
            artifactLevelOffsetMin = -2;
            artifactLevelOffsetMax = 0;
        }
        else if (botType == BotType.Medium)
        {
            artifactMinCount = Mathf.Max(ownedCount - 3, 0);
            artifactMaxCount = Mathf.Max(ownedCount, 0);
            artifactLevelOffsetMin = -2;
            artifactLevelOffsetMax = 1;
        }
        else if (botType >= BotType.Hard)
        {
            artifactMinCount = ownedCount;
            artifactMaxCount = ownedCount + 5;
            artifactLevelOffsetMin = -1;
            artifactLevelOffsetMax = 2;
        }

        int artifactCount = UnityEngine.Random.Range(artifactMinCount, artifactMaxCount);
        artifactCount = Mathf.Min(artifactCount, unlockedArtifactsCopy.Count);
        userState.rel = new List<Relic>(artifactCount);

        for (int i = 0; i < artifactCount; ++i)
        {
            int artifactLevel = Mathf.Max(Mathf.RoundToInt((averageArtefactLevel + UnityEngine.Random.Range(artifactLevelOffsetMin, artifactLevelOffsetMax))), 1);
            var newRelic = new Relic();
            newRelic.id = unlockedArtifactsCopy[i].Definition.ID;
            newRelic.lvl = artifactLevel;

            userState.rel.Add(newRelic);
        }

        // The entry is given the new state only at the end; when match.u was already set, the same
        // object has been filled in place.
        match.u = userState;
    }

    /// <summary>
    /// Calls OnPvPSpawn on every defender in the opponent setup. GoRaiding calls this just before
    /// StartPvPRaid.
    /// </summary>
    private void NotifyDefendersOfRaidStarted()
    {
        DefenseSetupManager defenseSetupManager = ManagerCollection.Get<DefenseSetupManager>();
        DefenseSetup defenseSetup = defenseSetupManager.GetDefenseSetup(DefenseSetupType.OpponentPvPDefense);
        List<Defender> defenders = defenseSetup.Defenders;
        for (int i = 0; i < defenders.Count; i++)
        {
            Defender d = defenders[i];
            d.OnPvPSpawn();
        }
    }

    /// <summary>
    /// All state changes go through here so that each one is logged and reaches StateChanged
    /// listeners.
    /// </summary>
    private void ChangeState(State newState)
    {
        m_state = newState;
        DKCLog.Log("** PVP step: " + m_state);
        OnStateChanged();
    }

    private void OnStateChanged()
    {
        if (StateChanged != null)
        {
            StateChanged(m_state);
        }
    }

    /// <summary>
    /// Setting the index to the bot count also makes the index check in GoRaiding fail, so bots
    /// stay skipped even if the flag is later read back as false.
    /// </summary>
    public void SkipBots()
    {
        m_isBotsDone = true;

        if (m_botData != null)
        {
            m_introBotIndex = m_botData.Count;
        }
    }

    #region IDataLoadable implementation
    /// <summary>
    /// Either database may fail to load and stay null. GoRaiding then skips bots, and
    /// ModifyDefenderLevels returns without changes.
    /// </summary>
    public void LoadData(IDataLoader loader)
    {
        loader.Load("Data/PVPRaidBotDatabase", ref m_botData);
        loader.Load("Data/PVPDefenseLevelOffsetDatabase", ref m_levelOffsetData);
    }
    #endregion

    #region IProfileDelegate implementation
    /// <summary>
    /// The profile system keys this delegate by its runtime type name.
    /// </summary>
    public string Id { get { return this.GetType().Name; } }

    public void SaveProfile()
    {
        KeyValueStorage.SetValue("PVPAttackRaidManager.IntroBotIndex", (Value)m_introBotIndex);
        KeyValueStorage.SetValue("PVPAttackRaidManager.IsBotsDone", (Value)m_isBotsDone);
    }

    public void LoadProfile()
    {
        // A saved bot index of 3 or more with no stored done flag is read as bots finished.
        // Otherwise the stored flag, or false, is used.
        m_introBotIndex = (int)KeyValueStorage.GetValue("PVPAttackRaidManager.IntroBotIndex", (Value)0);
        if (m_introBotIndex >= 3 && ! KeyValueStorage.Contains("PVPAttackRaidManager.IsBotsDone"))
        {
            m_isBotsDone = true;
        }
        else
        {
            m_isBotsDone = (bool)KeyValueStorage.GetValue("PVPAttackRaidManager.IsBotsDone", (Value)false);
        }
    }

    public void PostLoadProfile()
    {
    }
    #endregion

    /// <summary>
    /// The getters compare states with &gt;, so the declaration order from Nothing to
    /// DisplayingRaidResults is part of their behavior.
    /// </summary>
    public enum State
    {
        Nothing, //< Not in PVP
        Matchmaking, //< A match-making request is in progress
        SelectingOpponent, //< An opponent has been selected (intermediate state before transitioning dungeons)
        GoingToOpponentDungeon, //< We're loading the opponent's dungeon data
        Raiding, //< A PVP raid is in progress
        DisplayingRaidResults //<We're displaying the result stats to the player.  We've already sent our results to the server.
    }
}
