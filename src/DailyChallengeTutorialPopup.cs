using ZalviZo.Analytics;
using UnityEngine;

public class DailyChallengeTutorialPopup : MonoBehaviour
{
	/// <summary>
	/// The popup component
	/// </summary>
	[SerializeField]
	private ZalviZo.UIPopUp m_popup;

	/// <summary>
	/// The ui item.
	/// </summary>
	[SerializeField]
	private tk2dUIItem m_uiItem;
	
	// Use this for initialization
	void Start ()
	{
		m_uiItem.OnClick += () => StartCoroutine(this.HandleOnClick());
	}
	
	private System.Collections.IEnumerator HandleOnClick()
	{
		// Waits for the daily challenge screen's open attempt to finish before dismissing, so the
		// tutorial stays up until the attempt has run.
		yield return StartCoroutine(ZalviZo.Singleton<ShowDailyChallengeScreenController>.Instance.TryOpen());
		
		m_popup.DismissPopup();
	}
}
