/*
 * Offers a like-on-Facebook message while the player is logged in and hasn't been shown it: it is
 * registered on login and consumed on logout. Consuming it opens the Facebook app URL, waits
 * m_timeOutSeconds, and opens the browser URL if no pause was seen. It then consumes the message,
 * logs analytics and sets the shown flag, so the message is not registered again.
 */
using System.Collections;
using UnityEngine;
using ZalviZo;

public class LikeUsOnFacebookMessageHandler : MonoBehaviour
{
    [SerializeField]
    private GameObject m_messagePrefab;
    [SerializeField]
    private float m_timeOutSeconds = 1f;

    private MessageData m_data;
    private bool m_leftApplication;

    private void Start ()
    {
        FacebookManager.Instance.OnLogInStateChanged += HandleOnLogInStateChanged;
    }
    
    private void HandleOnLogInStateChanged ( bool loggedIn )
    {
        // The null check stops repeated login events from creating a second message.
        if(m_data == null && loggedIn && !SaveData.Instance.SettingsModel.HasShownLikeUsOnFacebook)
        {
            m_data = new MessageData();
            m_data.MessagePrefab = m_messagePrefab;
            m_data.OnMessageConsume = ConsumeMessage;
        
            MessageManager.Instance.RegisterMessage(m_data);
        }
        else if(m_data != null && loggedIn == false)
        {
            MessageManager.Instance.ConsumeMessage(m_data);
            m_data = null;
        }
    }

    private IEnumerator ConsumeMessage(MessageData data)
    {
        if (m_data == data)
        {
            m_data.MessageBusy = true;
            // Reset before opening the app URL so only a pause during this attempt counts.
            m_leftApplication = false;
            
            Application.OpenURL(AppConfiguration.Instance.GetConfigurationString("FACEBOOK_APP_URL"));
            
            yield return new WaitForSeconds(m_timeOutSeconds);

            // A pause during the wait is taken to mean the app URL opened; otherwise the browser
            // URL is tried.
            if (!m_leftApplication)
            {
                Application.OpenURL(AppConfiguration.Instance.GetConfigurationString("FACEBOOK_BROWSER_URL"));
            }

            MessageManager.Instance.ConsumeMessage(data);
            m_data = null;
            
            AmplitudeAnalytics.Instance.OnClickLikeOnFacebookButton();
            SaveData.Instance.SettingsModel.HasShownLikeUsOnFacebook = true;
            
            yield return null;
        }
    }
    
    private void OnApplicationPause ()
    {
        m_leftApplication = true;
    }
}
