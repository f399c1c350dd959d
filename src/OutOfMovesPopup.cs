using System;

using UnityEngine;

using ZalviZo;

/// <summary>
/// Out-of-moves screen offering paid extra moves, a free continue, a paid level skip, inviting
/// friends for a free continue, or giving up.
/// </summary>
public class OutOfMovesPopup : MonoBehaviour
{
	private Transform m_movesTarget;

	[SerializeField]
	private GameObject m_fxPrefab = null;

	[SerializeField]
	private tk2dUIItem[] m_giveUpButtons = null;

	[SerializeField]
	private GameObject m_inviteFriendsHierarchy = null;

	[SerializeField]
	private tk2dUIItem m_inviteFriendsButton = null;

	[SerializeField]
	private GameObject m_noFriendsHierarchy = null;

	[SerializeField]
	private GameObject[] m_skipHierarchies = null;

	[SerializeField]
	private GameObject[] m_noSkipHierarchies = null;

	[SerializeField]
	private tk2dUIItem[] m_moreMovesButtons = null;

	[SerializeField]
	private tk2dUIItem[] m_useFreeContinueButtons = null;

	[SerializeField]
	private tk2dUIItem[] m_skipButtons = null;

	[SerializeField]
	private tk2dTextMesh[] m_getMoreTexts = null;

	[SerializeField]
	private CostLabelDisplayController[] m_moreMovesCostDisplays = null;

	[SerializeField]
	private CostLabelDisplayController[] m_skipCostDisplays = null;

	private PurchaseCurrency m_moreMovesCurrency = PurchaseCurrency.HardCurrency;

	private int m_moreMovesCost = 0;
	private int m_numberOfMovesToAward = 0;

	private PurchaseCurrency m_skipCurrency = PurchaseCurrency.HardCurrency;

	private int m_skipCost = 0;

	void Start()
	{
		m_movesTarget = GameObject.Find("MovesCounter").transform;

		// Continues used so far on this level index the Continues table, so each later continue in
		// the same level reads the next row; the coordinator offers this popup only while a row is left.
		int numberOfContinuesUsedForLevel = SessionData.Instance.GetCurrentLevelSessionData().GetNumberOfContinuesUsed();

		Continue info = Configuration.Current.MiscData.Continues[numberOfContinuesUsedForLevel];

		m_numberOfMovesToAward = info.m_numberOfMoves;
		m_moreMovesCurrency = info.m_purchaseCurrency;
		m_moreMovesCost = info.m_cost;

		m_skipCurrency = Configuration.Current.MiscData.SkipLevelCurrency;
		m_skipCost = Configuration.Current.MiscData.SkipLevelCost;

		// True when the last invite date, taken to local time, falls on an earlier day than today,
		// meaning the friend offer has not been claimed today; the name reads the opposite way.
		bool hasPlayerInvitedFriendsForContinueToday = SaveData.Instance.ProgressModel.LastInvitedFriendsForFreeContinueDate.ToLocalTime().Date < DateTime.Now.Date;
		m_inviteFriendsButton.OnClick += HandleInviteFriendsButtonClicked;
		m_inviteFriendsHierarchy.SetActive(hasPlayerInvitedFriendsForContinueToday);
		m_noFriendsHierarchy.SetActive(!hasPlayerInvitedFriendsForContinueToday);

		bool hasCompletedThisLevel = SaveData.Instance.ProgressModel.GetIsLevelComplete(SelectedLevel.Instance.Get());
		bool skipEnabled = Configuration.Current.MiscData.SkipLevelEnabled;
		// Skip is only offered once the level has failed at least SkipLevelAfterAttempts times,
		// the feature is enabled, and the level was never completed.
		bool showSkip = SaveData.Instance.ProgressModel.GetTimesFailedLevel(SelectedLevel.Instance.Get()) >= Configuration.Current.MiscData.SkipLevelAfterAttempts;
		bool showSkipPopup = skipEnabled && showSkip && !hasCompletedThisLevel;

		foreach (GameObject hierarchy in m_skipHierarchies)
		{
			hierarchy.SetActive(showSkipPopup);
		}

		foreach (GameObject hierarchy in m_noSkipHierarchies)
		{
			hierarchy.SetActive(!showSkipPopup);
		}

		// Free continues replace the paid extra-moves buttons; exactly one of the two button sets
		// is active.
		bool hasFreeContinues = SaveData.Instance.BoostModel.FreeContinues > 0;

		foreach (tk2dUIItem button in m_moreMovesButtons)
			button.gameObject.SetActive(!hasFreeContinues);
		foreach (tk2dUIItem button in m_useFreeContinueButtons)
			button.gameObject.SetActive(hasFreeContinues);

		foreach (tk2dUIItem button in m_giveUpButtons)
			button.OnClick += HandleGiveUpButtonClicked;

		// The text key carries the continue number, one-based, so the first continue reads
		// "buy_moves_quantity_1"; a key must exist for every row of the Continues table.
		foreach (tk2dTextMesh text in m_getMoreTexts)
			text.text = string.Format(LanguageProvider.Instance.GetNamedTextImmediate("buy_moves_quantity_" + (numberOfContinuesUsedForLevel + 1)), m_numberOfMovesToAward);
		foreach (tk2dUIItem button in m_moreMovesButtons)
			button.OnClick += HandleMoreMovesButtonClicked;
		foreach (tk2dUIItem button in m_useFreeContinueButtons)
			button.OnClick += HandleUseFreeContinueButtonClicked;
		foreach (tk2dUIItem button in m_skipButtons)
			button.OnClick += HandleSkipButtonClicked;

		foreach (CostLabelDisplayController costDisplays in m_moreMovesCostDisplays)
			costDisplays.ShowCost(m_moreMovesCost, m_moreMovesCurrency);
		foreach (CostLabelDisplayController costDisplays in m_skipCostDisplays)
			costDisplays.ShowCost(m_skipCost, m_skipCurrency);
	}

