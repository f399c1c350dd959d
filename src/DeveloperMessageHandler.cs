/*
 * Turns server messages of type "DeveloperMessage" into home-menu messages whose text is a
 * localised named-text string. Refresh runs both when server messages are refreshed and when a
 * round's win conditions are met. It first consumes messages whose server record has left the
 * list, then registers one message for each new eligible record. Records are tracked as dictionary
 * keys using the records themselves.
 */
using UnityEngine;
using System.Collections.Generic;
using ZalviZo;

public class DeveloperMessageHandler : MonoBehaviour
{
    private const string c_messageType = @"DeveloperMessage";

    [SerializeField]
    private GameObject m_messagePrefab;

    private Dictionary<ParseMessage, MessageData> m_messageData;

    private void Start()
    {
        // The dictionary is created here, so Refresh must not run before Start.
        m_messageData = new Dictionary<ParseMessage, MessageData>();
        
        ParseMessageManager.Instance.OnAllMessagesRefreshed += Refresh;
        GameFlowCoordinator.Instance.OnRoundWinConditionsMet += Refresh;
    }

    private void Refresh()
    {
        RemoveOldMessages();
        AddNewMessages();
    }

    private void RemoveOldMessages()
    {
        var messagesToRemove = new List<ParseMessage>();
        
        // Compile messages that should be consumed
        foreach (var pm in m_messageData.Keys)
        {
            // Records to drop are collected first and removed afterwards, because a dictionary
            // cannot be changed while it is being enumerated.
            if (ParseMessageManager.Instance.AllMessages.Contains(pm) == false)
            {
                messagesToRemove.Add(pm);
            }
        }
        
        // Consumed messages that should be consumed
        foreach (var pm in messagesToRemove)
        {
            var messageData = m_messageData[pm];
            MessageManager.Instance.ConsumeMessage(messageData);
            m_messageData.Remove(pm);
        }
    }

    private void AddNewMessages()
    {
        // Collect new records and spawn messages (if valid ones).
        foreach (var pm in ParseMessageManager.Instance.AllMessages)
        {
            string messageType = null;
            string messageKey = null;
            // Skips records that are already tracked, lack a type or text key, have another type
            // or an empty key, or fail eligibility; eligibility is checked last.
            if (m_messageData.ContainsKey(pm) == false &&
                pm.TryGetMessageData(@"MessageType", out messageType) &&
                pm.TryGetMessageData(@"MessageText", out messageKey) &&
                messageType == c_messageType &&
                string.IsNullOrEmpty(messageKey) == false &&
                pm.PassesEligibilityIfExists())
            {
                string namedText = LanguageProvider.Instance.GetNamedTextImmediate(messageKey);
                
                // Empty text, and text equal to the key wrapped in asterisks, get no message; such
                // records stay untracked and are checked again on the next refresh.
                if (string.IsNullOrEmpty(namedText) == false && namedText != @"*" + messageKey + @"*")
                {
                    var data = new MessageData();
                    data.MessagePrefab = m_messagePrefab;
                    // The lambda captures namedText, so the text is fixed at registration; it is
                    // written to the first tk2dTextMesh found in the shown prefab.
                    data.OnMessageShown = (message) => message.GetComponentInChildren<tk2dTextMesh>().text = namedText;
                    MessageManager.Instance.RegisterMessage(data);
                    m_messageData.Add(pm, data);
                }
            }
        }
    }
}
