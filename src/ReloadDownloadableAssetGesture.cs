using UnityEngine;

/// <summary>
/// With the debug setting on, a quick run of taps (each within the delay of the last) reloads the
/// downloaded assets.
/// </summary>
public class ReloadDownloadableAssetGesture : MonoBehaviour
{
	[SerializeField] private int m_debugActivateNumberOfTaps = 3;
	[SerializeField] private float m_debugActivateTapDelay = 0.8f;

	private int m_clickCount = 0;
	private float m_lastClickTime = 0f;

	public void Update()
    {
		if (!Input.GetMouseButtonDown(0) || !SaveData.Instance.Initialised || !SaveData.Instance.SettingsModel.EnableRefreshGesture)
		{
			return;
		}
		m_clickCount = Time.time - m_lastClickTime > m_debugActivateTapDelay ? 1 : m_clickCount + 1;
		m_lastClickTime = Time.time;
		if (m_clickCount >= m_debugActivateNumberOfTaps)
		{
			m_clickCount = 0;
			AssetVersionCatalogue.Instance.DebugReloadCurrentCachedAssets();
		}
    }
}
