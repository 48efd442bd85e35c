using GooglePlayGames;
using GooglePlayGames.BasicApi;
using MelriLor.Core;
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Encapsulates the functionality of the platform being used. Varies between Game Center, Play Store etc for platform specific requirements such as authentication.
/// Will provide useful features for abstraction where required.
/// </summary>
public class PlatformServices : Singleton<PlatformServices>
{
    private const string GPGSRequestedSignInKey = "GPG_RequestedSignIn";
    private const string GPGSHasSignedInKey = "GPG_HasSignedIn";
    private const string GameCenterAuthenticateOnLaunchKey = "GameCenterAuthenticateOnLaunch";

    /// <summary>
    /// Delegate for authentication results.
    /// </summary>
    public Action<bool> OnAuthenticated;

    /// <summary>
    /// Delegate for when game quits.
    /// </summary>
    public Action OnQuittingGame;

    public PlatformServices() { }

    /// <summary>
    /// One time initialisation calls to the platform. This occurs as soon as the app opens and a singleton has been instantiated.
    /// </summary>
    public void Initialise()
    {
		// Saved games are enabled in the configuration, which is set before Activate; Authenticate
		// uses PlayGamesPlatform.Instance, so this runs first.
		PlayGamesClientConfiguration configuration = new PlayGamesClientConfiguration.Builder()
			.EnableSavedGames()
			.Build();

	    PlayGamesPlatform.InitializeInstance(configuration);
        PlayGamesPlatform.Activate();
    }

    /// <summary>
    /// Get authenticated and signed in by your chosen platform. Request can be set to be silent if the user has already signed in before.
    /// </summary>
    /// <param name="onAuthenticated">Delegate param of whether the user is signed in or not.</param>
    public void Authenticate(Action<bool> onAuthenticated)
    {
        // Not from launch, so this request is never silent.
        Authenticate(false, onAuthenticated);
    }

    /// <summary>
    /// Get authenticated and signed in by your chosen platform. Request can be set to be silent if the user has already signed in before.
    /// Set onLaunch if the authentication attempt is coming from the app launch. If it has already been called from the same launch, this won't try and execute again.
    /// </summary>
    /// <param name="onLaunch">Is this from the app launching, or from a button push.</param>
    /// <param name="onAuthenticatedCallback">Delegate param of whether the user is signed in or not.</param>
    public void Authenticate(bool onLaunch, Action<bool> onAuthenticatedCallback)
    {
        // We are using SilentSignIn to see if the user has ever signed in before. If they have, we don't want to show dialogs.
        bool silentSignIn = PlayerPrefs.GetInt(GPGSRequestedSignInKey, 0) == 1;
        // The flag is written before the result arrives, so the next launch signs in silently even
        // if this attempt fails or is cancelled. Silent sign-in is used only when both this flag
        // was already set and the call comes from launch.
        PlayerPrefs.SetInt(GPGSRequestedSignInKey, 1);
        
        // Actual GPG authenticate call is here.
		PlayGamesPlatform.Instance.Authenticate((bool success) =>
        {
            if (success)
            {
                // If the authentication was successful we save the value for subsequent launches.
                PlayerPrefs.SetInt(GPGSHasSignedInKey, 1);

                if (PlayGamesPlatform.Instance.IsAuthenticated())
                {
                    // Each successful authentication starts a watcher that clears both flags once
                    // the user signs out, so the next attempt shows the dialog again.
                    StartCoroutine(CheckForSignOut());
                }
            }

            // Runs on failure too, with success false.
            FireOnAuthenticatedCallbacks(onAuthenticatedCallback, success);
        }, silentSignIn && onLaunch);		// Silent Sign In, and call silent sign in if this request is from the launch of the application.
    }

    /// <summary>
    /// Fires any authenticated callbacks.
    /// </summary>
    /// <param name="onAuthenticatedCallback">Callback to play if its being handled with one.</param>
    /// <param name="success">The result from authentication.</param>
    private void FireOnAuthenticatedCallbacks(Action<bool> onAuthenticatedCallback, bool success)
    {
        if (onAuthenticatedCallback != null)
        {
            // The per-call callback fires before the shared OnAuthenticated listeners.
            onAuthenticatedCallback(success);
        }
        if (OnAuthenticated != null)
        {
            OnAuthenticated(success);
        }
    }

    /// <summary>
    /// Waits for the platform to sign out before resetting prefs. This occurs when sign out is called on an authenticated service. (Play Store for android)
    /// </summary>
    /// <returns>Used to wait until Play store has signed out</returns>
    private IEnumerator CheckForSignOut()
    {
        yield return new WaitWhile(() => PlayGamesPlatform.Instance.IsAuthenticated());

        // If we receive a signout call from play store, reset this so the next call to auth will receive the dialog and IsAuthenticated isn't set.
        PlayerPrefs.SetInt(GPGSRequestedSignInKey, 0);
        PlayerPrefs.SetInt(GPGSHasSignedInKey, 0);
    }

    public void QuitGame()
    {
        StartCoroutine(QuitGameCoroutine());
    }
    
    private IEnumerator QuitGameCoroutine()
    {
        if (OnQuittingGame != null)
        {
            OnQuittingGame();
            // Quitting waits until a listener sets OnQuittingGame to null; while it stays set,
            // Application.Quit is never reached.
            yield return new WaitUntil(() => OnQuittingGame == null);
        }
        
        Application.Quit();
    }
}
