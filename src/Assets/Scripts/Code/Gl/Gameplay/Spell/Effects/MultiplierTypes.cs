// Most callers name it Clicker.Core.MultiplierTypes; a few global files use it without the using.
global using MultiplierTypes = Clicker.Core.MultiplierTypes;

using System;

namespace Clicker.Core
{
    /// <summary>
    /// Kinds of gold multiplier, used as filters when working out output: a multiplier counts when its kind
    /// shares a bit with the filter. OnlyOnline / OnlyOffline pick the app state the output is worked out for.
    /// </summary>
    [Flags]
    public enum MultiplierTypes
    {
        Spell = 1 << 0,
        Trophy = 1 << 1,
        Wheel = 1 << 2,
        Present = 1 << 3,
        OnlyOnline = 1 << 4,
        OnlyOffline = 1 << 5,
        // Spell effects that update while they last (gold production boosts): a kind of Spell.
        UpdatableActionableSpell = Spell | 1 << 6,

        OnlineSpellOrTrophy = Spell | Trophy | OnlyOnline,
        AllOnline = Spell | Trophy | Wheel | Present | UpdatableActionableSpell | OnlyOnline,
        AllOffline = Spell | Trophy | Wheel | Present | UpdatableActionableSpell | OnlyOffline
    }
}
