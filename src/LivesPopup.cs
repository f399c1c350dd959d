/*
 * A UIPopUp subclass that offers to refill lives for a configured currency cost. Start records the
 * Facebook login state, wires every buy button and shows the cost on every label. Update closes it
 * in favour of the cannot-get-lives popup once refilling is not allowed. A buy click starts the
 * purchase sequence and dismisses this popup. On success, lives are replenished and saved; on
 * failure, this popup is shown again. On destroy, close events fire and a video offer may be
 * queued if the player had no lives, did not click, and did not log in to Facebook while it was
 * open.
 */
using System;
using ZalviZo;

using UnityEngine;

/// <summary>
/// Contains initialisation for the lives count popup. Is found on a prefab in the world.
/// </summary>
public class LivesPopup : UIPopUp
{
	#region Editor Fields
	[SerializeField]
	private tk2dUIItem[] m_buyButtons;

	[SerializeField]
	private CostLabelDisplayController[] m_costLabelDisplays;

	[SerializeField]
	private GameObject m_offerVideoPopup;

	[SerializeField]
	private GameObject m_cannotGetLivesPopup;
	#endregion
	#region Private Fields
	private PurchaseCurrency m_currency;
	private int m_cost;
	/// <summary>
	/// Set by a buy click or by Update's redirect. It stops the redirect from repeating and
	/// suppresses the close-time events in OnDestroy.
	/// </summary>
	private bool m_playerHasClickedButton;
	/// <summary>
	/// Compared in OnDestroy with the login state at that moment, to detect a login that happened
	/// while the popup was open.
	/// </summary>
	private bool m_playerWasLoggedIntoFacebook;
	#endregion
	#region Start / Update
	void Start()
	{
		m_playerWasLoggedIntoFacebook = Singleton<FacebookManager>.Instance.IsLoggedInToFacebook();
		foreach (tk2dUIItem b in m_buyButtons)
		{
			b.OnClick += HandleClick;
		}
		m_currency = Configuration.Current.MiscData.RefillLivesCurrencyType;
		m_cost = Configuration.Current.MiscData.RefillLivesCurrencyAmount;
		foreach (CostLabelDisplayController c in m_costLabelDisplays)
		{
			c.ShowCost(m_cost, m_currency);
		}
	}

	private void Update()
	{
		// Checked every frame, so the popup also reacts if refilling becomes impossible while it
		// is open. The flag is set first so the redirect happens once.
		if (!m_playerHasClickedButton && !Singleton<SaveData>.Instance.StatusModel.CanRefillLives() )
		{
			m_playerHasClickedButton = true;
			Singleton<UIPopupManager>.Instance.DisplayPopup(m_cannotGetLivesPopup);
			DismissPopup();
		}
	}

	#endregion
	#region Button Event Handling

	private void HandleClick()
	{
		m_playerHasClickedButton = true;
		Action<CompletedPurchaseData> successCallback = completedPurchaseData =>
		{
			Singleton<AmplitudeAnalytics>.Instance.CompletePurchaseReplenishLives(completedPurchaseData.BeansCharged, completedPurchaseData.GemsCharged);
			Singleton<SaveData>.Instance.StatusModel.ReplenishLives(true);
			Singleton<SaveData>.Instance.SaveModels();
			Singleton<UIPopupManager>.Instance.DismissCurrentPopup();
		};
		// On failure, the prefab held in Data is displayed again, reopening this popup.
		Action failureCallback = () => { Singleton<UIPopupManager>.Instance.DisplayPopup(Data.Prefab); };

		// The cost is split for analytics by currency type: a cost of 10 in soft currency logs 10
		// beans and 0 gems.
		int beans = m_currency == PurchaseCurrency.SoftCurrency ? m_cost : 0;
		int gems = m_currency == PurchaseCurrency.HardCurrency ? m_cost : 0;
		Singleton<AmplitudeAnalytics>.Instance.StartPurchaseReplenishLives(beans, gems);
		Singleton<PurchaseSequenceController>.Instance.BeginPurchaseSequence(null, m_currency, m_cost, successCallback, failureCallback);
		// This popup closes straight away, and the callbacks run later from the purchase sequence.
		DismissPopup();
	}
	#endregion
	#region Clean Up

	private void ShowAdOnCloseIfAvailable()
	{
		// Requires both an available incentivised video and an assigned offer prefab, then a
		// frequency check, before the offer goes to the front of the popup queue.
		if (Singleton<AdManager>.Instance.GetIsIncentivisedVideoAvailable(1) && m_offerVideoPopup != null)
		{
			bool frequencyMet = Singleton<FrequencyEvaluator>.Instance.EvaluateAction("WATCH_VIDEO_FOR_LIVES");
			if (frequencyMet)
			{
				Singleton<UIPopupManager>.Instance.AddPopupToFrontOfQueue(m_offerVideoPopup);
			}
		}
	}

	void OnDestroy()
	{
		bool playerLoggedIntoFacebookOnThisSession = !m_playerWasLoggedIntoFacebook && Singleton<FacebookManager>.Instance.IsLoggedInToFacebook();
		if (!m_playerHasClickedButton && Singleton<SaveData>.Instance.StatusModel.Lives == 0 && !playerLoggedIntoFacebookOnThisSession)
		{
			Singleton<PopupRuleDisplayController>.Instance.TryShowPopup(GameEventType.OnCloseLivesPopup);
			Singleton<GameEvents>.Instance.SendEvent(GameEventType.OnCloseLivesPopup);
			ShowAdOnCloseIfAvailable();
		}

		foreach (tk2dUIItem b in m_buyButtons)
		{
			b.OnClick -= HandleClick;
		}
	}
	#endregion
}
