using System.Collections.Generic;
using Clicker.Core;
using UnityEngine;

/// <summary>
/// Runs the defenders of the defense setup in play: their spells, attacks, health regeneration and reviving,
/// every frame and over the time spent away from the game. Defenders taken out of play lose their spells' effects.
/// </summary>
public class CharacterAssignmentManager : MonoBehaviour, IUpdatable
{
    private List<Defender> m_updating = new List<Defender>();
    private List<Defender> m_previous = new List<Defender>();

    public void UpdateTime(double deltaTime)
    {
        DefenseSetup setup = CharacterManager.GetCurrentSetup();
        List<Defender> swap = m_previous;
        m_previous = m_updating;
        m_updating = swap;
        m_updating.Clear();
        if (setup != null)
        {
            m_updating.AddRange(setup.Defenders);
        }

        for (int i = 0; i < m_previous.Count; i++)
        {
            if (!m_updating.Contains(m_previous[i]))
            {
                m_previous[i].StopAllEffects();
            }
        }

        for (int i = 0; i < m_updating.Count; i++)
        {
            m_updating[i].AssignedUpdate(deltaTime);
        }
    }

    public void AddTime(double deltaTime)
    {
        UpdateTime(deltaTime);
    }
}
