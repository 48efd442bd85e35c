using System;

/// <summary>
/// The saved key/value payload of an inbox message.
/// </summary>
[Serializable]
public class InboxData : MelriLor.Core.Collections.SerializableDictionary<string, string>
{
}
