/*
 * Shows one offer pack in a shop detail panel and runs its purchase. Initialise must be called
 * once the pack is known. It fills the cost label, texts, icon and optional banners, picks the
 * starting display state and, when the offer replaces a regular shop item, marks that item in the
 * progress save. Update then re-checks ownership and eligibility every frame, switches the
 * purchase button when the state changes, and while on offer refreshes the countdown and the
 * replaced item's previous cost. A click starts the purchase sequence; success shows the purchased
 * popup and cancel reopens the offer popup.
 */
using System;
using ZalviZo;
using UnityEngine;

public class OfferDetailDisplay : MonoBehaviour
{
    /// <summary>
    /// Chooses the purchase UI: the button is shown only while on offer and hidden when owned or
    /// not on offer.
    /// </summary>
    private enum DisplayState
    {
        AlreadyOwned,
        OnOffer,
        NotOnOffer
    }

    [SerializeField]
    private tk2dTextMesh m_text01;

    [SerializeField]
    private tk2dTextMesh m_text02;

    [SerializeField]
    private tk2dTextMesh m_text03;

    [SerializeField]
    private tk2dUIItem m_purchaseUIItem;

    [SerializeField]
    private GameObject m_purchaseButtonHierarchy;

    [SerializeField]
    private Renderer m_iconSprite;

    [SerializeField]
    private tk2dTextMesh m_offerCountdown;

    [SerializeField]
    private GameObject m_previousCostInGamePurchaseHierarchy;

    [SerializeField]
    private GameObject m_previousCostIAPHierarchy;

    [SerializeField]
    private tk2dTextMesh m_previousCostActualMoneyTextMesh;

    [SerializeField]
    private CostLabelDisplayController m_previousCostDisplay;

    [SerializeField]
    private CostLabelDisplayController m_costLabelDisplay;

    [SerializeField]
    private GameObject m_bannerHierarchy;

    [SerializeField]
    private tk2dTextMesh m_bannerText;

    [SerializeField]
    private Renderer m_bannerSprite;

    [SerializeField]
    private GameObject m_discountBannerHierarchy;

    [SerializeField]
    private tk2dTextMesh m_discountBannerText;

    [SerializeField]
    private Renderer m_discountBannerSprite;

    [SerializeField]
    private GameObject m_itemPurchasedPopup;

    [SerializeField]
    private GameObject m_greyOutHierarchy;

    private ShopItemPack m_data;

    /// <summary>
    /// The regular shop item this offer replaces, found through the offer's IdOfPackToReplace. It
    /// is null when the offer names no item or the item isn't found. It drives the previous-cost
    /// labels, the discount banner and which pack the purchased popup shows.
    /// </summary>
    private ShopItemPack m_shopItemToReplace;

    private ShopPopup m_popup;

    /// <summary>
    /// The popup that is reopened with this offer if the purchase is cancelled.
    /// </summary>
    private GameObject m_offerPopupPrefab;

    private string m_analyticsSource;

    private DisplayState m_displayState;

    /// <summary>
    /// The loaded assets are kept so that OnDestroy can deregister each one that was loaded.
    /// </summary>
    private DownloadableAsset m_loadedBanner;

    private DownloadableAsset m_loadedDiscountBanner;

    private DownloadableAsset m_loadedTexture;

    private void Start()
    {
        // The handler is removed again in DisplayAlreadyOwnedItem and OnDestroy.
        m_purchaseUIItem.OnClick += HandlePurchaseButtonClicked;
    }

