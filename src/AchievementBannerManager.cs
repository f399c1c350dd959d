/*
 * Queues achievement banners and shows them one at a time. Each banner is spawned inactive under
 * m_bannerParent, subscribed to the dismiss callback and added to the end of a linked list.
 * TryShowNextBanner shows the head of the list only when no banner is current and either a round
 * is running or the pending-banner coroutine has opened a window outside rounds. Dismissing a
 * banner clears m_currentBanner and pulls the next one.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using ZalviZo;
using PicnicCommonUI;

public class AchievementBannerManager : MonoBehaviour
{
	[SerializeField] private GameObject m_bannerPrefab;
	[SerializeField] private Transform m_bannerParent;

	private bool m_canShowBannersOutsideRound;
	private LinkedList<AchievementBanner> m_bannersToShow = new LinkedList<AchievementBanner>();
	private AchievementBanner m_currentBanner;

	// ---------------------------------------------------------------------------
	public void AddBannerToQueue(AchievementInstance achievement)
	{
		GameObject bannerGameObject = SpawningHelpers.InstantiateUnderWithIdentityTransforms(m_bannerPrefab, m_bannerParent);
		AchievementBanner banner = bannerGameObject.GetComponent<AchievementBanner>();
		banner.SetUp(achievement);
		banner.OnBannerDismissed += HandleCurrentBannerDismissed;
		bannerGameObject.SetActive(false);
		m_bannersToShow.AddLast(banner);
		TryShowNextBanner();
	}

	public IEnumerator ShowPendingAchievementBannersCoroutine()
	{
		m_canShowBannersOutsideRound = true;
		TryShowNextBanner();

		// Waits until the current banner is dismissed and the queue is empty, so a caller yielding
		// on this resumes only after every queued banner has been shown.
		while(m_currentBanner != null || m_bannersToShow.Count > 0)
		{
			yield return null;
		}

		m_canShowBannersOutsideRound = false;
	}

	void HandleCurrentBannerDismissed()
	{
		m_currentBanner = null;
		TryShowNextBanner();
	}

	void TryShowNextBanner()
	{
		if(GetShouldShowBanners() && m_currentBanner == null && m_bannersToShow.Count > 0)
		{
			m_currentBanner = m_bannersToShow.First.Value;
			m_bannersToShow.RemoveFirst();
			m_currentBanner.Show();
		}
	}

	bool GetShouldShowBanners()
	{
		return Singleton<GameFlowCoordinator>.Instance.IsRoundRunning() || m_canShowBannersOutsideRound;
	}
}
