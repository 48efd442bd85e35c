// Stand-in for the PCubed client's Error codes: the request outcomes the game checks for.
namespace MelriLor.PCubed
{
    public enum Error
    {
        None = 0,
        UnknownError = 1000,
        TimeOut = 1001,
        InvalidSession = 1002,
        ExpiredSession = 1003,
        LoginFailed = 1004,
        UserBanned = 1005,
        InvalidFacebookToken = 1006,
        InvalidGoogleToken = 1007,
        InvalidReceipt = 1008,
        UpgradeRequired = 1009
    }
}
