/*
 * Drives one shop tile. Initialise stores the pack, wires its info and buy buttons, picks one of
 * four display states and shows the matching hierarchy. The state comes from pack eligibility,
 * player ownership of the pack's non-consumables, and whether the shop data provider has an active
 * offer for it; ownership wins over eligibility. Refresh recomputes the state every 30 seconds
 * from Update, whenever a popup is dismissed, and when the local offer countdown runs out, and it
 * redraws only when the state changes. Taps open a detail or offer popup or start a purchase
 * sequence, using the offer pack instead of the base pack while the state is OnOffer.
 */
using UnityEngine;
using Newtonsoft.Json;
using ZalviZo;
using System;

public class ShopItemIconDisplay : MonoBehaviour
{
    [SerializeField]
    GameObject m_shopItemOfferPopupPrefab;
    [SerializeField]
    GameObject m_shopItemDetailPopupPrefab;

    [SerializeField]
    tk2dTextMesh[] m_itemDescriptionText;

    [SerializeField]
    GameObject m_onOfferHierarchy;
    [SerializeField]
    Renderer m_onOfferIcon;
    [SerializeField]
    tk2dTextMesh m_offerCountdown;
    [SerializeField]
    tk2dTextMesh m_onOfferDescriptionText;
    [SerializeField]
    CostLabelDisplayController m_onOfferCostLabelDisplay;
    [SerializeField]
    GameObject m_itemPurchasedPopup;

    [SerializeField]
    GameObject m_availableHierarchy;
    [SerializeField]
    Renderer m_availableIcon;
    [SerializeField]
    tk2dTextMesh m_availableDescriptionText;
    [SerializeField]
    CostLabelDisplayController m_availableCostLabelDisplay;

    [SerializeField]
    GameObject m_alreadyOwnedHierarchy;
    [SerializeField]
    Renderer m_alreadyOwnedIcon;

    [SerializeField]
    GameObject m_lockedHierarchy;
    [SerializeField]
    Renderer m_lockedIcon;
    /// <summary>
    /// Whatever value is serialized here is replaced in Initialise by the locked icon material's
    /// "_Tint" colour, which DisplayLocked then writes back.
    /// </summary>
    [SerializeField]
    Color m_lockedIconColor;

    [SerializeField]
    GameObject m_bannerHierarchy;
    [SerializeField]
    tk2dTextMesh m_bannerText;
    [SerializeField]
    Renderer m_bannerSprite;

    [SerializeField]
    HighlightableHudElement m_hudElement;
    [SerializeField]
    GameObject m_newToaster;
    [SerializeField]
    tk2dUIItem[] m_showInfoButtons;
    [SerializeField]
    tk2dUIItem[] m_directToPurchaseButton;

    /// <summary>
    /// Set by Initialise. Both button handlers read it, so Initialise must run before any tap is
    /// handled.
    /// </summary>
    tk2dUIScrollableArea m_scrollArea;
    ShopItemPack m_data;
    /// <summary>
    /// Last computed state. Refresh compares its new result against this, so hierarchies are
    /// rebuilt only on a change.
    /// </summary>
    ShopItemIconDisplay.DisplayState m_displayState;
    /// <summary>
    /// Handles for textures loaded through AssetCatalogueUtils. The banner handle is released
    /// before each banner reload, and both handles are released in OnDestroy.
    /// </summary>
    DownloadableAsset m_loadedTextureBanner;
    DownloadableAsset m_loadedTextureIcon;
    /// <summary>
    /// Seconds until the next periodic Refresh. Because it starts at 0, the first Update refreshes
    /// straight away.
    /// </summary>
    float m_refreshDelay = 0f;
    /// <summary>
    /// Local countdown for the current offer. Refresh reloads it from the offer, and Update reduces
    /// it by each frame's delta time.
    /// </summary>
    TimeSpan m_offerTimeRemaining;

    private enum DisplayState
    {
        AlreadyOwned,
        OnOffer,
        NotOnOffer,
        Locked
    }

    public ShopItemPack ItemPackData { get { return m_data; } }

