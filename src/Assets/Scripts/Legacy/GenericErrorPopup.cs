using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A popup telling the player something went wrong: a title, a message (both localisation keys) and the button to go on.
/// </summary>
public class GenericErrorPopup : Popup
{
    public enum Options
    {
        Continue
    }

    [SerializeField]
    private Text m_titleText = null;

    [SerializeField]
    private Text m_messageText = null;

    [SerializeField]
    private GameObject m_continueButton = null;

    public void Populate(string titleKey, string messageKey, Options options)
    {
        if (m_titleText != null)
        {
            m_titleText.SetLocalisedText(titleKey);
        }

        if (m_messageText != null)
        {
            m_messageText.SetLocalisedText(messageKey);
        }

        if (m_continueButton != null)
        {
            m_continueButton.SetActive(options == Options.Continue);
        }

        DKCLog.Warning("Error popup: {0}: {1}", titleKey, messageKey);
    }

    //Called By Button
    public void ContinuePressed()
    {
        Close();
    }

    public override bool BackPressed()
    {
        Close();
        return true;
    }
}
