/// <summary>
/// The prompt to turn notifications on (PopupType.EnableNotifications): it only closes.
/// </summary>
public class EnableNotificationsPopup : Popup
{
    //Called By Button
    public void OnCloseClicked()
    {
        Close();
    }
}