    public void Initialise(ShopItemPack data, GameObject offerPrefab, string analyticsSource)
    {
        m_analyticsSource = analyticsSource;
        m_offerPopupPrefab = offerPrefab;
        m_data = data;
        // The view event is sent only when the flag is present and true; a missing flag counts as
        // false.
        if (ZalviZo.Singleton<AppConfiguration>.Instance.GetConfigurationBool("SendShopOpenCloseEvents").HasValue && ZalviZo.Singleton<AppConfiguration>.Instance.GetConfigurationBool("SendShopOpenCloseEvents").Value)
        {
            ZalviZo.Singleton<AmplitudeAnalytics>.Instance.ViewShopItem(m_data);
        }
        // In-game currency takes precedence. A pack valid for both shows Cost and Currency, and a
        // pack valid for neither leaves the label untouched.
        if (m_data.GetIsValidInGameCurrencyPurchase())
        {
            m_costLabelDisplay.ShowCost(m_data.Cost, m_data.Currency);
        }
        else if (m_data.GetIsValidIAP())
        {
            m_costLabelDisplay.ManualSetText(m_data.GetIAPOfferIfExists().GetPriceString());
        }
        // Owning any single non-consumable counts as owned, and ownership is tested before
        // eligibility. Update repeats these same checks in the same order.
        if (m_data.GetDoesPlayerOwnAnyNonconsumablesFromThisPack())
        {
            m_displayState = DisplayState.AlreadyOwned;
        }
        else if (m_data.GetIsEligible())
        {
            m_shopItemToReplace = ZalviZo.Singleton<ShopDataProvider>.Instance.GetShopItemForOffer(m_data);
            m_displayState = DisplayState.OnOffer;
        }
        else
        {
            m_displayState = DisplayState.NotOnOffer;
        }
        // Applies the starting state once; after this, Update calls it only when the state
        // changes.
        HandleDisplayStateChanged();
        // A null or empty key gives empty text instead of a lookup.
        m_text01.text = (string.IsNullOrEmpty(m_data.Title) ? string.Empty : ZalviZo.Singleton<LanguageProvider>.Instance.GetNamedTextImmediate(m_data.Title));
        m_text03.text = (string.IsNullOrEmpty(m_data.StrikethroughText) ? string.Empty : ZalviZo.Singleton<LanguageProvider>.Instance.GetNamedTextImmediate(m_data.StrikethroughText));
        m_text02.text = (string.IsNullOrEmpty(m_data.Description) ? string.Empty : ZalviZo.Singleton<LanguageProvider>.Instance.GetNamedTextImmediate(m_data.Description));
        // If the icon texture can't be applied, the fallback ID is tried. Both calls write
        // m_loadedTexture, so it holds the asset from the last attempt.
        if (!AssetCatalogueUtils.UpdateSpriteWithLoadedTexture(m_iconSprite, m_data.IconTextureID, fallBackToResources: true, out m_loadedTexture))
        {
            AssetCatalogueUtils.UpdateSpriteWithLoadedTexture(m_iconSprite, m_data.FallbackIconTextureID, fallBackToResources: true, out m_loadedTexture);
        }
        if (m_data.ShowBanner)
        {
            m_bannerHierarchy.SetActive(true);
            m_bannerText.text = ZalviZo.Singleton<LanguageProvider>.Instance.GetNamedTextImmediate(m_data.BannerText);
            AssetCatalogueUtils.UpdateSpriteWithLoadedTexture(m_bannerSprite, m_data.BannerTextureID, fallBackToResources: true, out m_loadedBanner);
        }
        else
        {
            m_bannerHierarchy.SetActive(false);
        }
        // The discount needs a replaced item to compare against; without one the banner stays
        // hidden even when ShowOfferDiscountBanner is set.
        if (m_shopItemToReplace != null && m_data.ShowOfferDiscountBanner)
        {
            m_discountBannerHierarchy.SetActive(true);
            int percentageDiscount = PurchaseUtils.GetPercentageDiscount(m_shopItemToReplace, m_data);
            // The localised text is used as a format string with the percentage as {0}. For
            // example, "Save {0}%" with a discount of 25 gives "Save 25%".
            m_discountBannerText.text = string.Format(ZalviZo.Singleton<LanguageProvider>.Instance.GetNamedTextImmediate(m_data.DiscountOfferBannerText), percentageDiscount);
            AssetCatalogueUtils.UpdateSpriteWithLoadedTexture(m_discountBannerSprite, m_data.DiscountOfferBannerTextureID, fallBackToResources: true, out m_loadedDiscountBanner);
        }
        else
        {
            m_discountBannerHierarchy.SetActive(false);
        }
        if (m_shopItemToReplace != null)
        {
            // Marks the replaced item as alerted and not viewed each time Initialise runs.
            ZalviZo.Singleton<SaveData>.Instance.ProgressModel.SetShopItemStatus(m_shopItemToReplace.Id, viewed: false, alerted: true);
        }
    }

