using System.Collections.Generic;
using UnityEngine;
using ZalviZo;

/// <summary>
/// The gem shop popup: one IAPProductItem row per gem pack the store lists and the player is
/// eligible for. A row tells the popup when its purchase starts and how it ends. The popup closes
/// itself on the result, and its public state tells the purchase sequence what happened and what
/// comes next: after a failed or cancelled store purchase, the message HandleInAppPurchasePopup
/// queues; after the player closes it, the offer of an ad for gems when one is ready.
/// </summary>
public class BuyHardCurrencyPopup : UIPopUp
{
    /// <summary>A row prefab holding an IAPProductItem.</summary>
    [SerializeField]
    private GameObject m_productItemPrefab = null;

    [SerializeField]
    private LayoutGrid m_productLayoutGrid = null;

    [SerializeField]
    private tk2dUIItem m_closeButton = null;

    /// <summary>Shown when the popup was opened because the player needs more gems.</summary>
    [SerializeField]
    private GameObject m_needMoreGemsHierarchy = null;

    [SerializeField]
    private CostLabelDisplayController m_gemsNeededDisplay = null;

    /// <summary>Offered when the player closes the popup without buying, if an ad is ready.</summary>
    [SerializeField]
    private GameObject m_watchAdForGemsPopup = null;

    [SerializeField]
    private int m_adZoneIndex = 0;

    private bool m_purchaseInProgress;

    public bool TransactionSuccessful { get; private set; }

    /// <summary>
    /// True once the popup has closed without a purchase: the store failed or cancelled it, or the
    /// player closed the popup.
    /// </summary>
    public bool TransactionFailedOrCancelled { get; private set; }

    /// <summary>The watch-ad-for-gems popup is shown next.</summary>
    public bool WillShowAdOnClose { get; private set; }

    /// <summary>A message about the failed or cancelled purchase is shown next.</summary>
    public bool WillShowCancelledOrFailedMessageOnClose { get; private set; }

    public override void SetupPopup(UIPopupData data)
    {
        base.SetupPopup(data);
        m_closeButton.OnClick += HandleCloseButtonClicked;
        OnPopupDismissed += HandleDismissed;
    }

    /// <summary>
    /// Fills the popup. amountNeeded is the gems the player is short of, shown when
    /// showNeedMoreGemsMessage is set.
    /// </summary>
    public void Setup(float amountNeeded, bool showNeedMoreGemsMessage)
    {
        m_needMoreGemsHierarchy.SetActive(showNeedMoreGemsMessage);
        if (showNeedMoreGemsMessage)
        {
            m_gemsNeededDisplay.ShowCost(Mathf.CeilToInt(amountNeeded), PurchaseCurrency.HardCurrency);
        }

        Dictionary<PotionPopOfferType, int> offersShown = new Dictionary<PotionPopOfferType, int>();
        foreach (IAPOfferType offer in Singleton<IAPOffers>.Instance.GetAllProducts())
        {
            PotionPopOfferType gemPack = offer as PotionPopOfferType;
            if (gemPack != null && gemPack.PurchaseType == PotionPopOfferType.PurchaseTypes.HardCurrencyPurchase && gemPack.IsEligible())
            {
                GameObject row = SpawningHelpers.InstantiateUnderWithIdentityTransforms(m_productItemPrefab, m_productLayoutGrid.transform);
                row.GetComponent<IAPProductItem>().Initialise(gemPack, this);
                offersShown.Add(gemPack, gemPack.CurrencyAmountConclusion.GetValue());
            }
        }
        m_productLayoutGrid.RepositionChildren();

        Singleton<AmplitudeAnalytics>.Instance.ShowBuyHardCurrencyPopup(offersShown);
    }

    /// <summary>
    /// A row's purchase has been asked of the store: the popup takes no presses until the result.
    /// The store may already have answered, and then there is nothing to wait for.
    /// </summary>
    public void HandlePurchaseStarted()
    {
        if (!TransactionSuccessful && !TransactionFailedOrCancelled)
        {
            m_purchaseInProgress = true;
            LockInput(true);
        }
    }

    /// <summary>
    /// The gems are already awarded (by the offer), and the received-currency popup is queued to
    /// follow this one.
    /// </summary>
    public void HandlePurchaseSuccess()
    {
        TransactionSuccessful = true;
        Close();
    }

    public void HandlePurchaseFailed()
    {
        HandlePurchaseFailedOrCancelled();
    }

    public void HandlePurchaseCancelled()
    {
        HandlePurchaseFailedOrCancelled();
    }

    private void HandlePurchaseFailedOrCancelled()
    {
        TransactionFailedOrCancelled = true;
        WillShowCancelledOrFailedMessageOnClose = FindObjectOfType<HandleInAppPurchasePopup>() != null;
        Close();
    }

    private void HandleCloseButtonClicked()
    {
        if (m_purchaseInProgress || TransactionSuccessful || TransactionFailedOrCancelled)
        {
            return;
        }

        TransactionFailedOrCancelled = true;
        WillShowAdOnClose = m_watchAdForGemsPopup != null
            && Singleton<AdManager>.Instance != null
            && Singleton<AdManager>.Instance.GetIsIncentivisedVideoAvailable(m_adZoneIndex);
        if (WillShowAdOnClose)
        {
            Singleton<UIPopupManager>.Instance.AddPopupToFrontOfQueue(m_watchAdForGemsPopup);
        }
        Close();
    }

    private void Close()
    {
        if (m_purchaseInProgress)
        {
            m_purchaseInProgress = false;
            LockInput(false);
        }
        DismissPopup();
    }

    /// <summary>
    /// Closed some other way (e.g. by code dismissing the current popup): that counts as cancelled,
    /// with nothing shown next.
    /// </summary>
    private void HandleDismissed(UIPopUp popup)
    {
        if (!TransactionSuccessful)
        {
            TransactionFailedOrCancelled = true;
        }
    }
}
