/// <summary>
/// Pause menu for a PVP battle: enabling it plays the popup-open sound, resume just closes it, and
/// forfeit closes it and then forfeits through the raid manager.
/// </summary>
public class PVPBattlePausePopup : Popup
{
    private void OnEnable()
    {
        ManagerCollection.Get<SoundManager>().PlaySoundType(SFXAudioKey.UI_Generic_PopupOpen);
    }

    public void ForfeitClicked()
    {
        Close();
        ManagerCollection.Get<OnlineServiceManager>().AttackRaidManager.Forfeit();
    }

    public void ResumeClicked()
    {
        Close();
    }
}
