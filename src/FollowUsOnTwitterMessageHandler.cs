/*
 * Once save data has loaded, registers a one-time follow-on-Twitter message unless Twitter was
 * already visited. Consuming it opens the Twitter app URL and waits m_timeOutSeconds. If no
 * application pause happened during the wait, it opens the browser URL. It then consumes the
 * message, logs analytics and records the visit.
 */
using System.Collections;
using UnityEngine;
using ZalviZo;

public class FollowUsOnTwitterMessageHandler : MonoBehaviour
{
    [SerializeField]
    private GameObject m_messagePrefab;
    [SerializeField]
    private float m_timeOutSeconds = 1f;

    private MessageData m_data;
    private bool m_leftApplication;

    private IEnumerator Start()
    {
        // Waits a frame at a time because the visited flag is read from save data.
        while (!SaveData.Instance.Initialised)
        {
            yield return null;
        }

        if(!SaveData.Instance.SettingsModel.HasVisitedTwitter)
        {
            m_data = new MessageData();
            m_data.MessagePrefab = m_messagePrefab;
            m_data.OnMessageConsume = ConsumeMessage;
        
            MessageManager.Instance.RegisterMessage(m_data);
        }
    }

    private IEnumerator ConsumeMessage(MessageData data)
    {
        if (m_data == data)
        {
            // The message is held busy while the URL attempts and the wait run.
            m_data.MessageBusy = true;
            m_leftApplication = false;

            Application.OpenURL(AppConfiguration.Instance.GetConfigurationString("TWITTER_APP_URL"));
            
            yield return new WaitForSeconds(m_timeOutSeconds);

            // A pause during the wait is taken to mean the app URL opened; otherwise the browser
            // URL is tried.
            if (!m_leftApplication)
            {
                Application.OpenURL(AppConfiguration.Instance.GetConfigurationString("TWITTER_BROWSER_URL"));
            }

            MessageManager.Instance.ConsumeMessage(data);
            m_data = null;
            
            AmplitudeAnalytics.Instance.OnClickFollowOnTwitterButton();
            SaveData.Instance.SettingsModel.HasVisitedTwitter = true;
            
            yield return null;
        }
    }
    
    private void OnApplicationPause ()
    {
        m_leftApplication = true;
    }
}
