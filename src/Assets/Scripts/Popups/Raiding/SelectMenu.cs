/// <summary>
/// The menu that opened the collectable info popup, which decides the popup's buttons.
/// </summary>
public enum SelectMenu
{
    DefensePicker,
    RaidSelect,
    FomoStore
}
