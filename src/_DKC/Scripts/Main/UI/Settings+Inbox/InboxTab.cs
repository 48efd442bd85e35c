/*
 * Fills the inbox list from InboxManager each time the tab is enabled and whenever the manager
 * raises OnMessagesChanged, and unsubscribes on disable. Item objects are reused, added or trimmed
 * to match the count of unpinned messages, while a pinned message goes into its own item.
 * Populating also marks the shown messages seen, saving if any changed, and makes Claim All
 * interactable when a support or gift message exists.
 */
using System;
using System.Collections.Generic;
using MelriLor.PCubed;
using UnityEngine;
using UnityEngine.UI;

public class InboxTab : MonoBehaviour
{
    [SerializeField]
    private InboxItem m_inboxItemTemplate;

    [SerializeField]
    private Transform m_inboxContainer;

    [SerializeField]
    private InboxItem m_pinnedInboxMessage;

    [SerializeField]
    private GameObject m_noMessagesText;

    [SerializeField]
    private Button m_claimAllButton;

    /// <summary>
    /// True once the Claim All impression has been reported for the current stretch of the button
    /// being interactable.
    /// </summary>
    private bool m_claimAllImpressionSent;
    private List<InboxItem> m_itemEntries = new List<InboxItem>();

    private void OnEnable()
    {
        ManagerCollection.Get<InboxManager>().OnMessagesChanged += Populate;
        Populate();
    }

    private void OnDisable()
    {
        ManagerCollection.Get<InboxManager>().OnMessagesChanged -= Populate;
    }

    private void Populate()
    {
        InboxManager inboxManager = ManagerCollection.Get<InboxManager>();
        List<IInboxMessage> messages = inboxManager.GetInboxMessages();

        int listSize = messages.Count;
        // Pinned messages don't use a pooled item, so 5 messages with 1 pinned needs 4 entries.
        listSize -= PinnedMessageCount(messages);
        
        // This counts all messages, so a lone pinned message still hides the empty text.
        m_noMessagesText.SetActive(messages.Count == 0);

        if(m_itemEntries.Count < listSize)
        {
            for(int i = m_itemEntries.Count; i < listSize; i++)
            {
                InboxItem item = Instantiate(m_inboxItemTemplate);
                item.transform.SetParent(m_inboxContainer);
                item.transform.localPosition = Vector3.zero;
                item.transform.localScale = Vector3.one;
                m_itemEntries.Add(item);
            }
        }
        else if(m_itemEntries.Count > listSize)
        {
            // Surplus items are destroyed from the end of the list.
            while(m_itemEntries.Count > listSize)
            {
                Destroy(m_itemEntries[m_itemEntries.Count - 1].gameObject);
                m_itemEntries.RemoveAt(m_itemEntries.Count - 1);
            }
        }

        // Hidden first and shown again below only if a pinned message exists; with several pinned
        // messages, the last one in the list fills the item.
        m_pinnedInboxMessage.SetVisible(false);

        if(messages.Count > 0)
        {
            // One timestamp is shared by every item, so all of them compare against the same
            // moment.
            DateTime time = DKCTime.UtcNow;
            int currentEntry = 0;
            int markedAsSeen = 0;

            for (int i = 0; i < messages.Count; ++i)
            {

                IInboxMessage message = messages[i];

                if(IsPinned(message))
                {
                    m_pinnedInboxMessage.SetVisible(true);
                    m_pinnedInboxMessage.Initialize(message, time, true);
                }
                else
                {
                    m_itemEntries[currentEntry++].Initialize(message, time, false);
                }

                if(!message.IsSeen)
                {
                    message.IsSeen = true;
                    markedAsSeen++;
                }
            }

            // Saves once per populate rather than once per message.
            if(markedAsSeen > 0)
            {
                Profile.Instance.QueueSave(ManagerCollection.Get<InboxManager>());
            }
        }
        m_claimAllButton.gameObject.SetActive(true);
        bool buttonInteractable = false;
        for(int i = 0; i < messages.Count; i++)
        {
            if(messages[i].MessageType == InboxMessageType.CustomerSupport ||
                messages[i].MessageType == InboxMessageType.GlobalGift)
            {
                buttonInteractable = true;
                break;
            }
        }
        m_claimAllButton.SetInputEnabled(buttonInteractable);
        // The impression is sent once per interactable stretch and re-arms when the button becomes
        // non-interactable.
        if(buttonInteractable)
        {
            if(!m_claimAllImpressionSent)
            {
                m_claimAllImpressionSent = true;
                CTAAnalyticGenerator.GenerateCTAAnalyticEvent("Inbox", CTAAnalyticGenerator.CountType.Impression, CTAAnalyticGenerator.CTACategory.MonthlyCard, "Claim All");
            }
        }
        else
        {
            m_claimAllImpressionSent = false;
        }
        
        // Forces canvas layout to update immediately after the list has changed.
        Canvas.ForceUpdateCanvases();
    }

    private int PinnedMessageCount(List<IInboxMessage> messages)
    {
        int pinnedMessageCount = 0;
        for(int i = 0; i < messages.Count; i++)
        {
            if(IsPinned(messages[i]))
            {
                pinnedMessageCount++;
            }
        }
        return pinnedMessageCount;
    }

    private bool IsPinned(IInboxMessage message)
    {
        int val = 0;
        // A missing field defaults to 0, so only an explicit value of 1 pins a message.
        message.Data.TryGetTypedValue(InboxManager.Fields.PinnedMessage, 0, out val);
        return val == 1;
    }
}