    /// <summary>
    /// Polls each frame instead of listening for changes. The replaced item is looked up again on
    /// every frame that the offer is eligible.
    /// </summary>
    private void Update()
    {
        DisplayState displayState;
        if (m_data.GetDoesPlayerOwnAnyNonconsumablesFromThisPack())
        {
            displayState = DisplayState.AlreadyOwned;
        }
        else if (m_data.GetIsEligible())
        {
            m_shopItemToReplace = ZalviZo.Singleton<ShopDataProvider>.Instance.GetShopItemForOffer(m_data);
            displayState = DisplayState.OnOffer;
        }
        else
        {
            displayState = DisplayState.NotOnOffer;
        }
        if (displayState != m_displayState)
        {
            m_displayState = displayState;
            HandleDisplayStateChanged();
        }
        if (m_displayState == DisplayState.OnOffer)
        {
            // Refreshed every frame while on offer, using the pack's remaining offer time and the
            // HOURS_DISPLAY_CUTOFF setting.
            m_offerCountdown.text = TimeUtils.GetFormattedTimeStringForOffers(m_data.GetOfferTimeRemaining(), ZalviZo.Singleton<AppConfiguration>.Instance.GetConfigurationInteger("HOURS_DISPLAY_CUTOFF").Value, includeRemaining: true);
            // At most one previous-cost hierarchy is shown, matching how the replaced item is
            // priced, with in-game currency checked before IAP. With no replaced item both are
            // hidden; if the item is valid for neither, both keep their last state.
            if (m_shopItemToReplace == null)
            {
                m_previousCostInGamePurchaseHierarchy.SetActive(false);
                m_previousCostIAPHierarchy.SetActive(false);
            }
            else if (m_shopItemToReplace.GetIsValidInGameCurrencyPurchase())
            {
                m_previousCostInGamePurchaseHierarchy.SetActive(true);
                m_previousCostIAPHierarchy.SetActive(false);
                m_previousCostDisplay.ShowCost(m_shopItemToReplace.Cost, m_shopItemToReplace.Currency);
            }
            else if (m_shopItemToReplace.GetIsValidIAP())
            {
                m_previousCostIAPHierarchy.SetActive(true);
                m_previousCostInGamePurchaseHierarchy.SetActive(false);
                m_previousCostActualMoneyTextMesh.text = m_shopItemToReplace.GetIAPOfferIfExists().GetPriceString();
            }
        }
    }

    private void HandleDisplayStateChanged()
    {
        switch (m_displayState)
        {
            case DisplayState.AlreadyOwned:
                DisplayAlreadyOwnedItem();
                break;
            case DisplayState.OnOffer:
                DisplayOffer();
                break;
            case DisplayState.NotOnOffer:
                DisplayNotOnOffer();
                break;
        }
    }

    /// <summary>
    /// Unsubscribes the click handler as well as hiding the button, so later clicks are ignored.
    /// </summary>
    private void DisplayAlreadyOwnedItem()
    {
        m_purchaseUIItem.OnClick -= HandlePurchaseButtonClicked;
        m_purchaseButtonHierarchy.SetActive(false);
    }

    private void DisplayOffer()
    {
        m_purchaseButtonHierarchy.SetActive(true);
    }

