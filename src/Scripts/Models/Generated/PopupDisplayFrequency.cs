/// <summary>
/// How often a limited time offer's popup shows on a day of its event.
/// </summary>
public enum PopupDisplayFrequency
{
    Never = 0,
    EverySession = 1,
    FirstSessionOfDay = 2,
    FirstEventSession = 3
}
