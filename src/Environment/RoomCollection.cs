using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The rooms of the environment, top to bottom, as the EnvironmentConstructor builds them.
/// </summary>
public class RoomCollection : MonoBehaviour
{
    private List<RoomUI> m_rooms = new List<RoomUI>();
    private float m_roomSpacing = 0f;

    public int Count
    {
        get { return m_rooms.Count; }
    }

    /// <summary>Starts a new set of rooms, placed roomSpacing apart (negative: downwards).</summary>
    public void Configure(float roomSpacing)
    {
        m_roomSpacing = roomSpacing;
        m_rooms.Clear();
    }

    /// <summary>Adds the next room, sets it up with its index and makes the collection tall enough to hold it.</summary>
    public void AddRoom(RoomUI room)
    {
        room.Initialise(m_rooms.Count);
        m_rooms.Add(room);

        RectTransform rectTransform = transform as RectTransform;
        if (rectTransform != null)
        {
            rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, m_rooms.Count * Mathf.Abs(m_roomSpacing));
        }
    }

    public RoomUI GetRoom(int index)
    {
        return index >= 0 && index < m_rooms.Count ? m_rooms[index] : null;
    }

    public void GoingToPvP()
    {
        for (int i = 0; i < m_rooms.Count; i++)
        {
            m_rooms[i].GoingToPvP();
        }
    }

    public void ReturningFromPvP()
    {
        for (int i = 0; i < m_rooms.Count; i++)
        {
            m_rooms[i].ReturningFromPvP();
        }
    }

    public void EnteringDefenseSetup()
    {
        for (int i = 0; i < m_rooms.Count; i++)
        {
            m_rooms[i].EnteringDefenseSetup();
        }
    }

    public void ExitingDefenseSetup()
    {
        for (int i = 0; i < m_rooms.Count; i++)
        {
            m_rooms[i].ExitingDefenseSetup();
        }
    }
}
