using UnityEngine;

using ZalviZo;

/// <summary>
/// Pre-level popup where a boost is picked before play starts.
/// </summary>
public class PreGamePopup : MonoBehaviour
{
	[SerializeField]
	private ScoreDisplay m_scoreDisplay = null;

	[SerializeField]
	private tk2dUIItem m_playButton = null;

	[SerializeField]
	private tk2dUIItem m_closeButton = null;

	[SerializeField]
	private BoostImpController m_boostSelectionController = null;

	void Start()
	{
		m_playButton.OnClick += PlayLevel;
		m_closeButton.OnClick += ExitPopupBackToMap;

		if (m_scoreDisplay != null)
		{
			StartCoroutine(m_scoreDisplay.DisplayStars(SelectedLevel.Instance.Get().GetBoard()));
		}
		MenuTutorialRunner.Instance.ShowTutorial(SelectedLevel.Instance.Get().GetBoard()?.m_menuTutorial);
	}

	private void PlayLevel()
	{
		// The chosen boost is stored on the session first, so the analytics check below reads back
		// the value just set.
		SessionData.Instance.GetCurrentLevelSessionData().SetPreGameBoostForCurrentAttempt(m_boostSelectionController.GetSelectedBoost());

		LevelSessionData levelSessionData = SessionData.Instance.GetCurrentLevelSessionData();
		if (levelSessionData.GetSelectedPreGameBoost() != null)
		{
			AmplitudeAnalytics.Instance.CompletePurchaseBoost(levelSessionData.GetSelectedPreGameBoost(), levelSessionData.GetSelectedPreGameBoostCostInBeans(), levelSessionData.GetSelectedPreGameBoostCostInGems());
		}

		UIPopupManager.Instance.DismissCurrentPopup();

		GameFlowCoordinator.Instance.BeginRound();
	}

	/// <summary>
	/// Closing back to the map drops the chosen boost and clears the session's boost data, so
	/// nothing carries over to the next attempt.
	/// </summary>
	private void ExitPopupBackToMap()
	{
		m_boostSelectionController.RemoveBoost(false, true);
		SessionData.Instance.GetCurrentLevelSessionData().ClearBoostData();
		UIPopupManager.Instance.DismissCurrentPopup();
	}

	void OnDestroy()
	{
		m_playButton.OnClick -= PlayLevel;
		m_closeButton.OnClick -= ExitPopupBackToMap;
	}
}
