/*
 * Sells offers through the Amazon in-app purchasing v2 service on Android builds whose BuildConfig
 * selects the Amazon store. Awake registers four response listeners and asks for user data. Setup
 * keeps the offers that have an Amazon product ID and requests product data for them, and
 * OnGotProductData turns the SKUs that come back into m_validOffers. One purchase runs at a time:
 * DoPurchase sets m_currentlyPurchasing and sends the SKU, and OnGotPurchaseResponse reports the
 * outcome and clears it. Each response that carries user data refreshes the user ID and currency,
 * and purchases need both to be set.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using com.amazon.device.iap.cpt;

namespace ZalviZo
{
    public class IAPOfferProvider_Amazon : IAPOfferProvider
    {
		#region Public Methods

        /// <summary>
        /// Awake and OnApplicationPause check this before touching m_iapService, which stays null
        /// on any other platform or store.
        /// </summary>
        public override bool IsSupportedForCurrentPlatform()
        {
            return Application.platform == RuntimePlatform.Android && 
				(BuildConfig.Instance.GetAndroidAppStore() == BuildConfig.AndroidAppStore.Amazon);
        }

        public override List<IAPOfferType> GetAllProducts()
        {
            // Stays null until the first product data response arrives, so callers can receive
            // null here.
            return m_validOffers;
        }
        
        /// <summary>
        /// m_validOffers is only created in OnGotProductData, so a lookup before product data has
        /// arrived would run Find on a null list.
        /// </summary>
        public override IAPOfferType OfferForProductID(string productId)
        {
            return m_validOffers.Find(delegate(IAPOfferType ot)
            { 
                return ot.AmazonProductID == productId;
            });
        }

        /// <summary>
        /// Needs validated offers, a user ID and a known marketplace; the last two are the same
        /// test as IsReady.
        /// </summary>
        public override bool HasItems()
        { 
            return m_validOffers != null && m_validOffers.Count > 0 &&
				!string.IsNullOrEmpty(m_userId) && !string.IsNullOrEmpty(m_marketplace);
        }

        /// <summary>
        /// Non-null from the moment DoPurchase sends a request until OnGotPurchaseResponse handles
        /// its reply.
        /// </summary>
        public override bool IsProcessingPurchase()
        { 
            return m_currentlyPurchasing != null;
        }

        /// <summary>
        /// Returns the currency code worked out in UpdateUserData, not the marketplace country, and
        /// is null before any user data arrives.
        /// </summary>
        public override string GetMainCurrencyType()
        {
            return m_marketplace;
        }

        /// <summary>
        /// Returns without doing anything while another purchase is pending or user data is
        /// missing. Looking the offer up again in the valid list stores the instance that carries
        /// AmazonProductData; if its SKU did not validate, m_currentlyPurchasing stays null and no
        /// request is sent.
        /// </summary>
        public override void DoPurchase(IAPOfferType offer)
        {
            if (m_currentlyPurchasing == null && IsReady())
            {
                m_currentlyPurchasing = OfferForProductID(offer.AmazonProductID);
                if (m_currentlyPurchasing != null)
                {
                    SkuInput input = new SkuInput();
                    input.Sku = m_currentlyPurchasing.AmazonProductID;
                    m_iapService.Purchase(input);
                }
            }
        }

        /// <summary>
        /// Each call rebuilds the candidate list, and a null or empty list leaves the previous
        /// candidates in place. Offers without an Amazon product ID are dropped, and the reply is
        /// handled asynchronously by OnGotProductData.
        /// </summary>
        public override void Setup(List<IAPOfferType> withOffers)
        {
            DebugLog.Log("[IAPOfferProvider] Called Setup");
            if (withOffers != null && withOffers.Count > 0)
            {
                DebugLog.Log("[IAPOfferProvider] Listing Candidate Offers:");
                m_candidateOffers = new List<IAPOfferType>();

                List<string> validSkus = new List<string>();
                foreach (IAPOfferType offerType in withOffers)
                {
                    if (!string.IsNullOrEmpty(offerType.AmazonProductID))
                    {
                        DebugLog.Log("[IAPOfferProvider] " + offerType.AmazonProductID);
                        m_candidateOffers.Add(offerType);
                        validSkus.Add(offerType.AmazonProductID);
                    }
                }
                SkusInput skuInput = new SkusInput();
                skuInput.Skus = validSkus;
                // The call only returns a request handle, and the ID is used only for logging.
                RequestOutput requestOutput = m_iapService.GetProductData(skuInput);
                DebugLog.Log("[IAPOfferProvider] Making GetProductData Request. Id: " + requestOutput.RequestId);
            }
        }
		#endregion

		#region Private Members

        /// <summary>
        /// The same user-data test as in HasItems, without the offer check, so a purchase can start
        /// before HasItems would report true.
        /// </summary>
        private bool IsReady()
        {
            return !string.IsNullOrEmpty(m_userId) && !string.IsNullOrEmpty(m_marketplace);
        }
        
        /// <summary>
        /// The listeners are registered before GetUserData so that its reply has a handler when it
        /// arrives.
        /// </summary>
        private void Awake()
        {
            if (IsSupportedForCurrentPlatform())
            {
                m_iapService = AmazonIapV2Impl.Instance;
                m_iapService.AddGetPurchaseUpdatesResponseListener(OnGotPurchaseUpdateResponse);
                m_iapService.AddGetUserDataResponseListener(OnGotUserData);
                m_iapService.AddPurchaseResponseListener(OnGotPurchaseResponse);
                m_iapService.AddGetProductDataResponseListener(OnGotProductData);

                //get our initial UserData
                m_iapService.GetUserData();
            }

        }

        /// <summary>
        /// On resume this refreshes user data and asks for purchase updates without a reset, then
        /// asks for product data again. If Setup has never run, m_candidateOffers is null and Setup
        /// makes no request.
        /// </summary>
        private void OnApplicationPause(bool paused)
        {   
            if (!paused && IsSupportedForCurrentPlatform())
            {     
                m_iapService.GetUserData();
                ResetInput resetInput = new ResetInput();
                resetInput.Reset = false;                            
                m_iapService.GetPurchaseUpdates(resetInput);

                Setup(m_candidateOffers);
            }
        }
        
        /// <summary>
        /// Replaces m_validOffers with a new list, keeping candidate order, and writes the
        /// ProductData onto the same offer objects the caller passed to Setup. The status is only
        /// logged: whatever the status, the offers kept are the ones found in ProductDataMap.
        /// </summary>
        private void OnGotProductData(GetProductDataResponse gpdr)
        {
            DebugLog.Log("[IAPOfferProvider] GotProductDataResponse: " + gpdr.Status);
            m_validOffers = new List<IAPOfferType>();
            foreach (IAPOfferType offer in m_candidateOffers)
            {
                ProductData pd = null;
                if (gpdr.ProductDataMap.TryGetValue(offer.AmazonProductID, out pd))
                {
                    DebugLog.Log("[IAPOfferProvider] Found Valid Product with SKU: " + offer.AmazonProductID);
                    offer.AmazonProductData =  pd;
                    m_validOffers.Add(offer);
                }
                else
                { 
                    DebugLog.Log("[IAPOfferProvider] Could not find Valid Product for SKU: " + offer.AmazonProductID);
                }
            }
        }
        
        /// <summary>
        /// A response with a receipt counts as success. A response without one counts as failure,
        /// with the whole response as JSON as the reason. A response that arrives with no purchase
        /// pending is only logged.
        /// </summary>
        private void OnGotPurchaseResponse(PurchaseResponse pr)
        {
            DebugLog.Log("[IAPOfferProvider] Got a Purchase Response (" + (m_currentlyPurchasing != null ? m_currentlyPurchasing.AmazonProductID : "<UNKNOWN>") + ")!");
            DebugLog.Log("pr.Status: " + pr.Status);
            DebugLog.Log("pr.AmazonUserData: " + pr.AmazonUserData);
            DebugLog.Log("pr.PurchaseReceipt: " + pr.PurchaseReceipt);
            if (pr.PurchaseReceipt != null)
            {
                DebugLog.Log("pr.PurchaseReceipt.ReceiptId: " + pr.PurchaseReceipt.ReceiptId);
                DebugLog.Log("pr.PurchaseReceipt.Sku: " + pr.PurchaseReceipt.Sku);
                DebugLog.Log("pr.PurchaseReceipt.ProductType: " + pr.PurchaseReceipt.ProductType);
            }

            if (m_currentlyPurchasing != null)
            {
                // User data is refreshed from the purchase response before the outcome is
                // reported.
                UpdateUserData(pr.AmazonUserData);
                if (pr.PurchaseReceipt != null)
                {
                    IAPReceiptData receiptData = new IAPReceiptData(pr);
                    HandlePurchaseSuccess(m_currentlyPurchasing, receiptData);

                }
                else
                {
                    Dictionary<string, object> data = new Dictionary<string, object>();
                    data.Add("reason", pr.ToJson());
                    HandlePurchaseFailure(m_currentlyPurchasing, data);
                }
                // Cleared after both success and failure so that DoPurchase accepts the next
                // purchase.
                m_currentlyPurchasing = null;
            }
            else
            {
                DebugLog.LogError("[IAPOfferProvider] Got a Purchase response with <UNKNOWN> current Purchase.");
            }
        }
        
        private void OnGotUserData(GetUserDataResponse gudr)
        {
            DebugLog.Log("[IAPOfferProvider] GotUserData: " + gudr.Status);
            UpdateUserData(gudr.AmazonUserData);
        }
        
        /// <summary>
        /// Receipts from purchase updates are only logged; nothing is awarded from them here.
        /// </summary>
        private void OnGotPurchaseUpdateResponse(GetPurchaseUpdatesResponse gpur)
        {     
            DebugLog.Log("[IAPOfferProvider] Got Purchase Update: " + gpur.Status);
            UpdateUserData(gpur.AmazonUserData);

            if (gpur.Receipts != null)
            {
                foreach (PurchaseReceipt pr in gpur.Receipts)
                {
                    DebugLog.Log("[IAPOfferProvider] Found Purchase Receipt for SKU: " + pr.Sku + " - Product Type: " + pr.ProductType);
                }
            }
        }
        
        /// <summary>
        /// Maps the marketplace country to a currency code: "FR" becomes "EUR", and an unlisted
        /// value such as "CA" becomes "UNKNOWN". "UNKNOWN" is not empty, so IsReady still passes.
        /// Null user data clears both fields, which blocks purchases until the next response
        /// arrives.
        /// </summary>
        private void UpdateUserData(AmazonUserData userData)
        {
            if (userData != null)
            {
                m_userId = userData.UserId;

                switch (userData.Marketplace)
                {
                    case "US": { m_marketplace = "USD"; break; }
                    case "GB": { m_marketplace = "GBP"; break; }
                    case "DE": { m_marketplace = "EUR"; break; }
                    case "ES": { m_marketplace = "EUR"; break; }
                    case "FR": { m_marketplace = "EUR"; break; }
                    case "IT": { m_marketplace = "EUR"; break; }
                    case "JP": { m_marketplace = "JPY"; break; }
                    default:   { m_marketplace = "UNKNOWN"; break; }
                }
            }
            else
            {
                m_userId = null;
                m_marketplace = null;
            }
            DebugLog.Log("[IAPOfferProvider] UpdateUserData");
            DebugLog.Log("[IAPOfferProvider] UserId: " + (!string.IsNullOrEmpty(m_userId) ? m_userId : "None"));
            DebugLog.Log("[IAPOfferProvider] Marketplace: " + (!string.IsNullOrEmpty(m_marketplace) ? m_marketplace : "None"));
        }
        #endregion

        #region Private Variables
        //Services
        private IAmazonIapV2 m_iapService;
        /// <summary>
        /// Offers with an Amazon product ID from the last non-empty Setup call; OnApplicationPause
        /// reuses them.
        /// </summary>
        private List<IAPOfferType> m_candidateOffers;
        /// <summary>
        /// The candidates confirmed by the latest product data response.
        /// </summary>
        private List<IAPOfferType> m_validOffers;

        /// <summary>
        /// Also acts as the in-progress flag for IsProcessingPurchase and the guard in DoPurchase.
        /// </summary>
        private IAPOfferType m_currentlyPurchasing;
        private List<PurchaseReceipt> m_pendingTransactions; 
        //User Data
        private string m_userId;
        /// <summary>
        /// Holds a currency code such as "USD", not the country code reported by the service.
        /// </summary>
        private string m_marketplace;
        #endregion
    }
}
