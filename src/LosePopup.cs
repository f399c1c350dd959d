/*
 * Shows the result of a failed level: star display, the board's fail text, and soft currency
 * earned by destroying pieces. The currency is awarded after m_pauseBeforeAwardCurrency seconds or
 * by either button, whichever comes first. m_hasAwardedCurrency keeps it to one award. The map
 * button returns to the area map unless LevelsCannotBeFailed is set. The retry button prepares a
 * retry and selects the same level again.
 */
using System.Collections;
using ZalviZo;
using UnityEngine;

/// <summary>
/// Contains initialisation for the game lose popup once a level is failed.
/// Is found on a prefab in the world. Contains reference to board in order
/// to load the lose strings and image required.
/// </summary>
public class LosePopup : MonoBehaviour
{
	[SerializeField]
	private tk2dUIItem m_backToMapButton;

	[SerializeField]
	private tk2dUIItem m_retryLevelButton;

	[SerializeField]
	private ScoreDisplay m_scoreDisplay;

	[SerializeField]
	private tk2dTextMesh m_loseStringTextMesh;

	[SerializeField]
	private GameObject m_softCurrencyEarnedDisplay;

	[SerializeField]
	private float m_pauseBeforeAwardCurrency;

	/// <summary>
	/// Kept so OnDestroy can stop the sequence before its delayed award runs.
	/// </summary>
	private IEnumerator m_showSequenceCoroutine;
	private bool m_hasAwardedCurrency;

	private void Start()
	{
		m_hasAwardedCurrency = false;
		m_backToMapButton.OnClick += HandleMapButtonClicked;
		m_retryLevelButton.OnClick += HandleRetryButtonClicked;
		m_softCurrencyEarnedDisplay.CustomActivate(false);
		m_showSequenceCoroutine = PlayShowSequence();
		StartCoroutine(m_showSequenceCoroutine);
	}

	private IEnumerator PlayShowSequence()
	{
		BoardTemplate template = Singleton<SelectedLevel>.Instance.Get().GetBoard();
		if (m_scoreDisplay != null)
		{
			StartCoroutine(m_scoreDisplay.DisplayStars(template));
		}

		if (!string.IsNullOrEmpty(template.m_namedTextFailText) && m_loseStringTextMesh != null)
		{
			m_loseStringTextMesh.text = Singleton<LanguageProvider>.Instance.GetNamedTextImmediate(template.m_namedTextFailText);
		}
		else if (m_loseStringTextMesh != null)
		{
			m_loseStringTextMesh.text = string.Empty;
		}

		// Used only to decide whether to show and award currency. For example, 7 earned × a 0.5
		// multiplier = 3.5, which rounds up to 4. Any positive product gives at least 1, while
		// zero skips the display and the timed award.
		int beanAwardCount = Mathf.CeilToInt(Singleton<SessionData>.Instance.GetCurrentLevelSessionData().GetCurrencyEarnedByDestroyingPieces() * Configuration.Current.MiscData.CurrencyMultiplierForLoseLevel);
		if (beanAwardCount > 0)
		{
			m_softCurrencyEarnedDisplay.SetActive(true);
			yield return new WaitForSeconds(m_pauseBeforeAwardCurrency);
			TryAwardCurrency();
		}
	}

	private void TryAwardCurrency()
	{
		if (!m_hasAwardedCurrency)
		{
			// CurrencyManager computes the amount itself; beanAwardCount is not passed to it.
			Singleton<CurrencyManager>.Instance.AwardCurrencyEarnedOnLevelEnd(false, m_softCurrencyEarnedDisplay.transform);
			m_hasAwardedCurrency = true;
		}
	}

	private void HandleMapButtonClicked()
	{
		// Awarding on click means leaving during the pause still grants the currency.
		TryAwardCurrency();

		// When levels cannot be failed, the button only dismisses the popup.
		if (!Singleton<SaveData>.Instance.SettingsModel.LevelsCannotBeFailed)
		{
			Singleton<GameFlowCoordinator>.Instance.BackToAreaMapFromGame(Singleton<SelectedLevel>.Instance.Get());
		}

		Singleton<UIPopupManager>.Instance.DismissCurrentPopup();
	}

	private void HandleRetryButtonClicked()
	{
		TryAwardCurrency();

		// The level reference is read before preparing the retry so the same level is reselected.
		LevelReference levelRef = Singleton<SelectedLevel>.Instance.Get();
		Singleton<GameFlowCoordinator>.Instance.PrepareToRetryCurrentLevel();
		Singleton<UIPopupManager>.Instance.DismissCurrentPopup();
		Singleton<GameFlowCoordinator>.Instance.SelectLevel(levelRef);
	}

	private void OnDestroy()
	{
		if (m_showSequenceCoroutine != null)
        {
            StopCoroutine(m_showSequenceCoroutine);
        }

		m_backToMapButton.OnClick -= HandleMapButtonClicked;
		m_retryLevelButton.OnClick -= HandleRetryButtonClicked;
    }
}
