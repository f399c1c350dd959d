/*
 * Shows one "lives received" message while the gifting manager lists received lives, and consumes
 * it once that list is empty. Accepting the message accepts all lives and then saves with a sync
 * to the server. The message is marked busy throughout, so Message ignores further taps on it.
 */
using System.Collections;
using ZalviZo;
using UnityEngine;

/// <summary>
/// Consume lives received message handler.
/// </summary>
public class ConsumeLivesReceivedMessageHandler : MonoBehaviour
{
    [SerializeField]
    private GameObject m_livesReceivedMessagePrefab;

    /// <summary>
    /// Null whenever no message is registered, which keeps the registered messages to at most one.
    /// </summary>
    private MessageData m_livesReceivedMessageData;

    /// <summary>
    /// Start this instance.
    /// </summary>
    private void Start()
    {
        LifeGiftingManager.Instance.OnRefresh += RefreshLivesReceived;
    }

    /// <summary>
    /// Raises the destroy event.
    /// </summary>
    private void OnDestroy()
    {
        if (LifeGiftingManager.Instance != null)
        {
            LifeGiftingManager.Instance.OnRefresh -= RefreshLivesReceived;
        }
    }

    /// <summary>
    /// Refreshes the lives received.
    /// </summary>
    private void RefreshLivesReceived()
    {
        // Runs on every gifting refresh: it registers a message when lives arrive and none is
        // shown, and consumes it when the list empties; any other combination changes nothing.
        if (m_livesReceivedMessageData == null && LifeGiftingManager.Instance.LivesReceived.Count > 0)
        {
            m_livesReceivedMessageData = new MessageData();
            m_livesReceivedMessageData.MessagePrefab = m_livesReceivedMessagePrefab;
            m_livesReceivedMessageData.OnMessageConsume = ConsumeLivesReceived;
            MessageManager.Instance.RegisterMessage(m_livesReceivedMessageData);
        }
        else if (m_livesReceivedMessageData != null && 
            LifeGiftingManager.Instance.LivesReceived.Count == 0)
        {
            MessageManager.Instance.ConsumeMessage(m_livesReceivedMessageData);
            m_livesReceivedMessageData = null;
        }
    }

    /// <summary>
    /// Consumes the lives received.
    /// </summary>
    private IEnumerator ConsumeLivesReceived(MessageData data)
    {
        // Acts only for the message this handler registered.
        if (m_livesReceivedMessageData != null && m_livesReceivedMessageData == data)
        {
            m_livesReceivedMessageData.MessageBusy = true;
            // The save waits until accepting finishes; during that wait a refresh may consume the
            // message and null the field, so the field is checked again below.
            yield return StartCoroutine(LifeGiftingManager.Instance.AcceptAllLives());
            SaveData.Instance.SaveModels(SaveData.SaveType.SyncUpToServer, false, null);

            if (m_livesReceivedMessageData != null)
            {
                m_livesReceivedMessageData.MessageBusy = false;
            }
        }
    }
}
