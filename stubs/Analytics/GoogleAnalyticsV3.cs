// Stand-in for the Google Analytics plug-in: the component keeps whether a session is running and writes each session start and stop to the log.
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour
{
    private bool m_sessionRunning;

    public void StartSession()
    {
        m_sessionRunning = true;
        Debug.Log("[GoogleAnalyticsV3] StartSession");
    }

    public void StopSession()
    {
        Debug.Log("[GoogleAnalyticsV3] StopSession" + (m_sessionRunning ? "" : " (no session running)"));
        m_sessionRunning = false;
    }
}
