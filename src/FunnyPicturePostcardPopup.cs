using System.Collections;
using ZalviZo;
using ZalviZo.Analytics;
using UnityEngine;

public class FunnyPicturePostcardPopup : MonoBehaviour
{
	/// <summary>
	/// The popup.
	/// </summary>
	[SerializeField]
	private UIPopUp m_popup;

	/// <summary>
	/// The social sharing buttons.
	/// </summary>
	[SerializeField]
	private tk2dUIItem[] m_facebookOnlyShareButtons;
	/// <summary>
	/// The native share only button.
	/// </summary>
	[SerializeField]
	private tk2dUIItem m_nativeShareButton;
	/// <summary>
	/// The social sharing input field.
	/// </summary>
	[SerializeField]
	private tk2dUITextInput m_textInput;
	
	/// <summary>
	/// The cost label
	/// </summary>
	[SerializeField]
	private CostLabelDisplayController m_costDisplayer;
	/// <summary>
	/// The empty display text.
	/// </summary>
	[NamedText]
	[SerializeField]
	private string m_emptyDisplayText;

	/// <summary>
	/// The configuration keys.
	/// </summary>
	[ConfigurationKey]
	[SerializeField]
	private string m_hardCurrencyConfigurationKey;

	/// <summary>
	/// The facebook hierarchy object.
	/// </summary>
	[SerializeField]
	private GameObject m_facebookShareOnlyHierarchy;
	/// <summary>
	/// The native share hierarchy object.
	/// </summary>
	[SerializeField]
	private GameObject m_facebookAndNativeShareHieararchy;
	/// <summary>
	/// The waiting spinner hierarchy.
	/// </summary>
	[SerializeField]
	private GameObject m_waitingSpinnerHierarchy;

	/// <summary>
	/// The title of the failed sharing popup
	/// </summary>
	[SerializeField]
	[NamedText]
	private string m_postFailPopupTitleText;
	/// <summary>
	/// The body text of the failed sharing popup
	/// </summary>
	[NamedText]
	[SerializeField]
	private string m_postFailPopupBodyText;
	/// <summary>
	/// The text of the button that will attempt to retry the share in the failed popup. 
	/// </summary>
	[NamedText]
	[SerializeField]
	private string m_postFailPopupTryAgainText;
	/// <summary>
	/// The title of the button that will cancel and dismiss the failed popup.
	/// </summary>
	[NamedText]
	[SerializeField]
	private string m_postFailPopupCancelText;


	/// <summary>
	/// THe title of the success popup displayed after sharing
	/// </summary>
	[SerializeField]
	[NamedText]
	private string m_postSuccessPopupTitleText;
	/// <summary>
	/// The body of the success popup.
	/// </summary>
	[NamedText]
	[SerializeField]
	private string m_postSuccessPopupBodyText;
	/// <summary>
	/// The button name to dismiss the success popup;
	/// </summary>
	[SerializeField]
	[NamedText]
	private string m_postSuccessPopupDismissText;

	/// <summary>
	/// The current funny picture downloadable asset.
	/// </summary>
	private DownloadableAsset m_funnyPictureAsset;
	
	// Use this for initialization
	void Start ()
	{
		// setup the social sharing placeholder
		m_waitingSpinnerHierarchy.SetActive(false);

		// The combined Facebook and native layout is always chosen here; the Facebook-only layout
		// stays hidden.
		m_facebookAndNativeShareHieararchy.SetActive(true);
		m_facebookShareOnlyHierarchy.SetActive(false);
		
		// setup the string that displays when there is nothing in the string
		string emptyDisplayText = LanguageProvider.Instance.GetNamedTextImmediate(m_emptyDisplayText);
		m_textInput.SetEmptyDisplayText(emptyDisplayText);
		
		//setup the amount of hard currency as cost for this picture, if any is specified in the config
		int? funnyPictureShareMoneyCost = AppConfiguration.Instance.GetConfigurationInteger(m_hardCurrencyConfigurationKey);
		// A missing, zero or negative configured value hides the cost label.
		if(funnyPictureShareMoneyCost.HasValue && funnyPictureShareMoneyCost.Value > 0)
		{
			m_costDisplayer.gameObject.SetActive(true);
			m_costDisplayer.ShowCost(funnyPictureShareMoneyCost.Value, PurchaseCurrency.HardCurrency);
		}
		else
		{
			m_costDisplayer.gameObject.SetActive(false);
		}
		
		//get the funny picture asset
		m_funnyPictureAsset = AssetVersionCatalogue.Instance.GetAssetFromName("FunnyPicture");
		
		// Without the downloaded picture asset, no listeners are attached and the popup closes.
		if(m_funnyPictureAsset != null)
		{
			//setup button listeners
			foreach(tk2dUIItem button in m_facebookOnlyShareButtons)
			{
				button.OnClick += OnFacebookShareButtonClicked;
			}
			m_nativeShareButton.OnClick += OnNativeShareButtonClicked;
		}
		else
		{
			m_popup.DismissPopup();
		}
	}
	
