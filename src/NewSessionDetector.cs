/*
 * Detects when the app resumes from the background after a long enough gap, or on a later UTC day,
 * and raises an event for each. The end time is stored as UTC ticks in player prefs when the app
 * pauses and is read back on the next resume. Pause events that arrive before the configured gap
 * has been loaded are ignored, though the paused flag is still tracked.
 */
using UnityEngine;
using System.Collections;
using ZalviZo;
using System;

public class NewSessionDetector : Singleton<NewSessionDetector>
{
	private const string sessionEndTimePlayerPrefsKey = "LastSessionEnded";

	public event Action OnNewSessionStart;
	public event Action OnNewDaySessionStart;

	private int m_minimumTimeBetweenNewSessionsInSeconds;

	private bool m_initialised;
	private bool m_wasPreviouslyPaused;

	private IEnumerator Start ()
	{
		while (!SaveData.Instance.Initialised)
		{
			yield return false;
		}
		while (Configuration.Current == null)
		{
			yield return null;
		}

		m_minimumTimeBetweenNewSessionsInSeconds = AppConfiguration.Instance.GetConfigurationInteger("MIN_SECONDS_BETWEEN_SESSIONS").Value;
		m_initialised = true;
	}

	private void OnApplicationPause(bool paused)
	{
		if (m_initialised)
		{
			if (paused)
			{
				HandleEndSession();
			}
			else if (m_wasPreviouslyPaused)
			{
				CheckIfNewSessionStarted();
			}
		}

		m_wasPreviouslyPaused = paused;
	}

	private void HandleEndSession()
	{
		PlayerPrefsWrapper.SetString(sessionEndTimePlayerPrefsKey, DateTime.UtcNow.Ticks.ToString());
	}

	private void CheckIfNewSessionStarted()
	{
		// first time
		if (!PlayerPrefsWrapper.HasKey(sessionEndTimePlayerPrefsKey) || string.IsNullOrEmpty(PlayerPrefsWrapper.GetString(sessionEndTimePlayerPrefsKey)))
		{
			// A first launch with no stored end time counts as a new session, and the new-day
			// event is not raised in this case.
			HandleNewSessionStarted();
			return;
		}

		string sessionEndTimeString = PlayerPrefsWrapper.GetString(sessionEndTimePlayerPrefsKey);
		DateTime sessionEndTime = new DateTime(Convert.ToInt64(sessionEndTimeString));
		TimeSpan elapsedTime = DateTime.UtcNow - sessionEndTime;

		// Example: with a 300-second minimum, pausing at 10:00 and resuming at 10:06 gives 360
		// seconds and starts a new session, but resuming at 10:04 does not.
		if (elapsedTime.TotalSeconds > m_minimumTimeBetweenNewSessionsInSeconds)
		{
			HandleNewSessionStarted();
		}

		// Checked independently of the session threshold above: the session ended on an earlier
		// UTC day (the daily challenge's days).
		if (sessionEndTime.Date < DateTime.UtcNow.Date && OnNewDaySessionStart != null)
		{
			OnNewDaySessionStart();
		}
	}

	private void HandleNewSessionStarted()
	{
		if (OnNewSessionStart != null)
		{
			OnNewSessionStart();
		}

		FrequencyEvaluator.Instance.CompleteAction("ATTRIBUTION_NEW_SESSION");
		if (FrequencyEvaluator.Instance.EvaluateAction("ATTRIBUTION_NEW_SESSION"))
		{
			AttributionManager.Instance.DoAttribution(AttributionManager.AttributionEvent.BeginThirdSession);
		}
	}
}
