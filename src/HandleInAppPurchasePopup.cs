/*
 * Listens to the purchase offers singleton and turns its purchase events into popups. A
 * real-currency purchase of the game's own offer type puts a received-currency popup at the front
 * of the popup queue, set up with the currency type and amount when it starts. Failures and
 * cancellations localize a title, body and button key and pass them to the generic popup helper.
 * Handlers are added in Start and removed in OnDestroy, so the singleton keeps no reference to a
 * destroyed component.
 */
using UnityEngine;
using System.Collections.Generic;
using ZalviZo;

/// <summary>
/// Handle the display of feedback about a purchase.
/// </summary>
public class HandleInAppPurchasePopup : MonoBehaviour
{
	[SerializeField]
	private GameObject m_receivedMonehPopup;

	/// <summary>
	/// These fields hold text keys, not display text; ShowMessageOnClose looks each one up in the
	/// language provider before showing it.
	/// </summary>
	[NamedText]
	[SerializeField]
	private string m_failurePopupTitleText = "iap_unavailable_popup_title";

	[NamedText]
	[SerializeField]
	private string m_failurePopupBodyText = "iap_unavailable_popup_body";

	[NamedText]
	[SerializeField]
	private string m_failurePopupButtonText = "iap_cancelled_popup_accept_button";

	[NamedText]
	[SerializeField]
	private string m_cancelPopupTitleText = "iap_cancelled_popup_title";

	[NamedText]
	[SerializeField]
	private string m_cancelPopupBodyText = "iap_cancelled_popup_body";

	[NamedText]
	[SerializeField]
	private string m_cancelPopupButtonText = "iap_cancelled_popup_accept_button";

	[NamedText]
	[SerializeField]
	private string m_infoPopupButtonText = "iap_information_title";


	private void Start()
	{
		Singleton<IAPOffers>.Instance.OnSuccessfulPurchaseMade += HandleOnSuccessfulPurchaseMade;
		Singleton<IAPOffers>.Instance.OnPurchaseFailure += HandleOnPurchaseFailure;
		Singleton<IAPOffers>.Instance.OnPurchaseCancelled += HandleOnPurchaseCancelled;
	}

	private void OnDestroy()
	{
		Singleton<IAPOffers>.Instance.OnSuccessfulPurchaseMade -= HandleOnSuccessfulPurchaseMade;
		Singleton<IAPOffers>.Instance.OnPurchaseFailure -= HandleOnPurchaseFailure;
		Singleton<IAPOffers>.Instance.OnPurchaseCancelled -= HandleOnPurchaseCancelled;
	}

	private void HandleOnSuccessfulPurchaseMade(IAPOfferType offerType, IAPReceiptData receiptData)
	{
		// Other offer types, and offers bought with something other than real currency, show no
		// popup here.
		if (offerType is PotionPopOfferType)
		{
			PotionPopOfferType ppOfferType = (PotionPopOfferType)offerType;

			if (ppOfferType.PurchaseType == PotionPopPurchaseType.RealCurrency)
			{
				UIPopupData popupData = new UIPopupData();
				// The amount is read from the offer when the popup starts, not when the purchase
				// event arrives.
				popupData.PopupStartCallback = (popup) =>
				{
					popup.GetComponent<ReceivedCurrencyPopup>().SetUp(ppOfferType.CurrencyType, ppOfferType.CurrencyAmountConclusion.GetValue());
				};

				Singleton<UIPopupManager>.Instance.AddPopupToFrontOfQueue(m_receivedMonehPopup, popupData);
			}
		}
	}

	private void HandleOnPurchaseFailure(IAPOfferType offerType, Dictionary<string, object> data)
	{
		object replacementTextObject;
		// A named_text_replacement entry in the event data replaces only the body key; its value
		// is turned into a string and then looked up as a text key like the others.
		if (data.TryGetValue("named_text_replacement", out replacementTextObject))
		{
			ShowMessageOnClose(m_failurePopupTitleText, replacementTextObject.ToString(), m_failurePopupButtonText);
		}
		else
		{
			// if the named text should also be replaced, please add another string property:
			ShowMessageOnClose(m_failurePopupTitleText, m_failurePopupBodyText, m_failurePopupButtonText);
		}
	}

	private void HandleOnPurchaseCancelled(IAPOfferType offerType, Dictionary<string, object> data)
	{
		object replacementTextObject;
		if (data.TryGetValue("named_text_replacement", out replacementTextObject))
		{
            // With a replacement, the info text key is used as the title instead of the cancel
            // title.
            ShowMessageOnClose(m_infoPopupButtonText, replacementTextObject.ToString(), m_cancelPopupButtonText);
		}
		else
		{
			// if the named text should also be replaced, please add another string property:
			ShowMessageOnClose(m_cancelPopupTitleText, m_cancelPopupBodyText, m_cancelPopupButtonText);
		}
	}

	private void ShowMessageOnClose(string titleText, string bodyText, string buttonText)
	{
		string localizedTitleText = Singleton<LanguageProvider>.Instance.GetNamedTextImmediate(titleText);
		string localizedBodyText = Singleton<LanguageProvider>.Instance.GetNamedTextImmediate(bodyText);
		string localizedButtonText = Singleton<LanguageProvider>.Instance.GetNamedTextImmediate(buttonText);

		Singleton<CommonUtils>.Instance.ShowGenericPopupNext(localizedTitleText, 
																localizedBodyText, 
																localizedButtonText, 
																null);
	}
}
