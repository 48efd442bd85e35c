/// <summary>
/// The tabs of the RaiderPicker: the staff (monsters) to raid with, or the spell cards.
/// </summary>
public enum TabState
{
    Staff = 0,
    Spells = 1
}
