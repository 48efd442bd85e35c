using UnityEngine;
using MelriLor.Core;
using Fabric.Crashlytics;
using System.Diagnostics;

/// <summary>
/// Controls what to do when the back button is pressed
/// </summary>
public class BackButtonManager : MonoBehaviour
{
    /// <summary>
    /// The web view that is currently being shown, if there is one
    /// </summary>
    private WebView m_currentWebView;
    /// <summary>
    /// The web view that is currently being shown, if there is one
    /// </summary>
    public WebView CurrentWebView
    {
        get { return m_currentWebView; }
        set { m_currentWebView = value; }
    }

    /// <summary>
    /// Process the input states
    /// </summary>
    private void Update()
    {
        // If the user has pressed the back button
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // An open web view takes priority over everything else: back only hides it.
            if (m_currentWebView != null && !m_currentWebView.Closed)
            {
                m_currentWebView.Hide();
                return;
            }

            //If our app hasn't initialized yet, have our splash screen quit the app
            if (!App.HasInitialized)
            {
                // Before App.HasInitialized is set, back quits straight away with no confirmation
                // flow.
                Application.Quit();
                return;
            }

            // Get our scene transition for performing scene swaps
            SceneTransitionManager sceneManager = GetManager<SceneTransitionManager>();

            // If we're showing the exit confirmation, interpret this as canceling the exit
            if (sceneManager.CurrentPopupType == PopupType.ExitConfirmation)
            {
                // A second back press while the exit confirmation is showing goes to the scene
                // manager instead of starting another exit flow.
                sceneManager.BackPressed();
                return;
            }

            // Get our main input manager to control which buttons are interactive
            InputManager inputManager = GetManager<InputManager>();

            // If the user currently can't interact with anything, then exit the app
            if (!inputManager.IsEnabled)
            {
                // With input disabled there is no other way out, so back starts the exit flow.
                sceneManager.StartExitAppFlow();
                return;
            }

            TutorialManager tutorialManager = GetManager<TutorialManager>();

            // If there's a tutorial view controller, tell it the back button has been pressed.
            // It may return false which would result in the popup closing, so don't check any further
            // since we don't want the app to exit.
            if (tutorialManager.ViewController != null && tutorialManager.ViewController.BackPressed())
                return;

            // If a tutorial is active and we're not on a safe popup type and there isn't a safe tutorial view controller
            // to use the back button, then interpret the back button as quitting the app since there's
            // no other way to exit the app when the back button is disabled in the tutorial mode.
            if (tutorialManager.IsTutorialActive())
            {
                // Only these popups let the press reach the normal handling below while a tutorial
                // is active. Any other popup starts the exit flow.
                bool isOnSafePopupType =
                    sceneManager.CurrentPopupType == PopupType.ChestSummary ||
                    sceneManager.CurrentPopupType == PopupType.RaidSummary ||
                    sceneManager.CurrentPopupType == PopupType.PvPAttackResults ||
                    sceneManager.CurrentPopupType == PopupType.RateGame ||
                    sceneManager.CurrentPopupType == PopupType.EnableNotifications ||
                    sceneManager.CurrentPopupType == PopupType.PvPDefenseResults ||
                    //This is important! Returning false here while a confirmation is displayed will pop another one on!
                    sceneManager.CurrentPopupType == PopupType.ExitConfirmation;

                bool hasSafeViewController = tutorialManager.ViewController != null && tutorialManager.ViewController.IsBackButtonAllowed;

                // Either condition is enough to skip the forced exit.
                bool isSafeToBackButton = isOnSafePopupType || hasSafeViewController;

                if (!isSafeToBackButton)
                {
                    sceneManager.StartExitAppFlow();
                    return;
                }
            }

            // Tell the scene manager to respond
            if (sceneManager.BackPressed() != BackPressedResult.NotHandled) { return; }

            //Check if we're trying to back out of a raid
            if (ShouldPauseRaids())
            {
                //If we're in a raid, show the pause popup
                sceneManager.ShowPopup(PopupType.PvPBattlePause);
                // This is reached only when the scene manager did not handle the press.
                return;
            }

            //Special cases for defense. Currently this entire class is a mess.
            PVPDefenseSetupUI defenseUI = GetDefenseSetupUI();
            // This is read before saving, and the same flag is checked again after DoneClicked.
            bool inDefenseSetup = GetManager<CharacterManager>().InPvPDefenseSetup;

            //If we're in the defense setup, force saving the setup
            if (defenseUI != null && inDefenseSetup)
            {
                // A save is forced only when the setup UI exists and the character manager reports
                // defense setup.
                defenseUI.DoneClicked();
            }

            // This is read again after DoneClicked. If setup is still active, the press ends here
            // and does not exit.
            if (GetManager<CharacterManager>().InPvPDefenseSetup)
            {
                //If we're still in the defense setup after saving, don't quit the game (for a bit)
                return;
            }

            //Clearly do not remove the following. There is an Apple Review team making sure you don't. #applereview
            sceneManager.StartExitAppFlow();
        }
    }

    /// <summary>
    /// Gets a specified manager.
    /// </summary>
    /// <typeparam name="T">The type of the Manager to find.</typeparam>
    /// <returns>The specified manager so you can scream at this annoying but wonderful monster.</returns>
    T GetManager<T>() where T : MonoBehaviour
    {
        // If a manager is missing, a custom exception is recorded with a full stack trace and null
        // is returned.
        T manager = ManagerCollection.Get<T>();
        if (manager == null)
        {
            // Crashlytics log additions
            Crashlytics.RecordCustomException("MissingManagerException", "Couldn't find " + typeof(T), new StackTrace(true));
            return null;
        }
        return manager;
    }

    /// <summary>
    /// Should pause the raids?
    /// </summary>
    /// <returns>Should pause the raids???</returns>
    bool ShouldPauseRaids()
    {
        var raidManager = GetManager<RaidManager>();
        // The pause popup needs all three: the player is in a raid, the current raid is active,
        // and RaidShouldPause is false.
        var shouldPause = raidManager.IsInRaid() && RaidManager.IsActive(raidManager.GetCurrentPvPRaid()) && !raidManager.RaidShouldPause();
        return shouldPause;
    }

    /// <summary>
    /// Finds and returns the defense UI object.
    /// </summary>
    /// <returns>The defense UI object.</returns>
    PVPDefenseSetupUI GetDefenseSetupUI()
    {
        return SingletonInstance<UserInterfaceManager>.Instance.PVPDefenseSetupUI;
    }
}
