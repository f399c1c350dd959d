using System.Collections;
using ZalviZo;
using UnityEngine;

/// <summary>
/// The popup you get asking if you want to buy more lives - this controls the logic for that
/// </summary>
public class ShowShopButton : MonoBehaviour {
	#region -- MEMBER VARIABLES

	///<summary> The hierarchy of the shop - used to be able to hide everything in case no items are available </summary>
	[SerializeField] private GameObject m_hierarchy;

	///<summary> The UI item that controls the logic for the button </summary>
	[SerializeField] private tk2dUIItem m_uiItem;

	///<summary> The prefab of the shop screen</summary>
	[SerializeField] private GameObject m_shopPopupPrefab;

	#endregion

	#region -- MONOBEHAVIOURS

	private void Start () {
		// The click runs the coroutine on GameFlowCoordinator, so the WaitForEndOfFrame step still
		// completes if this button's hierarchy is deactivated by Update meanwhile.
		m_uiItem.OnClick += () => {
			GameFlowCoordinator.Instance.StartCoroutine(HandleClick());
		};
	}

	private void Update () {
		// Despite its name this is the count of available shop items; zero hides the whole button
		// hierarchy every frame.
		int analyticsId = ShopDataProvider.Instance.GetNumberOfAvailableShopItems();

		// we want to turn the hierarchy on/off to let us hide it in situations where there are no items available
		m_hierarchy.SetActive(analyticsId > 0);
	}

	#endregion

	#region -- SHOP

	private IEnumerator HandleClick () {

		AppConfiguration config = AppConfiguration.Instance;
		// A missing key yields null, and null is treated the same as false, so no open event is
		// sent.
		bool? shouldSendEventsNullable = config.GetConfigurationBool("SendShopOpenCloseEvents");
		if (shouldSendEventsNullable != null) {
			bool shouldSendEvents = (bool)shouldSendEventsNullable;
			if (shouldSendEvents) {
				AmplitudeAnalytics.Instance.OpenShop();
			}
		}

		ShopItemPack scrollToItem = null;

		// Loop through to see if any of our items are new - we'll start off by scrolling to those
		foreach (var sip in Configuration.Current.ShopItemConfig.ShopItems) {
			if (sip.GetIsEligible() == false) {
				continue;
			}

			if (SaveData.Instance.ProgressModel.HasItemBeenViewed(sip.Id) == false) {
				scrollToItem = sip;
			}
		}

		UIScreenManager.Instance.ShowScreen("ShopScreen");

		if (scrollToItem != null && MenuTutorialRunner.Instance.GetIsTutorialRunning() == false) {
			// Waiting a frame lets the shop screen finish laying out before it is scrolled;
			// scrolling is skipped during the menu tutorial.
			yield return new WaitForEndOfFrame();
			ShopScreen.Instance.ScrollToItem(scrollToItem);
		}
	}
	#endregion
}
