using UnityEngine;

/// <summary>
/// The prompt to rate the game that the rate game trigger opens: rating opens the store page and stops the prompts, later closes it.
/// </summary>
public class RateGamePopup : Popup
{
    //Called By Button
    public void OnRateClicked()
    {
        ManagerCollection.Get<RateGameTrigger>().DisableTriggers();
        Application.OpenURL(Links.RateGame());
        Close();
    }

    //Called By Button
    public void OnLaterClicked()
    {
        Close();
    }
}