    /// <summary>
    /// Each call subscribes the button handlers and the popup-dismissed handler again. The first
    /// state is chosen here with the all-nonconsumables ownership check, while Refresh later uses
    /// the any-nonconsumables check.
    /// </summary>
    public void Initialise(ShopItemPack data, tk2dUIScrollableArea scrollArea)
    {
        m_scrollArea = scrollArea;

        // Captures the tint the locked icon's material starts with, so DisplayLocked can reapply
        // it.
        m_lockedIconColor = m_lockedIcon.material.GetColor("_Tint");

        for (int i = 0; i < m_showInfoButtons.Length; ++i)
        {
              m_showInfoButtons[i].OnClick += ShowInfoPopup;
        }

        for (int i = 0; i < m_directToPurchaseButton.Length; ++i)
        {
            m_directToPurchaseButton[i].OnClick += DirectPurchase;
        }

        m_data = data;

        m_hudElement.SetName("SHOP_ICON_" + data.Id);

        foreach (tk2dTextMesh text in m_itemDescriptionText)
        {
            // Every description mesh gets the localized Description, or empty text when Title is
            // null or empty.
            text.text = string.IsNullOrEmpty(m_data.Title) ? string.Empty : Singleton<LanguageProvider>.Instance.GetNamedTextImmediate(m_data.Description);
        }

        bool showNewToaster = true;
        bool isEligible = m_data.GetIsEligible();
        bool playerOwnsAnyNonconsumablesFromThisPack = m_data.GetDoesPlayerOwnAllNonconsumablesFromThisPack();

        // Owning the pack's items gives AlreadyOwned whether or not the pack is eligible. An
        // ineligible, unowned pack is Locked. An eligible, unowned pack is OnOffer when the
        // provider reports an active offer for it, and NotOnOffer otherwise.
        if (isEligible == false)
        {
            if (playerOwnsAnyNonconsumablesFromThisPack)
            {
                m_displayState = DisplayState.AlreadyOwned;
                showNewToaster = false;
            }
            else
            {
                m_displayState = DisplayState.Locked;
                showNewToaster = false;
            }
        }
        else
        {
            if (playerOwnsAnyNonconsumablesFromThisPack)
            {
                m_displayState = DisplayState.AlreadyOwned;
                showNewToaster = false;
            }
            else
            {
                bool isOnOffer = Singleton<ShopDataProvider>.Instance.GetDoesActiveOfferExistForShopItemPack(m_data);

                if (isOnOffer)
                {
                    m_displayState = DisplayState.OnOffer;
                }
                else
                {
                    m_displayState = DisplayState.NotOnOffer;
                }
            }
        }

        // Only OnOffer and NotOnOffer leave showNewToaster true. In those states the marker stays
        // visible until the save's progress model records this pack id as viewed.
        if (showNewToaster)
        {
            m_newToaster.SetActive(!Singleton<SaveData>.Instance.ProgressModel.HasItemBeenViewed(m_data.Id));
        }
        else
        {
            m_newToaster.SetActive(false);
        }

        // Draws the first state directly, because Refresh redraws only on a change.
        HandleDisplayStateChanged();

        // Any popup dismissal, such as the detail popup or the purchased popup, triggers a
        // Refresh. OnDestroy removes this handler.
        Singleton<UIPopupManager>.Instance.PopupWasDismissed += HandlePopupWasDismissed;
    }

    void HandlePopupWasDismissed(UIPopUp popup)
    {
        Refresh();
    }

    void Update()
    {
        bool needsRefresh = false;

        // Example: on the first frame the delay drops below 0, so Refresh runs and the delay
        // resets to 30. The next periodic Refresh then follows about 30 seconds later.
        m_refreshDelay -= Time.deltaTime;
        if (m_refreshDelay < 0f)
        {
            m_refreshDelay = 30f;
            needsRefresh = true;
        }

        if (m_displayState == DisplayState.OnOffer)
        {
            // The configured value is fetched every frame while on offer and passed, together with
            // the remaining time, to the countdown formatter.
            int minutesCutoff = Singleton<AppConfiguration>.Instance.GetConfigurationInteger("HOURS_DISPLAY_CUTOFF").Value;
            // The text is set before the decrement, so it shows the time as of the start of this
            // frame.
            m_offerCountdown.text = TimeUtils.GetFormattedTimeStringForOffers(m_offerTimeRemaining, minutesCutoff, true);
            m_offerTimeRemaining -= TimeSpan.FromSeconds(Time.deltaTime);

            // Once the countdown goes negative, every frame requests a Refresh. This continues
            // until the provider stops reporting the offer or Refresh reloads a positive remaining
            // time.
            if (m_offerTimeRemaining.TotalSeconds < 0d) //offer has expired
            {
                needsRefresh = true;
            }
        }

        if (needsRefresh)
        {
            Refresh();
        }
    }

