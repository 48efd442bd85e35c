using UnityEngine;

/// <summary>
/// The swipe between the dungeon's environments: can be turned off for a while (a tap on a raider must not
/// also swipe the view away).
/// </summary>
public class SwipeController : SingletonInstance<SwipeController>
{
    private float m_disabledSecondsRemaining = 0.0f;

    public void DisableSwipeForSeconds(float seconds)
    {
        m_disabledSecondsRemaining = Mathf.Max(m_disabledSecondsRemaining, seconds);
    }

    private void Update()
    {
        if (m_disabledSecondsRemaining > 0.0f)
        {
            m_disabledSecondsRemaining -= Time.deltaTime;
        }
    }
}
