/// <summary>
/// The systems that can block the player's input while they are busy (see InputManager).
/// </summary>
public enum InputBlockFlags
{
    PopupLoading,
    EnvironmentScroll,
    IVIWheelSpin,
    NameEntryProcessing,
    PVPHubProcessing,
    RaidResults
}
