using System;
using MelriLor.Localisation;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One message in the inbox tab: its title, text and time left, with a collect button for rewards and a "GO!" button for links and commands.
/// </summary>
public class InboxItem : MonoBehaviour
{
    [SerializeField]
    private Text m_titleText = null;

    [SerializeField]
    private Text m_bodyText = null;

    [SerializeField]
    private GameObject m_timerContainer = null;

    [SerializeField]
    private Text m_timerText = null;

    [SerializeField]
    private GameObject m_pinnedBadge = null;

    [SerializeField]
    private GameObject m_collectButton = null;

    [SerializeField]
    private GameObject m_goButton = null;

    private IInboxMessage m_message = null;

    public void Initialize(IInboxMessage message, DateTime now, bool pinned)
    {
        m_message = message;
        if (message == null)
        {
            return;
        }

        bool localise = message.IsBoolToggled(InboxManager.Fields.LocaliseMessage);
        string title = message.Get(InboxManager.Fields.Title, string.Empty);
        string body = message.Get(InboxManager.Fields.Body, string.Empty);
        if (localise)
        {
            title = Localisation.Instance.Translate(title);
            body = Localisation.Instance.Translate(body);
        }

        if (m_titleText != null)
        {
            m_titleText.text = title;
        }

        if (m_bodyText != null)
        {
            m_bodyText.text = body.Replace("\\n", "\n");
        }

        bool showTimer = message.IsBoolToggled(InboxManager.Fields.ShowTimer) && message.ExpiryTime > 0;
        if (m_timerContainer != null)
        {
            m_timerContainer.SetActive(showTimer);
        }
        if (showTimer && m_timerText != null)
        {
            double secondsLeft = Math.Max(0.0, (message.ExpiryDate - now).TotalSeconds);
            m_timerText.text = secondsLeft.TimeToString();
        }

        if (m_pinnedBadge != null)
        {
            m_pinnedBadge.SetActive(pinned);
        }

        bool isReward = message.MessageType == InboxMessageType.CustomerSupport || message.MessageType == InboxMessageType.GlobalGift;
        bool isCommand = message.MessageType == InboxMessageType.CommandMessage;
        bool isLink = message.MessageType == InboxMessageType.ExternalDeeplink;

        if (m_collectButton != null)
        {
            m_collectButton.SetActive(isReward || isCommand);
        }
        if (m_goButton != null)
        {
            m_goButton.SetActive(isLink || isCommand);
        }
    }

    //Called By Button
    public void CollectPressed()
    {
        if (m_message != null)
        {
            ManagerCollection.Get<InboxManager>().ClaimMessage(m_message);
        }
    }

    //Called By Button
    public void GoPressed()
    {
        if (m_message == null)
        {
            return;
        }

        InboxManager inboxManager = ManagerCollection.Get<InboxManager>();
        if (m_message.MessageType == InboxMessageType.ExternalDeeplink || m_message.MessageType == InboxMessageType.CommandMessage)
        {
            // Opens the link (the message stays) or runs the command
            inboxManager.ClaimMessage(m_message);
        }
        else
        {
            inboxManager.RemoveMessage(m_message);
        }
    }
}
