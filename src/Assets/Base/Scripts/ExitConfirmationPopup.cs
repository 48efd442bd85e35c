using UnityEngine;

/// <summary>
/// Asks the player whether to quit the game. SceneTransitionManager's exit flow (StartExitAppFlow) waits for it to
/// close and, on Confirm, saves and quits the app.
/// </summary>
public class ExitConfirmationPopup : Popup
{
    public enum Result
    {
        Cancel,
        Confirm
    }

    private static Result s_popupResult = Result.Cancel;

    /// <summary>The answer given to the last exit confirmation shown.</summary>
    public static Result PopupResult
    {
        get { return s_popupResult; }
    }

    protected override void Awake()
    {
        base.Awake();
        s_popupResult = Result.Cancel;
    }

    private void OnEnable()
    {
        ManagerCollection.Get<SoundManager>().PlaySoundType(SFXAudioKey.UI_Generic_PopupOpen);
    }

    /// <summary>Quit button: closes straight away (the app is quitting, no closing animation) so the exit flow goes on to save and quit.</summary>
    public void _Confirm()
    {
        s_popupResult = Result.Confirm;
        CloseNow();
    }

    /// <summary>Stay button: back to the game.</summary>
    public void _Cancel()
    {
        s_popupResult = Result.Cancel;
        Close();
    }

    /// <summary>The back button on this popup cancels the exit; the popup is then closed by the scene manager.</summary>
    public override bool BackPressed()
    {
        s_popupResult = Result.Cancel;
        return false;
    }
}
