using System.Collections;
using ZalviZo;
using UnityEngine;

/// <summary>
/// Ask for review message handler.
/// This only attempts to show the message every application pause from background to foreground and
/// every time a message is triggered again from handleExtraAction events.
/// </summary>
public class AskForReviewMessageHandler : MonoBehaviour
{
    [SerializeField]
    private GameObject m_messagePrefab;

    private MessageData m_data;

    /// <summary>
    /// Start this instance.
    /// </summary>
    private void Start()
    {
        m_data = null;
        AskForReview.Instance.OnUserRespondToPrompt += HandleUserRespondToPrompt;
        AskForReview.Instance.OnEnabledStateChanged += HandleAskForReviewEnabledStateChange;
    }
    
    /// <summary>
    /// Raises the application pause event.
    /// </summary>
    /// <param name="paused">Paused state of the application (can be ignored since this only does stuff when paused == false).</param>
    private IEnumerator OnApplicationPause(bool paused)
    {
        // The pause state is held until save data is loaded, because showing the prompt depends on
        // it.
        while (SaveData.Instance.Initialised == false)
        {
            yield return null;
        }

        if (paused == false)
        {
            TryShowMessage();
        }
    }

    private void TryShowMessage()
    {
        // At most one review message is registered at a time; it is withdrawn once asking for
        // reviews is disabled.
        if (m_data == null && AskForReview.Instance.GetShouldShowMessage() == true)
        {
            m_data = new MessageData();
            m_data.MessagePrefab = m_messagePrefab;
            m_data.OnMessageConsume = HandleConsume;
            
            MessageManager.Instance.RegisterMessage(m_data);
        }
        else if (m_data != null && AskForReview.Instance.GetIsEnabled() == false)
        {
            MessageManager.Instance.ConsumeMessage(m_data);
            m_data = null;
        }
    }

    /// <summary>
    /// Handles the consume message data.
    /// </summary>
    private IEnumerator HandleConsume(MessageData data)
    {
        // Yields one frame before the response is recorded and the popup is dismissed.
        yield return null;

        AskForReview.Instance.HandleUserResponse(AskForReviewResponse.OK, @"ASK_FOR_REVIEW_MESSAGE");
        UIPopupManager.Instance.DismissCurrentPopup();
    }

    /// <summary>
    /// Handles the user respond to prompt.
    /// </summary>
    private void HandleUserRespondToPrompt()
    {
        if (m_data != null)
        {
            MessageManager.Instance.ConsumeMessage(m_data);
            m_data = null;
        }
    }

    /// <summary>
    /// Handles the ask for review enabled state change.
    /// </summary>
    private void HandleAskForReviewEnabledStateChange()
    {
        TryShowMessage();
    }

    private void OnDestroy()
    {
        if (AskForReview.Instance != null)
        {
            AskForReview.Instance.OnUserRespondToPrompt -= HandleUserRespondToPrompt;
            AskForReview.Instance.OnEnabledStateChanged -= HandleAskForReviewEnabledStateChange;
        }
    }
}
