using MelriLor.Core;
using UnityEngine;

/// <summary>
/// A popup to prompt the player they have  not enough gold. Created since there's nowhere to investigate when it comes to how the popups scenes are populated.
/// </summary>
public class NotEnoughGoldPopup : Popup
{
    private void OnEnable()
    {
        // Plays on every enable, not only the first time.
        ManagerCollection.Get<SoundManager>().PlaySoundType(SFXAudioKey.UI_Generic_PopupOpen);
    }
    public void _Store()
    {
        // The gold store position is queued before the Store popup is shown.
        ManagerCollection.Get<PurchaseManager>().SetQueueScoreState(PurchaseManager.StorePosition.Gold);

        Close();
        ManagerCollection.Get<SceneTransitionManager>().ShowPopup(PopupType.Store);
    }
   
}
