using System.Collections;
using ZalviZo;
using UnityEngine;

/// <summary>
/// Connect to Facebook message handler.
/// Show a message about logging into Facebook to access backup save
/// very early on in the game, which only appears in the absence of
/// being logged into FB.
/// </summary>
public class ConnectToFacebookMessageHandler : MonoBehaviour
{
    [SerializeField]
    private GameObject m_facebookConnectMessagePrefab;

    private MessageData m_data = null;

    /// <summary>
    /// Start this instance.
    /// </summary>
    private void Start()
    {
        // Runs once with logged out at start so the prompt shows until the first state change
        // arrives.
        HandleOnLogInStateChanged(false);
        FacebookManager.Instance.OnLogInStateChanged += HandleOnLogInStateChanged;
    }

    private void HandleOnLogInStateChanged(bool loggedIn)
    {
        if (m_data == null && loggedIn == false)
        {
            m_data = new MessageData();
            m_data.MessagePrefab = m_facebookConnectMessagePrefab;
            m_data.OnMessageConsume = FacebookLogIn;
            MessageManager.Instance.RegisterMessage(m_data);
        }
        else if (m_data != null && loggedIn)
        {
            MessageManager.Instance.ConsumeMessage(m_data);
            m_data = null;
        }
    }

    /// <summary>
    /// Facebooks the log in.
    /// </summary>
    private IEnumerator FacebookLogIn(MessageData data)
    {
        // Only the currently registered data is handled, so a stale tap after logout or login is
        // ignored.
        if (m_data == data)
        {
            m_data.MessageBusy = true;
            AmplitudeAnalytics.Instance.HandleClickedFacebookConnect();
            UserManager.Instance.DoFacebookLogIn();
            UIPopupManager.Instance.DismissCurrentPopup();

            while (UserManager.Instance.IsBusy)
            {
                yield return null;
            }

            // A login completed during the wait may already have cleared m_data.
            if (m_data != null)
            {
                m_data.MessageBusy = false;
            }
        }
    }
}
