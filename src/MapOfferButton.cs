/*
 * Shows a map button for the first eligible shop offer, with a live countdown and an optional
 * discount banner, and opens the offer popup when tapped. Update runs a 30-second timer and
 * watches the countdown. When either runs out, or when any popup is dismissed, Refresh asks the
 * shop data for its first eligible offer again. A different offer object makes DisplayOffer run
 * again, after ClearLoadedTextures has released the icon and banner textures held for the previous
 * offer. The same release also happens in OnDestroy.
 */
using UnityEngine;
using ZalviZo;
using System;

public class MapOfferButton : MonoBehaviour
{

    [SerializeField]
    private GameObject m_hierarchy;

    [SerializeField]
    private tk2dUIItem m_uiItem;

    [SerializeField]
    private Renderer m_iconSprite;

    [SerializeField]
    private tk2dTextMesh m_offerCountdown;

    [SerializeField]
    private GameObject m_discountBannerHierarchy;

    [SerializeField]
    private tk2dTextMesh m_discountBannerText;

    [SerializeField]
    private Renderer m_discountBannerSprite;

    [SerializeField]
    private GameObject m_offerPopupPrefab;

    private ShopItemPack m_currentOfferItem;

    private ShopItemPack m_shopItemToReplace;

    private DownloadableAsset m_loadedDiscountBanner;
    private DownloadableAsset m_loadedTexture;

    /// <summary>
    /// Remaining offer time. It is reloaded from the offer on each Refresh and counted down locally
    /// every frame in between.
    /// </summary>
    private TimeSpan m_currentTimeSpan;

    /// <summary>
    /// Seconds until the next periodic Refresh. It starts at zero, so the first Update refreshes
    /// straight away and later ones every 30 seconds.
    /// </summary>
    private float m_timeSinceUpdate;

    // Use this for initialization
	void Start ()
    {
        m_uiItem.OnClick += HandlePurchaseButtonClicked;
        // Any popup dismissal triggers a Refresh, so the button re-checks which offer to show
        // whenever a popup closes.
        UIPopupManager.Instance.PopupWasDismissed += HandlePopupWasDismissed;
	}

    private void HandlePopupWasDismissed(UIPopUp popup)
    {
        Refresh();
    }
	
	// Update is called once per frame
	void Update () 
    {
        bool refreshOnNextFrame = false;
        m_timeSinceUpdate -= Time.deltaTime;
        if (m_timeSinceUpdate < 0.0f)
        {
            refreshOnNextFrame = true;
            m_timeSinceUpdate = 30.0f;
        }

        if (m_currentOfferItem != null)
        {
            // The text is written before this frame's time is subtracted, so it shows the value
            // left after the previous frame.
            m_offerCountdown.text = TimeUtils.GetFormattedTimeStringForOffers(
                m_currentTimeSpan, AppConfiguration.Instance.GetConfigurationInteger("HOURS_DISPLAY_CUTOFF").Value, false
            );

            m_currentTimeSpan -= TimeSpan.FromSeconds(Time.deltaTime);

            // Once the countdown passes zero, Refresh picks the next eligible offer or hides the
            // button if none exists. For example, with 0.01 s left and a 0.02 s frame, the span
            // goes negative and the refresh runs this same frame.
            if (m_currentTimeSpan.TotalSeconds < 0.0)
            {
                refreshOnNextFrame = true;
            }
        }

        if (refreshOnNextFrame)
        {
            Refresh();
        }
	}

    private void Refresh()
    {
        ShopItemPack newEligibleOffer = ShopDataProvider.Instance.GetFirstEligibleOffer();

        if (newEligibleOffer != null)
        {
            m_hierarchy.SetActive(true);

            // This is a reference comparison. The same offer object keeps its textures and only
            // reloads its time, while any other object reloads everything, even one with equal
            // data.
            if (!ReferenceEquals(newEligibleOffer, m_currentOfferItem))
            {
                ClearLoadedTextures();
                DisplayOffer(newEligibleOffer);
            }

            // After DisplayOffer this is the new offer, otherwise the current one, so it is set
            // whenever this line runs.
            m_currentTimeSpan = m_currentOfferItem.GetOfferTimeRemaining();
        }
        else
        {
            m_hierarchy.SetActive(false);
        }
    }

    public void DisplayOffer(ShopItemPack offerItem)
    {
        m_hierarchy.SetActive(true);

        m_currentOfferItem = offerItem;
        // The shop item this offer is compared against is used only for the discount banner and
        // its percentage.
        m_shopItemToReplace = ShopDataProvider.Instance.GetShopItemForOffer(m_currentOfferItem);

        if (!string.IsNullOrEmpty(m_currentOfferItem.OfferButtonTextureID))
        {
            // The out parameter keeps the loaded asset, so ClearLoadedTextures can deregister it
            // when the offer changes or the button is destroyed.
            AssetCatalogueUtils.UpdateSpriteWithLoadedTexture(m_iconSprite, m_currentOfferItem.OfferButtonTextureID, true, out m_loadedTexture);
        }

        if (m_shopItemToReplace != null && m_currentOfferItem.ShowOfferDiscountBanner)
        {
            m_discountBannerHierarchy.SetActive(true);

            int demonstratedDiscount = PurchaseUtils.GetPercentageDiscount(m_shopItemToReplace, m_currentOfferItem);
            // The banner text is a localised format string that takes the discount percentage as
            // its {0} argument.
            m_discountBannerText.text = string.Format(LanguageProvider.Instance.GetNamedTextImmediate(m_currentOfferItem.DiscountOfferBannerText), demonstratedDiscount);

            AssetCatalogueUtils.UpdateSpriteWithLoadedTexture(m_discountBannerSprite, m_currentOfferItem.DiscountOfferBannerTextureID, true, out m_loadedDiscountBanner);
        }
        else
        {
            m_discountBannerHierarchy.SetActive(false);
        }
    }

    private void HandlePurchaseButtonClicked()
    {
        ShopPopupData shopPopupData = new ShopPopupData();
        shopPopupData.m_shopItem = m_currentOfferItem;
        shopPopupData.m_analyticsSource = "OFFER_BUTTON";
        AmplitudeAnalytics.Instance.OnClickOfferButton();
        UIPopupManager.Instance.DisplayPopup(m_offerPopupPrefab, shopPopupData);
    }

    private void ClearLoadedTextures()
    {
        if (m_loadedTexture != null)
        {
            m_loadedTexture.DeRegisterLoadAsTexture();
            m_loadedTexture = null;
        }
        if (m_loadedDiscountBanner != null)
        {
            m_loadedDiscountBanner.DeRegisterLoadAsTexture();
            m_loadedDiscountBanner = null;
        }
    }

    void OnDestroy() {
        // Releases the textures and unhooks both handlers, so the popup manager singleton no
        // longer calls Refresh on this destroyed button.
        ClearLoadedTextures();
        m_uiItem.OnClick -= HandlePurchaseButtonClicked;
        UIPopupManager.Instance.PopupWasDismissed -= HandlePopupWasDismissed;
    }
}
