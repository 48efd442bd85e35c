using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The maker's button: a Button with a label and a "call to action" state (highlighted, used as an on/off toggle by the debug menus).
/// </summary>
public class UberButton : Button
{
    [SerializeField]
    private Text m_label = null;

    [SerializeField]
    private bool m_isCTA = false;

    public bool IsCTA
    {
        get { return m_isCTA; }
        set { m_isCTA = value; }
    }

    public void ToggleCTA()
    {
        m_isCTA = !m_isCTA;
    }

    public void SetText(string text)
    {
        Text label = m_label != null ? m_label : GetComponentInChildren<Text>(true);
        if (label != null)
        {
            label.text = text;
        }
    }
}
