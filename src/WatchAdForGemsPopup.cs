using ZalviZo;
using UnityEngine;

/// <summary>
/// The logic for the watch ad for gems popup
/// </summary>
public class WatchAdForGemsPopup : MonoBehaviour {
	#region -- MEMBER VARIABLES

	///<summary> The player has watched the ad </summary>
	public bool PlayerHasWatchedAd { get; private set; }

	///<summary> The player has closed the popup or not finished the ad </summary>
	public bool PlayerHasCancelled { get; private set; }

	///<summary> You can serialise what kind of prize we want as a reward - whether that be gems, coins, or lives </summary>
	public enum RewardType {
		/// <summary>
		/// Used as serialised field values, so reordering these members changes what existing
		/// popups award.
		/// </summary>
		HardCurrency,
		SoftCurrency,
		Lives
	}

	///<summary> The popup to use after the ad </summary>
	[SerializeField] private GameObject m_receivedCurrencyPopup;

	///<summary> The UI item to listen for input on </summary>
	[SerializeField] private tk2dUIItem m_uiItem;

	///<summary> The popup this script is attached to </summary>
	[SerializeField] private UIPopUp m_popup;

	///<summary> The X button to close the popup </summary>
	[SerializeField] private tk2dUIItem m_closeButton;

	///<summary> The ad zone to show the video from </summary>
	[SerializeField] private int m_zoneIndex;

	///<summary> The reward we want to give to the player for watching the ad </summary>
	[SerializeField] private RewardType m_rewardType;

	#endregion

	#region -- MONOBEHAVIOURS

	private void Start () {
		m_uiItem.OnClick += HandleOnClick;
		m_closeButton.OnClick += HandleCloseButtonClicked;
	}

	#endregion

	#region -- INPUT

	/// <summary>
	/// This fires if the player presses the X to close the popup
	/// </summary>
	private void HandleCloseButtonClicked () {
		PlayerHasCancelled = true;
		UIPopupManager.Instance.DismissCurrentPopup();
	}

	private void HandleOnClick () {

		// Input stays disabled until HandleResult runs, so every branch of it must re-enable the
		// layers.
		InputLayerInterface.Instance.DisableAllLayers();
		AdManager.Instance.ShowIncentivisedVideo(m_zoneIndex, HandleResult);
	}

	/// <summary>
	/// rewardAmount comes from the ad callback; the configured reward type only chooses what it is
	/// paid as.
	/// </summary>
	private void HandleResult (bool success, string rewardName, int rewardAmount) {

		if (success) {

			PlayerHasWatchedAd = true;

			switch(m_rewardType) {
				case RewardType.HardCurrency:
				CurrencyManager.Instance.AwardCurrency(PurchaseCurrency.HardCurrency, rewardAmount);
				break;

				case RewardType.SoftCurrency:
				CurrencyManager.Instance.AwardCurrency(PurchaseCurrency.SoftCurrency, rewardAmount);
				break;

				case RewardType.Lives:
				// Lives are granted one at a time, so a reward of 3 calls ReplenishLives three
				// times.
				for (int i = 0; i < rewardAmount; i++) {
					SaveData.Instance.StatusModel.ReplenishLives(false);
				}
				break;
			}

			// Saved and synced before showing the received popup so the award persists even if the
			// flow is interrupted.
			SaveData.Instance.SaveModels(SaveData.SaveType.SyncUpToServer, false, null);

			var data = new UIPopupData();
			// The popup names the awarded currency; it has no lives title, so a lives reward shows
			// as hard currency.
			data.PopupStartCallback = delegate (UIPopUp popup) {
				var popupController = popup.GetComponent<ReceivedCurrencyPopup>();
				popupController.SetUp(m_rewardType == RewardType.SoftCurrency ? PurchaseCurrency.SoftCurrency : PurchaseCurrency.HardCurrency, rewardAmount);
			};

			if (m_receivedCurrencyPopup != null) {
				UIPopupManager.Instance.AddPopupToFrontOfQueue(m_receivedCurrencyPopup, data);
			}

			InputLayerInterface.Instance.EnableAllLayers();
			m_popup.DismissPopup();
		}
		else {
			InputLayerInterface.Instance.EnableAllLayers();
			PlayerHasCancelled = true;
			m_popup.DismissPopup();
		}
	}

	private void OnDestroy () {
		m_closeButton.OnClick -= HandleCloseButtonClicked;
		m_uiItem.OnClick -= HandleOnClick;
	}

	#endregion
}
