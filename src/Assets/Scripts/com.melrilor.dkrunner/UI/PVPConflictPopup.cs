/// <summary>
/// ContinueConfirmed holds true after continue and false after back; both buttons close the popup.
/// </summary>
public class PVPConflictPopup : Popup
{
    public bool ContinueConfirmed { get; set; }

    public void ContinueClicked()
    {
        ContinueConfirmed = true;
        Close();
    }

    public void BackClicked()
    {
        ContinueConfirmed = false;
        Close();
    }
}
