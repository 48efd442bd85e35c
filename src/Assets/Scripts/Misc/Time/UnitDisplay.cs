/// <summary>
/// How the units of a formatted value (days, hours, minutes, seconds) are named.
/// </summary>
public static class UnitDisplay
{
    public enum DisplayNames
    {
        Full,
        Abbreviated
    }
}
