/*
 * Opens the buy-hard-currency popup from a map button, normally only when no popup is showing and
 * no map sequence is playing. With m_hideCurrentPopup set, the button stays enabled and a click
 * closes the current popup before asking for the buy popup.
 */
using UnityEngine;
using ZalviZo;

/// <summary>
/// Script for the HardCurrencyDisplay in the map scene.
/// </summary>
public class HardCurrencyDisplayController : MonoBehaviour
{
	[SerializeField]
	private tk2dUIItem m_getHardCurrencyButton;

	[SerializeField]
	private GameObject m_buyHardCurrencyPopup;

	[SerializeField]
	private bool m_hideCurrentPopup;

	void Start()
	{
		m_getHardCurrencyButton.OnClick += ShowPopup;
	}

	public void ShowPopup()
	{
		if (!Singleton<UIPopupManager>.Instance.IsCurrentlyShowingPopup 
			&& !Singleton<GameFlowCoordinator>.Instance.GetIsMapSequencePlaying())
		{
			Singleton<CurrencyManager>.Instance.TryShowBuyHardCurrencyPopup();
		}
		else if (m_hideCurrentPopup)
		{
			Singleton<UIPopupManager>.Instance.DismissCurrentPopup();
			Singleton<CurrencyManager>.Instance.TryShowBuyHardCurrencyPopup();
		}
	}

	void Update()
	{
		// The isEnabled flag on the tk2dUIItem doesn't actually work, hence the manual disable.
		if (m_hideCurrentPopup)
		{
			m_getHardCurrencyButton.enabled = true;
		}
		else
		{
			// Checked every frame, so the button can only be clicked in the same state that the
			// first branch of ShowPopup needs.
			m_getHardCurrencyButton.enabled = !Singleton<UIPopupManager>.Instance.IsCurrentlyShowingPopup && 
												!Singleton<GameFlowCoordinator>.Instance.GetIsMapSequencePlaying();
		}
	}

	void OnDestroy()
	{
		m_getHardCurrencyButton.OnClick -= ShowPopup;
	}
}
