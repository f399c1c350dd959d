using UnityEngine;

/// <summary>
/// Holds the tap count and delay settings for the reload gesture; Update is empty.
/// </summary>
public class ReloadDownloadableAssetGesture : MonoBehaviour
{
	[SerializeField] private int m_debugActivateNumberOfTaps = 3;
	[SerializeField] private float m_debugActivateTapDelay = 0.8f;

	private int m_clickCount = 0;
	private float m_lastClickTime = 0f;

	public void Update()
    {
    }
}
