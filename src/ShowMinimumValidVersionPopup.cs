/*
 * Shows an out-of-date popup when the app version is below the MinimumValidVersionAndroid config
 * value, checking after start and on each resume. Without verified internet it checks the cached
 * config straight away, then waits for the config manager to finish and checks again; each check
 * waits until no round is running. Pausing stops pending checks and dismisses any popup this
 * component opened.
 */
using UnityEngine;
using System.Collections;
using ZalviZo;

/// <summary>
/// This class checks the config value MinimumValidVersionAndroid and
/// shows a popup if the current version is too low.
/// </summary>
public class ShowMinimumValidVersionPopup : MonoBehaviour 
{
	[SerializeField]
	private GameObject m_clientOutOfDatePopup;

	private UIPopUp m_popup;

	private bool m_hasDoneStart = false;

	void Start()
	{
		StartCoroutine(CheckCachedAndWaitForInternetUpdate());

		m_hasDoneStart = true;
	}


	void OnApplicationPause(bool paused)
	{
		if (!paused 
			&& m_hasDoneStart) // Ensure we don't pop up too soon at game start
		{
			StartCoroutine(CheckCachedAndWaitForInternetUpdate());
		}
		else
		{
			StopAllCoroutines();
			if (m_popup != null)
			{
				m_popup.DismissPopup();
				m_popup = null;
			}
		}
	}


	IEnumerator CheckCachedAndWaitForInternetUpdate()
	{
		if (InternetReachabilityVerifier.Instance.status != InternetReachabilityVerifier.Status.NetVerified)
		{
			yield return StartCoroutine(CheckOutOfDate());
		}

		while (Singleton<ParseConfigManager>.Instance.IsBusy)
		{
			yield return null;
		}

		yield return StartCoroutine(CheckOutOfDate());
	}

	IEnumerator CheckOutOfDate()
	{
		while (Singleton<GameFlowCoordinator>.Instance.IsRoundRunning())
		{
			yield return null;
		}

		double minimumVersion = -1;
		// m_popup is filled by the shown callback below and cleared on pause, so a check makes no
		// new popup while this one is on screen.
		if (m_popup == null 
			&& Singleton<ParseConfigManager>.Instance.TryGetConfigValue<double>("MinimumValidVersionAndroid", ref minimumVersion))
		{
			float currentVersion = Singleton<VersionNumber>.Instance.GetVersionFloatingPointNumber();
			
			// Both sides are compared as float, so the double config value is narrowed first.
			bool clientOutOfDate = currentVersion < (float)minimumVersion;
			if (clientOutOfDate)
			{
				DebugLog.Log("[ShowMinimumValidVersionPopup] Minimum Version: " + minimumVersion);
				DebugLog.Log("[ShowMinimumValidVersionPopup] Current Version: " + currentVersion);

				UIPopupData data = new UIPopupData();
				data.PopupShownCallback = (popup) => { m_popup = popup; };

				Singleton<UIPopupManager>.Instance.DisplayPopup(m_clientOutOfDatePopup, data);
			}
		}
	}
}