    private void DisplayNotOnOffer()
    {
        m_purchaseButtonHierarchy.SetActive(false);
    }

    /// <summary>
    /// Builds both callbacks first, then greys out the panel for IAP packs only, logs the start,
    /// begins the purchase and closes the current popup. The cost is split by currency: for
    /// example, Cost 50 in HardCurrency logs soft 0 and hard 50, and any other currency logs 0 and
    /// 0.
    /// </summary>
    private void HandlePurchaseButtonClicked()
    {
        Action<CompletedPurchaseData> onSuccess = delegate(CompletedPurchaseData completedPurchaseData)
        {
            ZalviZo.Singleton<AmplitudeAnalytics>.Instance.CompletePurchaseShopItemPack(m_data, completedPurchaseData.BeansCharged, completedPurchaseData.GemsCharged);
            HideGreyOut();
            // The purchase is applied to the pack before the purchased popup is set up.
            m_data.HandlePurchase();
            // When there is a replaced regular item, the purchased popup shows that item instead
            // of the offer.
            ShopItemPack itemToShowInPopup = (m_shopItemToReplace != null) ? m_shopItemToReplace : m_data;
            UIPopupData data = new UIPopupData
            {
                PopupShownCallback = delegate(UIPopUp popup)
                {
                    popup.GetComponent<ItemPurchasedPopup>().SetUp(itemToShowInPopup);
                }
            };
            ZalviZo.Singleton<UIPopupManager>.Instance.DisplayPopup(m_itemPurchasedPopup, data);
            ZalviZo.Singleton<UIPopupManager>.Instance.DismissCurrentPopup();
        };
        // The click has already dismissed the current popup, so on cancel the offer popup is
        // opened again with the same analytics source.
        Action onCancel = delegate
        {
            HideGreyOut();
            ShopPopupData shopPopupData = new ShopPopupData();
            shopPopupData.m_shopItem = m_data;
            shopPopupData.m_analyticsSource = m_analyticsSource;
            ZalviZo.Singleton<UIPopupManager>.Instance.DisplayPopup(m_offerPopupPrefab, shopPopupData);
        };
        if (m_data.GetIsValidIAP())
        {
            ShowGreyOut();
        }
        int costSoft = (m_data.Currency == PurchaseCurrency.SoftCurrency) ? m_data.Cost : 0;
        int costHard = (m_data.Currency == PurchaseCurrency.HardCurrency) ? m_data.Cost : 0;
        ZalviZo.Singleton<AmplitudeAnalytics>.Instance.StartPurchaseShopItemPack(m_data, costSoft, costHard);
        ZalviZo.Singleton<PurchaseSequenceController>.Instance.BeginPurchaseSequence(m_data.GetIAPOfferIfExists(), m_data.Currency, m_data.Cost, onSuccess, onCancel);
        ZalviZo.Singleton<UIPopupManager>.Instance.DismissCurrentPopup();
    }

    /// <summary>
    /// The null checks skip banners that were never shown and therefore never loaded.
    /// </summary>
    private void OnDestroy()
    {
        m_purchaseUIItem.OnClick -= HandlePurchaseButtonClicked;
        if (m_loadedTexture != null)
        {
            m_loadedTexture.DeRegisterLoadAsTexture();
        }
        if (m_loadedBanner != null)
        {
            m_loadedBanner.DeRegisterLoadAsTexture();
        }
        if (m_loadedDiscountBanner != null)
        {
            m_loadedDiscountBanner.DeRegisterLoadAsTexture();
        }
    }

    /// <summary>
    /// The grey-out is optional, so both helpers do nothing when it isn't assigned.
    /// </summary>
    public void ShowGreyOut()
    {
        if (m_greyOutHierarchy != null)
        {
            m_greyOutHierarchy.SetActive(true);
        }
    }

    public void HideGreyOut()
    {
        if (m_greyOutHierarchy != null)
        {
            m_greyOutHierarchy.SetActive(false);
        }
    }
}
