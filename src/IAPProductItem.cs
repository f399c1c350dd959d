/*
 * Drives one purchasable offer tile in the hard-currency popup. Initialise must run first: it
 * stores the offer and popup and fills the name, icon, description lines, optional banner and
 * price. Start hooks the tile's click and the shared purchase events, and OnDestroy unhooks them
 * and releases any downloaded textures. A click starts the purchase and tells the popup. Every
 * tile receives every purchase result, and each handler forwards it to the popup only when the
 * result's offer is this tile's offer.
 */
using UnityEngine;
using ZalviZo;

public class IAPProductItem : MonoBehaviour
{
	[SerializeField]
	GameObject m_receivedMonehPopup = null;

    [SerializeField]
    tk2dTextMesh m_nameLabel = null;

    [SerializeField]
    tk2dUIItem m_uiItem = null;

    [SerializeField]
    tk2dTextMesh m_costLabel = null;

    [SerializeField]
    Renderer m_iconSprite = null;

    [SerializeField]
    tk2dTextMesh m_text01 = null;

    [SerializeField]
    tk2dTextMesh m_text02 = null;

    [SerializeField]
    tk2dTextMesh m_text03 = null;

    [SerializeField]
    GameObject m_bannerHierarchy = null;

    [SerializeField]
    tk2dTextMesh m_bannerText = null;

    [SerializeField]
    Renderer m_bannerSprite = null;

    PotionPopOfferType m_offer = null;

    BuyHardCurrencyPopup m_popup = null;

    /// <summary>
    /// Set through the out parameter when the icon texture is loaded; released in OnDestroy if not
    /// null.
    /// </summary>
    DownloadableAsset m_loadedTexture;

    /// <summary>
    /// Set only when the offer shows a banner; otherwise it stays null and nothing is released for
    /// it.
    /// </summary>
    DownloadableAsset m_loadedBanner;

    public void Initialise(PotionPopOfferType offer, BuyHardCurrencyPopup popup)
    {
        m_popup = popup;

        m_offer = offer;

        m_nameLabel.text = LanguageProvider.Instance.GetNamedTextImmediate(m_offer.OfferText);

        AssetCatalogueUtils.UpdateSpriteWithLoadedTexture(m_iconSprite, offer.IconTextureID, true, out m_loadedTexture );

        // Without strikethrough text, the description goes on the first line and the other two
        // lines are hidden. With strikethrough text, the first line is hidden, the second shows
        // the strikethrough text and the third shows the description. A missing description hides
        // the line it would have used.
        if(string.IsNullOrEmpty(offer.StrikethroughText))
        {
            if(!string.IsNullOrEmpty(offer.Description))
            {
                m_text01.text = LanguageProvider.Instance.GetNamedTextImmediate(offer.Description);
            }
            else
            {
                m_text01.gameObject.SetActive(false);
            }

            m_text02.gameObject.SetActive(false);
            m_text03.gameObject.SetActive(false);
        }
        else
        {
            m_text01.gameObject.SetActive(false);

            m_text02.text = LanguageProvider.Instance.GetNamedTextImmediate(offer.StrikethroughText);

            if(!string.IsNullOrEmpty(offer.Description))
            {
                m_text03.text = LanguageProvider.Instance.GetNamedTextImmediate(offer.Description);
            }
            else
            {
                m_text03.gameObject.SetActive(false);
            }
        }

        if(offer.ShowBanner)
        {
            m_bannerHierarchy.SetActive(true);

            m_bannerText.text = LanguageProvider.Instance.GetNamedTextImmediate(offer.BannerText);

            AssetCatalogueUtils.UpdateSpriteWithLoadedTexture(m_bannerSprite, offer.BannerTextureID, true, out m_loadedBanner);
        }
        else
        {
            m_bannerHierarchy.SetActive(false);
        }

        m_costLabel.text = offer.GetPriceString();
    }

    void Start()
    {
        m_uiItem.OnClick += HandleClick;

        IAPOffers.Instance.OnSuccessfulPurchaseMade += HandleOnSuccessfulPurchaseMade;

        IAPOffers.Instance.OnPurchaseFailure += HandleOnPurchaseFailure;

        IAPOffers.Instance.OnPurchaseCancelled += HandleOnPurchaseCancelled;
    }

    void OnDestroy()
	{
        m_uiItem.OnClick -= HandleClick;

        // The singleton may already be gone during teardown, so the purchase events are unhooked
        // only when it still exists.
        if (IAPOffers.Instance != null)
        {
            IAPOffers.Instance.OnSuccessfulPurchaseMade -= HandleOnSuccessfulPurchaseMade;

            IAPOffers.Instance.OnPurchaseFailure -= HandleOnPurchaseFailure;

            IAPOffers.Instance.OnPurchaseCancelled -= HandleOnPurchaseCancelled;
        }

        if(m_loadedTexture != null)
        {
            m_loadedTexture.DeRegisterLoadAsTexture();
        }

        if(m_loadedBanner != null)
        {
            m_loadedBanner.DeRegisterLoadAsTexture();
        }
	}

    void HandleClick()
    {
        IAPOffers.Instance.PurchaseItem(m_offer);

        m_popup.HandlePurchaseStarted();
    }

    /// <summary>
    /// Compares the result's offer with this tile's offer, so only the matching tile reports
    /// success to the popup.
    /// </summary>
    void HandleOnSuccessfulPurchaseMade(IAPOfferType offerType, IAPReceiptData receiptData)
    {
        if(offerType == m_offer)
        {
            m_popup.HandlePurchaseSuccess();
        }
    }

    void HandleOnPurchaseFailure(IAPOfferType offerType, System.Collections.Generic.Dictionary<string, System.Object> data)
    {
        if(offerType == m_offer)
        {
            m_popup.HandlePurchaseFailed();
        }
    }

    void HandleOnPurchaseCancelled(IAPOfferType offerType, System.Collections.Generic.Dictionary<string, System.Object> data)
    {
        if(offerType == m_offer)
        {
            m_popup.HandlePurchaseCancelled();
        }
    }
}
