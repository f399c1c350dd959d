using System;
using System.Collections;
using System.Collections.Generic;
using Parse;
using UnityEngine;
using ZalviZo;

/// <summary>
/// Keeps the server's messages for the player. A refresh reads them from Parse, leaves out the
/// ones the message list holds as dismissed, replaces AllMessages with new instances and raises
/// OnAllMessagesRefreshed; the handlers then turn the messages they know into inbox entries.
/// </summary>
public class ParseMessageManager : Singleton<ParseMessageManager>
{
    [SerializeField]
    private ParseMessageList m_messageList;

    private List<ParseMessage> m_allMessages = new List<ParseMessage>();
    private bool m_isRefreshing;

    /// <summary>
    /// Raised after each refresh that read the messages; not after one that failed.
    /// </summary>
    public event Action OnAllMessagesRefreshed;

    public List<ParseMessage> AllMessages
    {
        get { return m_allMessages; }
    }

    private void Awake()
    {
        ParseObject.RegisterSubclass<ParseMessage>();
    }

    /// <summary>
    /// Starts a refresh on this manager at the call, unless one is already running, and answers a
    /// routine that waits for it to end: a caller may run that routine as a coroutine to wait, or
    /// drop it and let the refresh go on alone.
    /// </summary>
    public IEnumerator RefreshMessages()
    {
        if (!m_isRefreshing)
        {
            m_isRefreshing = true;
            StartCoroutine(DoRefreshMessages());
        }
        return WaitForRefresh();
    }

    /// <summary>
    /// Called by ParseMessage.DismissMessage.
    /// </summary>
    public void DismissMessage(ParseMessage message)
    {
        m_allMessages.Remove(message);
        if (m_messageList != null && !m_messageList.AddMessageToList(message))
        {
            DebugLog.LogWarning("[ParseMessageManager] Could not record message " + message.ObjectId + " as dismissed.");
        }
    }

    private IEnumerator WaitForRefresh()
    {
        while (m_isRefreshing)
        {
            yield return null;
        }
    }

    private IEnumerator DoRefreshMessages()
    {
        ParseQueryWaiter<ParseMessage> query = new ParseQueryWaiter<ParseMessage>(new ParseQuery<ParseMessage>());
        while (!query.IsDone())
        {
            yield return null;
        }

        if (query.IsError())
        {
            DebugLog.LogWarning("[ParseMessageManager] Messages could not be refreshed.");
            m_isRefreshing = false;
            yield break;
        }

        List<ParseMessage> messages = new List<ParseMessage>();
        foreach (ParseMessage message in query.GetResult())
        {
            if (m_messageList == null || !m_messageList.ContainsMessage(message))
            {
                messages.Add(message);
            }
        }
        m_allMessages = messages;
        m_isRefreshing = false;
        DebugLog.Log("[ParseMessageManager] Refreshed messages: " + messages.Count);

        if (OnAllMessagesRefreshed != null)
        {
            OnAllMessagesRefreshed();
        }
    }
}
