using MelriLor.Core;
using UnityEngine;

/// <summary>
/// A popup to prompt the player they have  not enough Raid Keys. Created since there's nowhere to investigate when it comes to how the popups scenes are populated.
/// </summary>
public class NotEnoughRaidKeysPopup : Popup
{
    private void OnEnable()
    {
        // Plays on every enable, not only the first time.
        ManagerCollection.Get<SoundManager>().PlaySoundType(SFXAudioKey.UI_Generic_PopupOpen);
    }
    public void _Store()
    {
        // The keys position is queued before the PvP hub popup is shown.
        ManagerCollection.Get<PurchaseManager>().SetQueuePvpScoreState(PurchaseManager.PVPHubPosition.Keys);

        CloseNow();
        ManagerCollection.Get<SceneTransitionManager>().ShowPopup(PopupType.PvPHub);
    }
}
