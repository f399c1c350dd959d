/*
 * Shows one regular shop pack in a detail panel and runs its purchase. Initialise must be called
 * once with the pack. It fills the cost label, texts, icon and optional banner, sets the owned or
 * not-on-offer state, and chooses between the buy button and the purchased message. Update
 * re-checks ownership each frame and updates the purchase button when it changes; the OnOffer
 * state is never assigned. A click starts the purchase sequence; success shows the purchased popup
 * and cancel reopens the shop popup.
 */
using System;
using ZalviZo;
using UnityEngine;

public class ShopItemDetailDisplay : MonoBehaviour
{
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
    private GameObject m_bannerHierarchy;

    [SerializeField]
    private tk2dTextMesh m_bannerText;

    [SerializeField]
    private Renderer m_bannerSprite;

    [SerializeField]
    private CostLabelDisplayController m_costLabelDisplay;

    [SerializeField]
    private GameObject m_itemPurchasedPopup;

    [SerializeField]
    private GameObject m_buyButton;

    [SerializeField]
    private GameObject m_purchasedMessage;

    [SerializeField]
    private GameObject m_greyOutHierarchy;

    /// <summary>
    /// The popup that is reopened with this pack if the purchase is cancelled.
    /// </summary>
    private GameObject m_shopPopupPrefab;

    private ShopItemPack m_data;

    private string m_analyticsSource;

    /// <summary>
    /// Only AlreadyOwned or NotOnOffer is ever assigned.
    /// </summary>
    private DisplayState m_displayState;

    private DownloadableAsset m_loadedBanner;

    private DownloadableAsset m_loadedTexture;

    private void Start()
    {
        m_purchaseUIItem.OnClick += HandlePurchaseButtonClicked;
    }

    public void Initialise(ShopItemPack data, GameObject prefab, string analyticsSource)
    {
        m_shopPopupPrefab = prefab;
        m_data = data;
        m_analyticsSource = analyticsSource;
        // The view event is sent only when the flag is present and true.
        if (ZalviZo.Singleton<AppConfiguration>.Instance.GetConfigurationBool("SendShopOpenCloseEvents").HasValue && ZalviZo.Singleton<AppConfiguration>.Instance.GetConfigurationBool("SendShopOpenCloseEvents").Value)
        {
            ZalviZo.Singleton<AmplitudeAnalytics>.Instance.ViewShopItem(m_data);
        }
        // In-game currency takes precedence, and a pack valid for neither leaves the label
        // untouched.
        if (m_data.GetIsValidInGameCurrencyPurchase())
        {
            m_costLabelDisplay.ShowCost(m_data.Cost, m_data.Currency);
        }
        else if (m_data.GetIsValidIAP())
        {
            m_costLabelDisplay.ManualSetText(m_data.GetIAPOfferIfExists().GetPriceString());
        }
        // Owning any single non-consumable counts as owned; otherwise the purchase button
        // hierarchy is shown.
        if (m_data.GetDoesPlayerOwnAnyNonconsumablesFromThisPack())
        {
            m_displayState = DisplayState.AlreadyOwned;
        }
        else
        {
            m_displayState = DisplayState.NotOnOffer;
        }
        HandleDisplayStateChanged();
        m_text01.text = (string.IsNullOrEmpty(m_data.Title) ? string.Empty : ZalviZo.Singleton<LanguageProvider>.Instance.GetNamedTextImmediate(m_data.Title));
        m_text03.text = (string.IsNullOrEmpty(m_data.StrikethroughText) ? string.Empty : ZalviZo.Singleton<LanguageProvider>.Instance.GetNamedTextImmediate(m_data.StrikethroughText));
        m_text02.text = (string.IsNullOrEmpty(m_data.Description) ? string.Empty : ZalviZo.Singleton<LanguageProvider>.Instance.GetNamedTextImmediate(m_data.Description));
        // If the icon texture can't be applied, the fallback ID is tried, and m_loadedTexture
        // keeps the result of the last attempt.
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
        // These use all-owned, a stricter test than the any-owned state above. For example, a pack
        // of three with one owned keeps the buy button active while the purchase button hierarchy
        // is hidden. Both objects are set only here, not in Update.
        m_buyButton.SetActive(!m_data.GetDoesPlayerOwnAllNonconsumablesFromThisPack());
        m_purchasedMessage.SetActive(m_data.GetDoesPlayerOwnAllNonconsumablesFromThisPack());
    }

    /// <summary>
    /// Only ownership is polled; there is no eligibility check or countdown here.
    /// </summary>
    private void Update()
    {
        DisplayState displayState = m_data.GetDoesPlayerOwnAnyNonconsumablesFromThisPack() ? DisplayState.AlreadyOwned : DisplayState.NotOnOffer;
        if (displayState != m_displayState)
        {
            m_displayState = displayState;
            HandleDisplayStateChanged();
        }
    }

    /// <summary>
    /// With no OnOffer case, a value not listed does nothing.
    /// </summary>
    private void HandleDisplayStateChanged()
    {
        switch (m_displayState)
        {
            case DisplayState.AlreadyOwned:
                DisplayAlreadyOwnedItem();
                break;
            case DisplayState.NotOnOffer:
                DisplayNotOnOffer();
                break;
        }
    }

    private void DisplayAlreadyOwnedItem()
    {
        // Removing the handler means clicks are ignored once the pack is owned.
        m_purchaseUIItem.OnClick -= HandlePurchaseButtonClicked;
        m_purchaseButtonHierarchy.SetActive(false);
    }

    private void DisplayNotOnOffer()
    {
        m_purchaseButtonHierarchy.SetActive(true);
    }

    /// <summary>
    /// Builds the callbacks, greys out for IAP packs only, logs the start with the cost split by
    /// currency, begins the purchase and closes the current popup. For example, Cost 200 in
    /// SoftCurrency logs soft 200 and hard 0.
    /// </summary>
    private void HandlePurchaseButtonClicked()
    {
        Action<CompletedPurchaseData> onSuccess = delegate(CompletedPurchaseData completedPurchaseData)
        {
            ZalviZo.Singleton<AmplitudeAnalytics>.Instance.CompletePurchaseShopItemPack(m_data, completedPurchaseData.BeansCharged, completedPurchaseData.GemsCharged);
            HideGreyOut();
            m_data.HandlePurchase();
            UIPopupData data = new UIPopupData
            {
                PopupShownCallback = delegate(UIPopUp popup)
                {
                    // The purchased popup always shows this pack itself.
                    popup.GetComponent<ItemPurchasedPopup>().SetUp(m_data);
                }
            };
            ZalviZo.Singleton<UIPopupManager>.Instance.DisplayPopup(m_itemPurchasedPopup, data);
            ZalviZo.Singleton<UIPopupManager>.Instance.DismissCurrentPopup();
        };
        // Because the click dismissed the current popup, cancelling reopens the shop popup with
        // this pack and the same analytics source.
        Action onCancel = delegate
        {
            HideGreyOut();
            ShopPopupData shopPopupData = new ShopPopupData();
            shopPopupData.m_shopItem = m_data;
            shopPopupData.m_analyticsSource = m_analyticsSource;
            ZalviZo.Singleton<UIPopupManager>.Instance.DisplayPopup(m_shopPopupPrefab, shopPopupData);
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
    /// Removes the click handler and deregisters each texture that was loaded; the banner asset
    /// exists only if a banner was shown.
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
