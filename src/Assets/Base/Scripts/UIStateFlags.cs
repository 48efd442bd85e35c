using System;

/// <summary>
/// Which parts of the game's UI bars are shown; SceneTransitionManager builds them from a popup's UIState.
/// </summary>
[Flags]
public enum UIStateFlags
{
    None = 0,
    BottomBar = 1 << 0,
    NavigationBar = 1 << 1,
    TopBarInteractive = 1 << 2,
    Wheel = 1 << 3,
    WheelIfCTA = 1 << 4,
    LimitedTimeOffer = 1 << 5,
    Currency = 1 << 6,
    NoPoison = 1 << 7,
    // Marks a currency bar shown without the wheel: it carries no wheel bit.
    CurrencyNoWheel = 1 << 8,
    CurrencyNoPoison = Currency | NoPoison,

    // The game screen's top bar: navigation, settings, the wheel and the offers.
    TopBar = NavigationBar | TopBarInteractive | Wheel | LimitedTimeOffer
}
