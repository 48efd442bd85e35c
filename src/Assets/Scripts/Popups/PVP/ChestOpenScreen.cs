/// <summary>
/// The chest summary popup (PopupType.ChestSummary): ChestRewardManager fills its ChestOpenSummary with what a
/// chest gave, and the player closes it with its continue button (Popup._Close) or the back button.
/// </summary>
public class ChestOpenScreen : Popup
{
}
