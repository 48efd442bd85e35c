using System.Collections.Generic;

/// <summary>
/// The traps a defense setup draws from by ID: the player's own (local), or copies made for an opponent's dungeon.
/// </summary>
public class TrapCollection
{
    private TrapManager m_manager;
    private bool m_isLocal;
    private Dictionary<string, Trap> m_remoteTraps = new Dictionary<string, Trap>();

    public TrapCollection(TrapManager manager, bool isLocal)
    {
        m_manager = manager;
        m_isLocal = isLocal;
    }

    // The player's trap, or the opponent's copy (made the first time it is asked for)
    public Trap GetTrap(string id)
    {
        if (string.IsNullOrEmpty(id))
        {
            return null;
        }
        if (m_isLocal)
        {
            return m_manager.GetTrapByStringId(id);
        }

        Trap trap;
        if (!m_remoteTraps.TryGetValue(id, out trap))
        {
            trap = m_manager.CreateRemoteTrap(id);
            if (trap != null)
            {
                m_remoteTraps.Add(id, trap);
            }
        }
        return trap;
    }
}