	/// <summary>
	/// Handle the native share button being clicked.
	/// </summary>
	private void OnNativeShareButtonClicked()
	{
		AmplitudeAnalytics.Instance.ClickShareFunnyPictureButton("NATIVE");
		StartCoroutine(SharePostcardCoroutine(true));
	}
	
	/// <summary>
	/// Handle the facebook share button being clicked.
	/// </summary>
	private void OnFacebookShareButtonClicked()
	{
		AmplitudeAnalytics.Instance.ClickShareFunnyPictureButton("FACEBOOK");
		StartCoroutine(SharePostcardCoroutine(false));
	}

	/// <summary>
	/// Share the postcard coroutine
	/// </summary>
	private IEnumerator SharePostcardCoroutine(bool doNativeShare)
	{
		// disable gameplay input and display a waiting spinner.
		InputLayerInterface.Instance.DisableLayerInput(InputLayerInterface.InputLayer.PopupUI);
		m_waitingSpinnerHierarchy.SetActive(true);
		
		//get the text for the message
		string caption = m_textInput.Text;
		
		// Stays false unless the sharer's callback reports success.
		bool success = false;
		
		//share an image with the social sharer
		yield return StartCoroutine(SocialSharer.Instance.ShareImageCoroutine(caption, doNativeShare, delegate(bool result) { success = result; }));
		
		// reenable gameplay input and dismiss the waiting spinner
		m_waitingSpinnerHierarchy.SetActive(false);
		InputLayerInterface.Instance.EnableLayerInput(InputLayerInterface.InputLayer.PopupUI);
		
		//if this shared successfully
		if(success)
		{
			//mark the current postcard as seen
			FunnyPictureManager.Instance.SetHasSeenCurrentPostcard();
			
			//check how much (if any) reward we should get for sharing, and then credit that amount
			int? shareRewardGems = AppConfiguration.Instance.GetConfigurationInteger(m_hardCurrencyConfigurationKey);
			if(shareRewardGems.HasValue && shareRewardGems.Value > 0)
			{
				CurrencyManager.Instance.AwardCurrency(PurchaseCurrency.HardCurrency, shareRewardGems.Value, this.transform);
			}
			
			//save to local first so it isn't lost.
			SaveData.Instance.SaveModels(SaveData.SaveType.LocalOnly, false, null);

			//log amplitude events
			AmplitudeAnalytics.Instance.ShareFunnyPicture();
			GameEvents.Instance.SendEvent(GameEventType.OnSharePostcard);

			//show the success popup
			ShowSuccessPopup();
		}
		else
		{
			//show the failed popup
			ShowFailPopup();
		}
	}
	
	/// <summary>
	/// Show the success popup.
	/// </summary>
	private void ShowSuccessPopup()
	{
		string title = LanguageProvider.Instance.GetNamedTextImmediate(m_postSuccessPopupTitleText);
		string body = LanguageProvider.Instance.GetNamedTextImmediate(m_postSuccessPopupBodyText);
		string dismissText = LanguageProvider.Instance.GetNamedTextImmediate(m_postSuccessPopupDismissText);
		// The generic popup is shown before this one is dismissed, so the two are handled in that
		// order.
		CommonUtils.Instance.ShowGenericPopup(title, body, dismissText, null);
		
		m_popup.DismissPopup();
	}
	
	/// <summary>
	/// Show the fail popup, with options to try again or dismiss
	/// </summary>
	private void ShowFailPopup()
	{
		string title = LanguageProvider.Instance.GetNamedTextImmediate(m_postFailPopupTitleText);
		string body = LanguageProvider.Instance.GetNamedTextImmediate(m_postFailPopupBodyText);
		string retryText = LanguageProvider.Instance.GetNamedTextImmediate(m_postFailPopupTryAgainText);
		string cancelText = LanguageProvider.Instance.GetNamedTextImmediate(m_postFailPopupCancelText);
		// Retry opens a fresh copy of this popup from its prefab, and the share starts again from
		// Start.
		System.Action retryShare = delegate()
		{
			UIPopupManager.Instance.DisplayPopup(m_popup.Data.Prefab);
		};

		CommonUtils.Instance.ShowGenericPopup(title, body, retryShare, null, retryText, cancelText);
		m_popup.DismissPopup();
	}
	
	private void OnDestroy()
	{
		// Removes the handlers from every button; Start only added them when the picture asset was
		// found.
		foreach(tk2dUIItem button in m_facebookOnlyShareButtons)
		{
			button.OnClick -= OnFacebookShareButtonClicked;
		}
		m_nativeShareButton.OnClick -= OnNativeShareButtonClicked;
	}
}
