/*
 * Waits for the app configuration to finish initialising, then reads the store URL for a key and
 * opens that URL when the UI item is clicked.
 */
using UnityEngine;
using System.Collections;
using ZalviZo;

public class GoToAppStoreButtonController : MonoBehaviour
{
	[SerializeField]
	private string m_iosAppStoreUrlKey;
	[SerializeField]
	private string m_androidAppStoreUrlKey;
	[SerializeField]
	private tk2dUIItem m_uiItem;
	private string m_appStoreUrl;

	private IEnumerator Start()
	{
		while(!Singleton<AppConfiguration>.Instance.Initialised)
		{
			yield return null;
		}
	
		// The click handler is attached only after this lookup, so clicks made during the wait are
		// ignored.
		m_appStoreUrl = Singleton<AppConfiguration>.Instance.GetConfigurationString(m_androidAppStoreUrlKey);

		m_uiItem.OnClick += HandleOnClick;
	}

	private void HandleOnClick()
	{
		Application.OpenURL(m_appStoreUrl);
	}
}
