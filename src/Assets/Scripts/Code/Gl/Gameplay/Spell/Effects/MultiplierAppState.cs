namespace Clicker.Core
{
    /// <summary>
    /// When a multiplier applies: always, only while the app is in use, or only while it is away (offline earnings).
    /// </summary>
    public enum MultiplierAppState
    {
        Any = 0,
        OnlyFocused = 1,
        OnlyUnfocused = 2
    }
}
