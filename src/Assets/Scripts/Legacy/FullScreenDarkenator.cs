using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Darkens the whole screen while something waits on a server or the store.
/// Several callers may ask at once; the screen stays dark until every one of them has let go.
/// </summary>
public class FullScreenDarkenator : MonoBehaviour
{
    [SerializeField]
    private GameObject m_darkenator = null;

    private readonly List<DarkenatorFlag> m_activeFlags = new List<DarkenatorFlag>();

    private void Awake()
    {
        Refresh();
    }

    public void ShowDarkenator(DarkenatorFlag flag)
    {
        if (!m_activeFlags.Contains(flag))
        {
            m_activeFlags.Add(flag);
        }
        Refresh();
    }

    public void HideDarkenator(DarkenatorFlag flag)
    {
        m_activeFlags.Remove(flag);
        Refresh();
    }

    private void Refresh()
    {
        if (m_darkenator != null)
        {
            m_darkenator.SetActive(m_activeFlags.Count > 0);
        }
    }
}
