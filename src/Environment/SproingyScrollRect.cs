using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The dungeon's springy scroll view: a ScrollRect whose drag speed is tuned to the screen, and whose scrolling the game can lock.
/// </summary>
public class SproingyScrollRect : ScrollRect
{
    [SerializeField]
    private float m_dragSensitivity = 1f;

    [SerializeField]
    private bool m_canScroll = true;

    public float dragSensitivity
    {
        get { return m_dragSensitivity; }
        set { m_dragSensitivity = value; }
    }

    public bool CanScroll
    {
        get { return m_canScroll; }
        set { m_canScroll = value; }
    }
}
