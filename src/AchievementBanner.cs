/*
 * Shows one achievement's title as a banner, keeps it up for a serialized number of seconds, then
 * hides and destroys it. Show activates the object with HandleBannerShown as the callback, which
 * raises OnBannerShown and starts the timed dismissal. Dismiss deactivates it with
 * HandleBannerDismissed, which raises OnBannerDismissed and then destroys the object.
 */
using UnityEngine;
using System;
using System.Collections;
using ZalviZo;
using PicnicCommonUI;

public class AchievementBanner : MonoBehaviour
{
	[SerializeField] private float m_howLongToShowBannerFor;
	[SerializeField] private tk2dTextMesh m_achievementNameText;

	public Action OnBannerShown;
	public Action OnBannerDismissed;

	// ---------------------------------------------------------------------------
	public virtual void SetUp(AchievementInstance achievement)
	{
		m_achievementNameText.text = achievement.GetTitle();
		m_achievementNameText.Commit();
	}

	public void Show()
	{
		gameObject.CustomActivate(true, 0, HandleBannerShown);
	}

	public void Dismiss()
	{
		// Stops the pending wait so that calling Dismiss early does not trigger a second dismissal
		// when the timer runs out.
		StopAllCoroutines();
		gameObject.CustomActivate(false, 0, HandleBannerDismissed);
	}

	void HandleBannerShown()
	{
		if(OnBannerShown != null)
		{
			OnBannerShown();
		}

		StartCoroutine(WaitThenDismissSelf());
	}

	IEnumerator WaitThenDismissSelf()
	{
		yield return new WaitForSeconds(m_howLongToShowBannerFor);
		Dismiss();
	}

	void HandleBannerDismissed()
	{
		if(OnBannerDismissed != null)
		{
			OnBannerDismissed();
		}

		Destroy(gameObject);
	}
}
