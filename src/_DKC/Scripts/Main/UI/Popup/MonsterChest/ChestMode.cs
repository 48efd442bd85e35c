/// <summary>
/// How a chest's contents are shown once opened.
/// </summary>
public enum ChestMode
{
    Inbox
}
