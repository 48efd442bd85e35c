using UnityEngine;
using UnityEngine.UI;

using MelriLor.Core;
using MelriLor.Localisation;

// An Entry in the credits screen.
public class CreditsEntry : MonoBehaviour
{
    [SerializeField] private Text m_text = null;

    /// <summary>
    /// Shows the text exactly as given; any translation happens in the caller.
    /// </summary>
    public void Populate(string text)
    {
        m_text.SetText(text);
    }
}
