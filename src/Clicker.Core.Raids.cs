/// <summary>
/// The raid part of the Clicker core. The raid types themselves (Raid, RaidManager, Audit, PVPRaid ...) are
/// declared in the global namespace; files of the room UI import this namespace.
/// </summary>
namespace Clicker.Core.Raids
{
}