    /// <summary>
    /// Repeats the state decision from Initialise but uses the any-nonconsumables ownership check,
    /// so owning a single item from the pack is enough for AlreadyOwned.
    /// </summary>
    private void Refresh()
    {
        ShopItemIconDisplay.DisplayState displayState;

        bool isEligible = m_data.GetIsEligible();
        bool playerOwnsAnyNonconsumablesFromThisPack = m_data.GetDoesPlayerOwnAnyNonconsumablesFromThisPack();

        if (isEligible == false)
        {
            if (playerOwnsAnyNonconsumablesFromThisPack)
            {
                displayState = DisplayState.AlreadyOwned;
            }
            else
            {
                displayState = DisplayState.Locked;
            }
        }
        else
        {
            if (playerOwnsAnyNonconsumablesFromThisPack)
            {
                displayState = DisplayState.AlreadyOwned;
            }
            else
            {
                bool isOnOffer = Singleton<ShopDataProvider>.Instance.GetDoesActiveOfferExistForShopItemPack(m_data);

                if (isOnOffer)
                {
                    displayState = DisplayState.OnOffer;
                }
                else
                {
                    displayState = DisplayState.NotOnOffer;
                }
            }
        }

        // An unchanged state keeps its current visuals, including cost and banner text.
        if (displayState != m_displayState)
        {
            m_displayState = displayState;
            HandleDisplayStateChanged();
        }

        // Runs on every Refresh while on offer, not just on a change, so the local countdown is
        // resynced with the offer's expiry each time.
        if (m_displayState == DisplayState.OnOffer)
        {
            m_offerTimeRemaining = Singleton<ShopDataProvider>.Instance.GetCurrentOfferForShopItemPack(m_data).GetOfferTimeRemaining();
        }
    }

    /// <summary>
    /// Each Display method activates its own hierarchy and deactivates the other state hierarchies,
    /// so after it runs one of owned, on-offer, available or locked is visible.
    /// </summary>
    private void HandleDisplayStateChanged()
    {
        switch (m_displayState)
        {
            case DisplayState.AlreadyOwned:
                {
                    DisplayAlreadyOwnedItem();
                    break;
                }
            case DisplayState.OnOffer:
                {
                    DisplayOffer();
                    break;
                }
            case DisplayState.NotOnOffer:
                {
                    DisplayNotOnOffer();
                    break;
                }
            case DisplayState.Locked:
                {
                    DisplayLocked();
                    break;
                }

        }
    }

    void DisplayAlreadyOwnedItem()
    {
        m_alreadyOwnedHierarchy.SetActive(true);

        // Tries the pack's icon texture first and falls back to FallbackIconTextureID when the
        // helper reports that the preferred sprite was not used. The second call replaces the
        // handle in m_loadedTextureIcon.
        bool usedPreferredIconSprite = AssetCatalogueUtils.UpdateSpriteWithLoadedTexture(m_alreadyOwnedIcon, m_data.IconTextureID, true, out m_loadedTextureIcon);
        if (usedPreferredIconSprite == false)
        {
            AssetCatalogueUtils.UpdateSpriteWithLoadedTexture(m_alreadyOwnedIcon, m_data.FallbackIconTextureID, true, out m_loadedTextureIcon);
        }

        m_bannerHierarchy.SetActive(false);
        m_availableHierarchy.SetActive(false);
        m_onOfferHierarchy.SetActive(false);
        m_lockedHierarchy.SetActive(false);
    }

    void DisplayOffer()
    {
        m_alreadyOwnedHierarchy.SetActive(false);

        // The offer is a separate ShopItemPack from the provider. Banner, discount and price come
        // from the offer, while icon and title come from the base pack.
        ShopItemPack itemOffer = Singleton<ShopDataProvider>.Instance.GetCurrentOfferForShopItemPack(m_data);

        if (itemOffer.ShowOfferDiscountBanner)
        {
            m_bannerHierarchy.SetActive(true);
            int percentageDiscount = PurchaseUtils.GetPercentageDiscount(m_data, itemOffer);
            // The localized banner text is used as a format string. Its argument is the discount
            // percentage computed from the base pack and the offer.
            m_bannerText.text = string.Format(Singleton<LanguageProvider>.Instance.GetNamedTextImmediate(itemOffer.DiscountOfferBannerText), percentageDiscount);

            // Releases the banner texture loaded for an earlier state before the out parameter
            // overwrites the handle.
            if (m_loadedTextureBanner != null)
            {
                m_loadedTextureBanner.DeRegisterLoadAsTexture();
            }

            AssetCatalogueUtils.UpdateSpriteWithLoadedTexture(m_bannerSprite, itemOffer.DiscountOfferBannerTextureID, true, out m_loadedTextureBanner);
        }
        else
        {
            m_bannerHierarchy.SetActive(false);
        }

        m_availableHierarchy.SetActive(false);
        m_onOfferHierarchy.SetActive(true);

        bool usedPreferredIconSprite = AssetCatalogueUtils.UpdateSpriteWithLoadedTexture(m_onOfferIcon, m_data.IconTextureID, true, out m_loadedTextureIcon);
        if (usedPreferredIconSprite == false)
        {
            AssetCatalogueUtils.UpdateSpriteWithLoadedTexture(m_onOfferIcon, m_data.FallbackIconTextureID, true, out m_loadedTextureIcon);
        }

        m_onOfferDescriptionText.text = string.IsNullOrEmpty(m_data.Title) ? string.Empty : Singleton<LanguageProvider>.Instance.GetNamedTextImmediate(m_data.Title);

        // An in-game currency price (Cost above 0) takes precedence over an IAP price. When
        // neither applies, the cost label is left untouched.
        if (itemOffer.GetIsValidInGameCurrencyPurchase())
        {
            m_onOfferCostLabelDisplay.ShowCost(itemOffer.Cost, itemOffer.Currency, true);
        }
        else if (itemOffer.GetIsValidIAP())
        {
            m_onOfferCostLabelDisplay.ManualSetText(itemOffer.GetIAPOfferIfExists().GetPriceString());
        }

        m_lockedHierarchy.SetActive(false);
    }

