/*
 * Ties the assigned GoogleAnalyticsV3 session to the app lifecycle: resuming starts a session,
 * while pausing or quitting stops it.
 */
using UnityEngine;

public class GoogleAnalyticsProvider : MonoBehaviour
{
	[SerializeField]
	private GoogleAnalyticsV3 m_googleAnalytics = null;
	
	private void OnApplicationPause(bool paused)
	{
		if (!paused)
		{
			m_googleAnalytics.StartSession();
		}
		else
		{
			m_googleAnalytics.StopSession();
		}
	}
	
	private void OnApplicationQuit()
	{
		m_googleAnalytics.StopSession();
	}
}