	/// <summary>
	/// Refreshes the button choice each frame so it follows changes to FreeContinues made while the
	/// popup is open.
	/// </summary>
	void Update()
	{
		bool hasFreeContinues = SaveData.Instance.BoostModel.FreeContinues > 0;

		foreach (tk2dUIItem button in m_moreMovesButtons)
			button.gameObject.SetActive(!hasFreeContinues);
		foreach (tk2dUIItem button in m_useFreeContinueButtons)
			button.gameObject.SetActive(hasFreeContinues);
	}

	private void HandleMoreMovesButtonClicked()
	{
		// Runs only after the purchase succeeds: moves are granted and the round resumed before
		// the continue is counted, then this popup is dismissed.
		Action<CompletedPurchaseData> completeCallback = (completedPurchaseData) =>
			{
				AmplitudeAnalytics.Instance.CompletePurchaseExtraMoves(completedPurchaseData.BeansCharged, completedPurchaseData.GemsCharged);

				EffectHelper.Instance.SpawnFX(m_fxPrefab, PopupUIReferenceHelper.Instance.GetMovesCounter().transform, null, BoardEffects.EffectColor.Yellow, 0.5f, EffectHelper.GameLayerType.UILayerNormal, m_numberOfMovesToAward);

				SessionData.Instance.GetCurrentLevelSessionData().GiveExtraMoves(m_numberOfMovesToAward);
				GameFlowCoordinator.Instance.ResumeRoundAfterOutOfMovesPopup();

				SessionData.Instance.GetCurrentLevelSessionData().AddContinueUsed();

				PostGameHintProvider.Instance.MarkCurrentHintAsSeen();

				UIPopupManager.Instance.DismissCurrentPopup();
			};

		// Cancelling the purchase reopens the out-of-moves screen, since this popup is dismissed
		// as soon as the purchase starts.
		Action cancelCallback = () =>
			{
				GameFlowCoordinator.Instance.ShowOutOfMovesPopup();
			};

		// Analytics takes soft and hard cost separately; the currency not in use is reported as
		// zero.
		int softCost = m_moreMovesCurrency == PurchaseCurrency.SoftCurrency ? m_moreMovesCost : 0;
		int hardCost = m_moreMovesCurrency == PurchaseCurrency.HardCurrency ? m_moreMovesCost : 0;

		AmplitudeAnalytics.Instance.StartPurchaseExtraMoves(softCost, hardCost);

		PurchaseSequenceController.Instance.BeginPurchaseSequence(null, m_moreMovesCurrency, m_moreMovesCost, completeCallback, cancelCallback);

		UIPopupManager.Instance.DismissCurrentPopup();
	}

	private void HandleGiveUpButtonClicked()
	{
		GameFlowCoordinator.Instance.ShowLevelLostPopup();

		MarkHintAsSeenAndDismiss();
	}