    void DisplayNotOnOffer()
    {
        m_alreadyOwnedHierarchy.SetActive(false);

        // Uses the base pack's own banner settings, unlike DisplayOffer, which uses the offer's
        // discount banner.
        if (m_data.ShowBanner)
        {
            m_bannerHierarchy.SetActive(true);
            m_bannerText.text = Singleton<LanguageProvider>.Instance.GetNamedTextImmediate(m_data.BannerText);
            if (m_loadedTextureBanner != null)
            {
                m_loadedTextureBanner.DeRegisterLoadAsTexture();
            }

            AssetCatalogueUtils.UpdateSpriteWithLoadedTexture(m_bannerSprite, m_data.BannerTextureID, true, out m_loadedTextureBanner);
        }
        else
        {
            m_bannerHierarchy.SetActive(false);
        }

        m_onOfferHierarchy.SetActive(false);
        m_availableHierarchy.SetActive(true);

        bool usedPreferredIconSprite = AssetCatalogueUtils.UpdateSpriteWithLoadedTexture(m_availableIcon, m_data.IconTextureID, true, out m_loadedTextureIcon);
        if (usedPreferredIconSprite == false)
        {
            AssetCatalogueUtils.UpdateSpriteWithLoadedTexture(m_availableIcon, m_data.FallbackIconTextureID, true, out m_loadedTextureIcon);
        }

        m_availableDescriptionText.text = string.IsNullOrEmpty(m_data.Title) ? string.Empty : Singleton<LanguageProvider>.Instance.GetNamedTextImmediate(m_data.Title);

        if (m_data.GetIsValidInGameCurrencyPurchase())
        {
            m_availableCostLabelDisplay.ShowCost(m_data.Cost, m_data.Currency, true);
        }
        else if (m_data.GetIsValidIAP())
        {
            m_availableCostLabelDisplay.ManualSetText(m_data.GetIAPOfferIfExists().GetPriceString());
        }

        m_lockedHierarchy.SetActive(false);
    }

    void DisplayLocked()
    {
        m_alreadyOwnedHierarchy.SetActive(false);
        m_bannerHierarchy.SetActive(false);

        m_onOfferHierarchy.SetActive(false);
        m_availableHierarchy.SetActive(false);

        bool usedPreferredIconSprite = AssetCatalogueUtils.UpdateSpriteWithLoadedTexture(m_lockedIcon, m_data.IconTextureID, true, out m_loadedTextureIcon);
        if (usedPreferredIconSprite == false)
        {
            AssetCatalogueUtils.UpdateSpriteWithLoadedTexture(m_lockedIcon, m_data.FallbackIconTextureID, true, out m_loadedTextureIcon);
        }

        // Reapplies the tint captured in Initialise.
        m_lockedIcon.material.SetColor("_Tint", m_lockedIconColor);

        m_lockedHierarchy.SetActive(true);
    }

    void ShowInfoPopup()
    {
        // Taps are ignored while the scroll area reports interaction, so dragging across the tile
        // opens nothing.
        if (m_scrollArea.GetIsBeingInteractedWith() == false)
        {
            ShopPopupData data = new ShopPopupData();

            // While on offer, the offer pack goes to the offer popup prefab; otherwise the base
            // pack goes to the detail popup prefab. Both are tagged with the "SHOP" analytics
            // source.
            if (m_displayState == DisplayState.OnOffer)
            {
                data.m_shopItem = Singleton<ShopDataProvider>.Instance.GetCurrentOfferForShopItemPack(m_data);
                data.m_analyticsSource = "SHOP";
                Singleton<UIPopupManager>.Instance.DisplayPopup(m_shopItemOfferPopupPrefab, data);
            }
            else
            {
                data.m_shopItem = m_data;
                data.m_analyticsSource = "SHOP";
                Singleton<UIPopupManager>.Instance.DisplayPopup(m_shopItemDetailPopupPrefab, data);
            }
        }
    }

