using System;

/// <summary>
/// An inbox message as saved in the profile (JSON): its state, its ids and its data as strings.
/// </summary>
[Serializable]
public class SavedInboxMessage
{
    public string GUID = string.Empty;
    public bool IsLocallyRead;
    public bool IsSeen;
    public int RecipientType;
    public int MessageType;
    public int TypedMessageID;
    public int EventID;
    public long ExpiryTime;
    public InboxData Data = new InboxData();

    public DateTime ExpiryDate
    {
        get { return ExpiryTime > 0 ? DKCTime.ToDateTime(ExpiryTime) : DateTime.MaxValue; }
    }

    public bool HasExpired()
    {
        if (ExpiryTime <= 0)
        {
            return false;
        }

        if (Data != null)
        {
            string neverExpires;
            if (Data.TryGetValue(InboxManager.Fields.NeverExpires, out neverExpires)
                && string.Equals(neverExpires, InboxManager.Fields.ToggleOn, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
        }

        return ExpiryTime <= DKCTime.UtcNowTimestamp;
    }
}
