/*
 * Runs the give-up button of the in-game settings popup. Start subscribes Quit to the button and
 * OnDestroy removes it. Quit first dismisses this popup and then picks one of two paths. If the
 * round is untouched or the level is not tracked, it refunds any selected pre-game boost and quits
 * the round at once. Otherwise it opens a confirm dialog whose confirm action shows the level-lost
 * popup.
 */
using System;
using ZalviZo;
using UnityEngine;

public class InGameSettingsPopup : MonoBehaviour
{
	[SerializeField]
	private tk2dUIToggleButton m_sfxToggle;

	[SerializeField]
	private tk2dUIToggleButton m_musicToggle;

	[SerializeField]
	private tk2dUIToggleButton m_hintToggle;

	[SerializeField]
	private tk2dUIItem m_giveUpButton;

	private void Start()
	{
		m_giveUpButton.OnClick += Quit;
	}

	private void Quit()
	{
		Singleton<UIPopupManager>.Instance.DismissCurrentPopup();
		LevelSessionData levelSessionData = Singleton<SessionData>.Instance.GetCurrentLevelSessionData();
		// && binds tighter than ||, so this reads (no moves used and no in-game boost used) or
		// level not tracked. For example, 3 moves used on an untracked level still takes the
		// direct-quit path.
		if (levelSessionData.GetActualMovesUsed() == 0 && !levelSessionData.GetHasAnyInGameBoostBeenUsed() ||
			!Singleton<SelectedLevel>.Instance.Get().GetShouldTrack())
		{
			// The selected pre-game boost is returned to the player, using its PurchaseCurrency
			// and CostInSoftCurrency, only on the direct-quit path.
			PieceBiasBoostData piecePriorityBoostData = levelSessionData.GetSelectedPreGameBoost();
			if (piecePriorityBoostData != null)
			{
				Singleton<CurrencyManager>.Instance.AwardCurrency(piecePriorityBoostData.PurchaseCurrency,
					piecePriorityBoostData.CostInSoftCurrency);
			}
			
			Singleton<GameFlowCoordinator>.Instance.QuitCurrentRound();
		}
		else
		{
			string title = Singleton<LanguageProvider>.Instance.GetNamedTextImmediate("give_up_popup_title");
			string body = Singleton<LanguageProvider>.Instance.GetNamedTextImmediate("give_up_popup_body");
			string confirmText = Singleton<LanguageProvider>.Instance.GetNamedTextImmediate("give_up_popup_confirm");
			string cancelText = Singleton<LanguageProvider>.Instance.GetNamedTextImmediate("give_up_popup_cancel");
			Action confirmCallback = () => Singleton<GameFlowCoordinator>.Instance.ShowLevelLostPopup();
			// The cancel callback is null, so cancelling only closes the dialog and play
			// continues.
			Singleton<CommonUtils>.Instance.ShowGenericPopup(title, body, confirmCallback, null, confirmText, cancelText);
		}
	}

	private void RestartLevel()
	{
		// The level reference is read before the round is quit, so the same level can be selected
		// again afterwards.
		LevelReference levelRef = Singleton<SelectedLevel>.Instance.Get();
		Singleton<GameFlowCoordinator>.Instance.QuitCurrentRound();
		Singleton<UIPopupManager>.Instance.DismissCurrentPopup();
		Singleton<GameFlowCoordinator>.Instance.SelectLevel(levelRef);
	}

	private void OnDestroy()
	{
		m_giveUpButton.OnClick -= Quit;
	}
}
