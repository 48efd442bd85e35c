using UnityEngine;

/// <summary>
/// The screen for setting up the dungeon other players raid: shown over the defense location while the player places
/// monsters and traps; Done saves the setup to the server and goes back to the PvP hub.
/// </summary>
public class PVPDefenseSetupUI : MonoBehaviour
{
    private bool m_inSetup = false;

    private void OnEnable()
    {
        // Only opened from the game (UserInterfaceManager.EnterPvPDefenseSetup), never on its own while loading
        if (!EnvironmentManager.IsInitialised)
        {
            gameObject.SetActive(false);
            return;
        }

        ManagerCollection.Get<DefenseSetupManager>().ChangeActiveSetupType(DefenseSetupType.OwnPvPDefense);
        SingletonInstance<EnvironmentManager>.Instance.EnterPvPDefenseSetup();
        ManagerCollection.Get<SceneTransitionManager>().ToggleUI(SceneTransitionManager.UIState.ShowNoBars);
        m_inSetup = true;
    }

    //Called By Button
    public void DoneClicked()
    {
        if (!m_inSetup)
        {
            return;
        }
        m_inSetup = false;

        ManagerCollection.Get<DefenseSetupManager>().ChangeActiveSetupType(DefenseSetupType.OwnAuditDefense);
        SingletonInstance<EnvironmentManager>.Instance.ExitPvPDefenseSetup();
        ManagerCollection.Get<SoundManager>().PlaySoundType(SFXAudioKey.UI_Button_Generic);

        // Back in the player's own dungeon: send the new defense to the server
        ManagerCollection.Get<OnlineServiceManager>().SubmitDungeonState();

        gameObject.SetActive(false);

        SceneTransitionManager sceneManager = ManagerCollection.Get<SceneTransitionManager>();
        sceneManager.ToggleUI(SceneTransitionManager.UIState.ShowBothBars);
        sceneManager.ShowPopup(PopupType.PvPHub);
    }
}
