using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Whether the player can interact: each system (popup loading, raid results, a wheel spin...) can block input
/// while it works, and input is enabled again once no system blocks it.
/// </summary>
public class InputManager : MonoBehaviour
{
    private readonly HashSet<InputBlockFlags> m_blockingSystems = new HashSet<InputBlockFlags>();

    public bool IsEnabled
    {
        get { return m_blockingSystems.Count == 0; }
    }

    public void DisableSystem(InputBlockFlags system)
    {
        if (m_blockingSystems.Add(system))
        {
            DKCLog.Debug("InputManager | Input blocked by {0}", system);
        }
    }

    public void EnableSystem(InputBlockFlags system)
    {
        if (m_blockingSystems.Remove(system))
        {
            DKCLog.Debug("InputManager | Input no longer blocked by {0}", system);
        }
    }
}