	/// <summary>
	/// Spends one free continue without any purchase flow; the decrement is not followed by a save
	/// here.
	/// </summary>
	private void HandleUseFreeContinueButtonClicked()
	{
		SessionData.Instance.GetCurrentLevelSessionData().GiveExtraMoves(m_numberOfMovesToAward);
		GameFlowCoordinator.Instance.ResumeRoundAfterOutOfMovesPopup();

		SessionData.Instance.GetCurrentLevelSessionData().AddContinueUsed();

		SaveData.Instance.BoostModel.FreeContinues--;

		MarkHintAsSeenAndDismiss();
	}

	private void HandleSkipButtonClicked()
	{
		// The skip purchase resumes the round first, then runs the skip coroutine on the
		// coordinator, which outlives this popup.
		Action<CompletedPurchaseData> completeCallback = (completedPurchaseData) =>
			{
				AmplitudeAnalytics.Instance.CompletePurchaseLevelSkip(completedPurchaseData.BeansCharged, completedPurchaseData.GemsCharged);
				PostGameHintProvider.Instance.MarkCurrentHintAsSeen();
				GameFlowCoordinator.Instance.ResumeRoundAfterOutOfMovesPopup();
				GameFlowCoordinator.Instance.StartCoroutine(GameFlowCoordinator.Instance.LevelSkippedCoroutine());
			};

		Action cancelCallback = () =>
			{
				GameFlowCoordinator.Instance.ShowOutOfMovesPopup();
			};

		int softCost = m_skipCurrency == PurchaseCurrency.SoftCurrency ? m_skipCost : 0;
		int hardCost = m_skipCurrency == PurchaseCurrency.HardCurrency ? m_skipCost : 0;

		AmplitudeAnalytics.Instance.StartPurchaseLevelSkip(softCost, hardCost);

		PurchaseSequenceController.Instance.BeginPurchaseSequence(null, m_skipCurrency, m_skipCost, completeCallback, cancelCallback);

		UIPopupManager.Instance.DismissCurrentPopup();
	}

	private void HandleInviteFriendsButtonClicked()
	{
		// Receives whether the player tried to invite; only then is the date stored and the free
		// moves given, otherwise the out-of-moves screen is shown again.
		Action<bool> closeCallback = (bool attemptedToInviteFriends) =>
			{
				if (attemptedToInviteFriends)
				{
					// Stored in UTC and compared in local time in Start, so the once-a-day limit
					// follows the player's local day.
					SaveData.Instance.ProgressModel.LastInvitedFriendsForFreeContinueDate = DateTime.UtcNow;

					SaveData.Instance.SaveModels(SaveData.SaveType.LocalOnly);

					EffectHelper.Instance.SpawnFX(m_fxPrefab, PopupUIReferenceHelper.Instance.GetMovesCounter().transform, null, BoardEffects.EffectColor.Yellow, 0.5f, EffectHelper.GameLayerType.UILayerNormal, m_numberOfMovesToAward);

					SessionData.Instance.GetCurrentLevelSessionData().GiveExtraMoves(m_numberOfMovesToAward);
					GameFlowCoordinator.Instance.ResumeRoundAfterOutOfMovesPopup();

					SessionData.Instance.GetCurrentLevelSessionData().InvitedFriendsForFreeContinue();
					AmplitudeAnalytics.Instance.InvitedFriendsForFreeContinue();
					PostGameHintProvider.Instance.MarkCurrentHintAsSeen();
				}
				else
				{
					GameFlowCoordinator.Instance.ShowOutOfMovesPopup();
				}
			};
		
		FacebookFriendInviter.Instance.StartCoroutine(FacebookFriendInviter.Instance.DismissCurrentPopupAndInviteFriendsCoroutine(fallBackToAppInviteIfNotLoggedIn: true, onCompleteCallback: closeCallback));
	}

	private void MarkHintAsSeenAndDismiss()
	{
		PostGameHintProvider.Instance.MarkCurrentHintAsSeen();
		UIPopupManager.Instance.DismissCurrentPopup();
	}

	/// <summary>
	/// Give-up buttons are not unsubscribed here, unlike the other buttons.
	/// </summary>
	void OnDestroy()
	{
		foreach (tk2dUIItem button in m_moreMovesButtons)
			button.OnClick -= HandleMoreMovesButtonClicked;
		foreach (tk2dUIItem button in m_useFreeContinueButtons)
			button.OnClick -= HandleUseFreeContinueButtonClicked;
		foreach (tk2dUIItem button in m_skipButtons)
			button.OnClick -= HandleSkipButtonClicked;

		m_inviteFriendsButton.OnClick -= HandleInviteFriendsButtonClicked;
	}
}
