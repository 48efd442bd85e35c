/// <summary>
/// How the ChestInfoPopup offers the chest: no buy buttons, info only, or bought with raid keys.
/// </summary>
public enum ChestInfoDisplayType
{
    Off = 0,
    InfoOnly = 1,
    PurchaseWithKeys = 2
}
