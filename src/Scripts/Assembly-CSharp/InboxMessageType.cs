/// <summary>
/// The kinds of inbox message; the value is saved with client-only and local messages.
/// </summary>
public enum InboxMessageType
{
    CustomerSupport = 0,
    GlobalGift = 1,
    CommandMessage = 2,
    Raided = 3,
    ExternalDeeplink = 4,
    LeaderboardEvent = 5,
    DailyLoginEvent = 6,
    LimitedTimeOffer = 7
}
