using System.Collections.Generic;

/// <summary>
/// The defenders a defense setup draws from by ID: the player's own (local), or copies made for an opponent's dungeon.
/// </summary>
public class CharacterCollection
{
    private CharacterManager m_manager;
    private bool m_isLocal;
    private Dictionary<string, Defender> m_remoteDefenders = new Dictionary<string, Defender>();

    public CharacterCollection(CharacterManager manager, bool isLocal)
    {
        m_manager = manager;
        m_isLocal = isLocal;
    }

    // The player's defender, or the opponent's copy (made the first time it is asked for)
    public Defender GetDefender(string id)
    {
        if (string.IsNullOrEmpty(id))
        {
            return null;
        }
        if (m_isLocal)
        {
            return m_manager.GetDefenderByStringId(id);
        }

        Defender defender;
        if (!m_remoteDefenders.TryGetValue(id, out defender))
        {
            defender = m_manager.CreateRemoteDefender(id);
            if (defender != null)
            {
                m_remoteDefenders.Add(id, defender);
            }
        }
        return defender;
    }
}
