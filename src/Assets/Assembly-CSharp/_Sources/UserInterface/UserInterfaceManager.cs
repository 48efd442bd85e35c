/*
 * Controls the top bar, the bottom bar and the raid screens based on game state. SetUIState passes
 * its flags to the top bar and shows the bottom bar only when the BottomBar flag is set. While the
 * remote-dungeon flag is on, every requested state is forced to None. Raid start and cleanup
 * events from RaidManager are hooked in Initialise and removed in Shutdown. They show the PvP raid
 * UI or drive the auto-tap button.
 */
using MelriLor;
using UnityEngine;

public class UserInterfaceManager : SingletonInstance<UserInterfaceManager>, IInitialised
{
    [SerializeField]
    TopBar m_topbar;
    
    public TopBar TopBar { get { return m_topbar; } }

    [SerializeField]
    BottomBar m_bottombar;

    [SerializeField]
    private PVPRaidUI m_raidUI;
    public PVPRaidUI PvPRaidUI { get { return m_raidUI; } }

    [SerializeField]
    private PVPDefenseSetupUI m_defenseSetupUI;
    public PVPDefenseSetupUI PVPDefenseSetupUI { get { return m_defenseSetupUI; } }

    [SerializeField]
    private AutoTapBtn m_autoTapButton;

    /// <summary>
    /// While true, SetUIState ignores its argument and applies None.
    /// </summary>
    private bool m_inRemoteDungeon = false;

    public void Initialise()
    {
        ManagerCollection.Get<RaidManager>().OnRaidStarted += HandleRaidStarted;
        ManagerCollection.Get<RaidManager>().OnRaidCleanUp += HandleRaidCleanUp;

        m_topbar.Initialise();
    }

    public void Shutdown()
    {
        ManagerCollection.Get<RaidManager>().OnRaidStarted -= HandleRaidStarted;
        ManagerCollection.Get<RaidManager>().OnRaidCleanUp -= HandleRaidCleanUp;

        m_topbar.Shutdown();
    }

    public void SetUIState(UIStateFlags state)
    {
        if (m_inRemoteDungeon)
        {
            state = UIStateFlags.None;
        }

        m_topbar.SetState(state);
        m_bottombar.Show((state & UIStateFlags.BottomBar) != 0);
    }

    /// <summary>
    /// Clearing the flag does not restore the bars, so a later SetUIState call is needed to show
    /// them again.
    /// </summary>
    public void SetInRemoteDungeon(bool value)
    {
        m_inRemoteDungeon = value;
        if (m_inRemoteDungeon)
        {
            SetUIState(UIStateFlags.None);
        }
    }

    public void ToggleGameCenter()
    {
        // The button toggles only when Google Play Games services are available, and its active
        // state flips on each call.
        if (!ManagerCollection.Get<RestrictionsManager>().IsGooglePlayGamesServicesAvailable)
        {
            return;
        }

        GameObject gameCenterButton = m_topbar.GameCenterButton;

        if (gameCenterButton != null)
        {
            gameCenterButton.SetActive(!gameCenterButton.activeSelf);
        }
    }

    public void EnterPvPDefenseSetup()
    {
        m_defenseSetupUI.gameObject.SetActive(true);
    }

    private void HandleRaidStarted(Raid raid)
    {
        // PvP raids show and enable the raid UI, while other raids only notify the auto-tap
        // button.
        if (raid.IsPvP())
        {
            m_raidUI.gameObject.SetActive(true);
            m_raidUI.EnableUI();
        }
        else
        {
            m_autoTapButton.RaidStart(raid);
        }
    }

    private void HandleRaidCleanUp(Raid raid)
    {
        // This runs for every raid type, so the raid UI is disabled and hidden even after a
        // non-PvP raid.
        if (m_raidUI != null)
        {
            m_raidUI.DisableUI();
            m_raidUI.gameObject.SetActive(false);
        }

        // Non-PvP cleanup ends auto-tap both on the button and in AutoTapManager.
        if (!raid.IsPvP())
        {
            m_autoTapButton.RaidEnd();
            ManagerCollection.Get<AutoTapManager>().Deactivate();
        }
    }
}