    void DirectPurchase()
    {
        if (m_scrollArea.GetIsBeingInteractedWith() == false)
        {
            // The pack to buy is chosen when the tap happens, and both callbacks below capture
            // that choice.
            ShopItemPack itemToPurchase = m_displayState == DisplayState.OnOffer ? Singleton<ShopDataProvider>.Instance.GetCurrentOfferForShopItemPack(m_data) : m_data;

            // On success the callback logs completion with the amounts actually charged, lifts the
            // grey-out, and awards and saves the pack's contents via HandlePurchase. It then
            // pushes the purchased popup to the front of the queue and sets it up with the base
            // pack once shown.
            Action<CompletedPurchaseData> completionCallback = (completedPurchaseData) =>
                {
                    Singleton<AmplitudeAnalytics>.Instance.CompletePurchaseShopItemPack(itemToPurchase, completedPurchaseData.BeansCharged, completedPurchaseData.GemsCharged);
                    HideGreyOut();
                    itemToPurchase.HandlePurchase();

                    UIPopupData popupData = new UIPopupData();
                    popupData.PopupShownCallback = (popup) => 
                        {
                            popup.GetComponent<ItemPurchasedPopup>().SetUp(m_data);
                        };

                    Singleton<UIPopupManager>.Instance.AddPopupToFrontOfQueue(m_itemPurchasedPopup, popupData);
                };
            // Cancelling only lifts the grey-out.
            Action cancelCallback = () =>
                {
                    HideGreyOut();
                };

            // The shop grey-out is shown only for IAP purchases, while both callbacks hide it
            // regardless of how the pack was bought.
            if (itemToPurchase.GetIsValidIAP())
            {
                ShowGreyOut();
            }

            // Splits the cost by currency for analytics. For example, Cost 50 in SoftCurrency
            // gives beans 50 and gems 0, and the same cost in HardCurrency gives beans 0 and gems
            // 50.
            int beans = itemToPurchase.Currency == PurchaseCurrency.SoftCurrency ? itemToPurchase.Cost : 0;
            int gems = itemToPurchase.Currency == PurchaseCurrency.HardCurrency ? itemToPurchase.Cost : 0;

            Singleton<AmplitudeAnalytics>.Instance.StartPurchaseShopItemPack(itemToPurchase, beans, gems);

            // GetIAPOfferIfExists returns null when the pack has no IAP reference. The sequence
            // controller also receives the currency, the cost and both callbacks.
            Singleton<PurchaseSequenceController>.Instance.BeginPurchaseSequence(itemToPurchase.GetIAPOfferIfExists(), itemToPurchase.Currency, itemToPurchase.Cost, completionCallback, cancelCallback);
        }
    }

    /// <summary>
    /// Releases both texture handles and unhooks the popup handler added in Initialise, so later
    /// dismissals no longer call Refresh on this destroyed tile.
    /// </summary>
    void OnDestroy()
    {
        if (m_loadedTextureIcon != null)
        {
            m_loadedTextureIcon.DeRegisterLoadAsTexture();
        }

        if (m_loadedTextureBanner != null)
        {
            m_loadedTextureBanner.DeRegisterLoadAsTexture();
        }

        Singleton<UIPopupManager>.Instance.PopupWasDismissed -= HandlePopupWasDismissed;
    }

    /// <summary>
    /// Acts only when the active screen has a ShopScreen component; otherwise nothing happens.
    /// HideGreyOut below uses the same check.
    /// </summary>
    public void ShowGreyOut()
    {
        UIScreen activeScreen = Singleton<UIScreenManager>.Instance.ActiveScreen;
        if (activeScreen != null && activeScreen.GetComponent<ShopScreen>() != null)
        {
            activeScreen.GetComponent<ShopScreen>().ShowGreyOut();
        }
    }

    public void HideGreyOut()
    {
        UIScreen activeScreen = Singleton<UIScreenManager>.Instance.ActiveScreen;
        if (activeScreen != null && activeScreen.GetComponent<ShopScreen>() != null)
        {
            activeScreen.GetComponent<ShopScreen>().HideGreyOut();
        }
    }
}
