// Stand-in for the PCubed client's PrivateUserStateService: the game only looks it up, so it offers nothing more.
namespace MelriLor.PCubed.Services
{
    public class PrivateUserStateService : OnlineService
    {
    }
}
