/// <summary>
/// The daily login calendar popup (PopupType.Mission): its scene holds the DailyLoginScreen and its day items.
/// Claiming a day's chest shows the chest summary over it; DailyLoginManager finishes the claim once this popup is on
/// top again. The player closes it with its close button (Popup._Close) or the back button.
/// </summary>
public class DailyLoginPopup : Popup
{
}
