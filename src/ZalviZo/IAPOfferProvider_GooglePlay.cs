/*
 * Sells offers through a Google Play billing plugin on Android builds whose BuildConfig selects
 * Google Play or SamsungApps. Start subscribes to the billing events and calls init: support sets
 * m_initialised, while no support retries init after m_retryDelay. Setup keeps the offers that
 * have an Android ID and queries the inventory, or schedules a retry if billing is not ready yet.
 * Each successful query first consumes owned candidates one at a time, then rebuilds m_validOffers
 * with SKU info. m_purchaseInProgess tracks the current purchase. Consumables are consumed before
 * success is reported, and failed purchases, failed queries and resumes schedule a delayed query.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

namespace ZalviZo
{
    public class IAPOfferProvider_GooglePlay : IAPOfferProvider
    {
        #region Inspector Variables
        /// <summary>
        /// Key passed to GoogleIAB.init on start and on each init retry.
        /// </summary>
        [SerializeField] private string m_androidKey;
        /// <summary>
        /// Seconds to wait before retrying init or an inventory query.
        /// </summary>
        [SerializeField] private float m_retryDelay = 5.0f;
        #endregion

        #region Public Methods
        public override bool IsSupportedForCurrentPlatform()
        {
            return Application.platform == RuntimePlatform.Android && 
                (BuildConfig.Instance.GetAndroidAppStore() == BuildConfig.AndroidAppStore.GooglePlay || 
				 BuildConfig.Instance.GetAndroidAppStore() == BuildConfig.AndroidAppStore.SamsungApps);
        }

        public override bool HasItems()
        { 
            return m_validOffers != null && m_validOffers.Count > 0;
        }

        public override bool IsProcessingPurchase()
        { 
            return m_purchaseInProgess != null;
        }

        public override string GetMainCurrencyType()
        {
            return m_mainCurrencyType;
        }

        public override List<IAPOfferType> GetAllProducts()
        {
            return m_validOffers;
        }

        public override void Setup(List<IAPOfferType> withOffers)
        {
            // StopAllCoroutines cancels pending retries and any inventory processing still running
            // on this component. While a purchase is in progress nothing is queried, and the retry
            // chain that called this ends here.
            StopAllCoroutines();
            if (withOffers != null && withOffers.Count > 0 && !IsProcessingPurchase())
            {
                DebugLog.Log("[IAPOfferProvider] Querying Inventory with Items:");
                m_candidateOffers = new List<IAPOfferType>();

                List<string> validSkus = new List<string>();
                foreach (IAPOfferType offerType in withOffers)
                {
                    if (!string.IsNullOrEmpty(offerType.AndroidProductID))
                    {
                        DebugLog.Log("[IAPOfferProvider] " + offerType.AndroidProductID);
                        m_candidateOffers.Add(offerType);
                        validSkus.Add(offerType.AndroidProductID);
                    }
                }
                // Until billing reports support, the retry coroutine calls Setup again every
                // m_retryDelay seconds.
                if (m_initialised)
                {
                    GoogleIAB.queryInventory(validSkus.ToArray());
                }
                else
                {
                    StartCoroutine(WaitAndRetryProductQuery());
                }
            }
        }
        
        /// <summary>
        /// Does nothing except log a warning while no offers have been validated. The stored offer
        /// is the validated instance matched by Android ID, so it carries AndroidSkuInfo.
        /// </summary>
        public override void DoPurchase(IAPOfferType offer)
        {
            DebugLog.Log("[IAPOfferProvider] DoPurchase: " + offer.AndroidProductID); 
            if (HasItems())
            {
                m_purchaseInProgess = m_validOffers.Find(delegate(IAPOfferType ot)
                { 
                    return ot.AndroidProductID == offer.AndroidProductID;
                });
                
                // A fixed payload string is sent with every purchase.
                const string gpdPayload = "abcdefg";

                GoogleIAB.purchaseProduct(m_purchaseInProgess.AndroidProductID, gpdPayload);
            }
            else
            {
                DebugLog.LogWarning("[IAPOfferProvider] No Valid Offers to Purchase!");
            }
        }
        
        /// <summary>
        /// Returns null before any inventory query has succeeded.
        /// </summary>
        public override IAPOfferType OfferForProductID(string productId)
        {
            if (HasItems())
            {
                return m_validOffers.Find(delegate(IAPOfferType ot)
                { 
                    return ot.AndroidProductID == productId;
                });
            }
            
            return null;
        }
        #endregion

        #region Unity Methods
        private void Start()
        {            
            if (IsSupportedForCurrentPlatform())
            {
                // Marks billing as ready so that the next Setup, usually from
                // WaitAndRetryProductQuery, queries the inventory.
                GoogleIABManager.billingSupportedEvent += delegate()
                { 
                    DebugLog.Log("[IAPOfferProvider] Billing Supported!");
                    m_initialised = true;
                };
                
                // Init is retried after m_retryDelay, with no limit on how many times.
                GoogleIABManager.billingNotSupportedEvent += delegate(string message)
                { 
                    DebugLog.Log("[IAPOfferProvider] Billing not supported: " + message + ". Retrying in " + m_retryDelay + " seconds...");
                    StartCoroutine(WaitAndRetryInit());
                };
                
                // A consumable is consumed first, and success is reported from the consume
                // handler. A non-consumable is reported as a success here straight away.
                GoogleIABManager.purchaseSucceededEvent += delegate(GooglePurchase purchaseInfo)
                {        
                    if (m_purchaseInProgess != null)
                    {
                        //We need to consume consumable items
                        if (m_purchaseInProgess.isConsumable)
                        {
                            DebugLog.Log("[IAPOfferProvider] Attempting to Consume: " + m_purchaseInProgess.AndroidProductID);
                            GoogleIAB.consumeProduct(m_purchaseInProgess.AndroidProductID);
                        }
                        else
                        {
                            IAPReceiptData receiptData = new IAPReceiptData(purchaseInfo);
                            HandlePurchaseSuccess(m_purchaseInProgess, receiptData);
                            m_purchaseInProgess = null;
                        }
                    }
                    else
                    {
                        DebugLog.LogError("[IAPOfferProvider] GoogleIABManager.purchaseSucceededEvent - m_purchaseInProgress is null!");
                    }
                };
                
                // Failure is reported with the plugin's message even when no purchase is pending,
                // then the pending offer is cleared and a delayed inventory query is scheduled.
                GoogleIABManager.purchaseFailedEvent += delegate(string message)
                {
                    Dictionary<string, object> d = new Dictionary<string, object>();
                    d.Add("reason", message);
                    HandlePurchaseFailure(m_purchaseInProgess, d);
                    m_purchaseInProgess = null;

                    //Do another query for items (We shouldn't really need to do this but there is some weird timing thing with brand new android users)
                    StartCoroutine(WaitAndRetryProductQuery());
                };
                
                // Completes a consumable purchase, and also completes the consumes started by
                // OnProductInventoryReceiptSuccess. Clearing m_purchaseInProgess here ends that
                // coroutine's wait.
                GoogleIABManager.consumePurchaseSucceededEvent += delegate(GooglePurchase purchaseInfo)
                {                    
                    if (m_purchaseInProgess != null)
                    {
                        DebugLog.Log("[IAPOfferProvider] Consumed: " + m_purchaseInProgess.AndroidProductID);
                        IAPReceiptData receiptData = new IAPReceiptData(purchaseInfo);
                        HandlePurchaseSuccess(m_purchaseInProgess, receiptData);
                        m_purchaseInProgess = null;
                    }
                    else
                    {
                        DebugLog.LogError("[IAPOfferProvider] Attempting to consume an <UNKNOWN> Product! Cannot Award Player with Product..");
                    }
                };
                
                GoogleIABManager.consumePurchaseFailedEvent += delegate(string reason)
                {      
                    if (m_purchaseInProgess != null)
                    {
                        DebugLog.Log("[IAPOfferProvider] Failed to Consume: " + m_purchaseInProgess.AndroidProductID + "(" + reason + "). Retrying..");
                        // Retries the consume at once, with no delay or limit, so the pending
                        // offer stays set until a consume succeeds.
                        GoogleIAB.consumeProduct(m_purchaseInProgess.AndroidProductID);
                    }
                    else
                    {
                        DebugLog.LogWarning("[IAPOfferProvider] Failed to Consume an <UNKNOWN> Product(" + reason + ")...");

                        //Do another query for items (We shouldn't really need to do this but there is some weird timing thing with brand new android users)
                        StartCoroutine(WaitAndRetryProductQuery());
                    }
                };
                
                GoogleIABManager.queryInventoryFailedEvent += delegate(string obj)
                { 
                    //Do another query for items (We shouldn't really need to do this but there is some weird timing thing with brand new android users)
                    StartCoroutine(WaitAndRetryProductQuery());
                };
                
                // Inventory results are handled in a coroutine because leftover purchases are
                // consumed one after another.
                GoogleIABManager.queryInventorySucceededEvent += delegate(List<GooglePurchase> existingPurchases, List<GoogleSkuInfo> validSkuInfo)
                { 
                    StartCoroutine(OnProductInventoryReceiptSuccess(existingPurchases, validSkuInfo));
                };
                
                // Init is called only after every handler is attached, so the first billing event
                // has a handler.
                GoogleIAB.init(m_androidKey);
            }
        }

        /// <summary>
        /// On resume this schedules a fresh inventory query after m_retryDelay.
        /// </summary>
        private void OnApplicationPause(bool paused)
        {   
            if (!paused && IsSupportedForCurrentPlatform())
            {     
                //Do another query for items (We shouldn't really need to do this but there is some weird timing thing with brand new android users)
                StartCoroutine(WaitAndRetryProductQuery());
            }
        }


        
        /// <summary>
        /// Each owned product that matches a candidate is consumed in turn. The coroutine waits
        /// until the consume success handler clears m_purchaseInProgess, and that handler also
        /// reports the purchase as a success. Then m_validOffers is rebuilt: with candidates A, B
        /// and C and SKU info for A and C only, it becomes [A, C], each with AndroidSkuInfo set.
        /// </summary>
        private IEnumerator OnProductInventoryReceiptSuccess(List<GooglePurchase> existingPurchases, List<GoogleSkuInfo> validSkuInfo)
        {
            //Check for consumables in case purchase was interrupted somehow.
            foreach (GooglePurchase gpItem in existingPurchases)
            {
                // Owned products that match no candidate are only logged and left unconsumed.
                IAPOfferType offerBeingConsumed = m_candidateOffers.Find(ot => ot.AndroidProductID == gpItem.productId);
                if (offerBeingConsumed != null)
                {
                    DebugLog.Log("[IAPOfferProvider] Attempting to consume '" + gpItem.productId + "'...");
                    m_purchaseInProgess = offerBeingConsumed;
                    GoogleIAB.consumeProduct(gpItem.productId);

                    while (m_purchaseInProgess != null)
                    {
                        yield return null;
                    }
                    DebugLog.Log("[IAPOfferProvider] Consuming '" + gpItem.productId + "' completed!");
                }
                else
                {
                    DebugLog.Log("[IAPOfferProvider] Couldn't find matching IAPOfferType for existing GooglePurchase item: " + gpItem.productId);
                }
            }

            //Now update the SkuInfo for IAPOfferTypes g
            DebugLog.Log("[IAPOfferProvider] OnProductInventorySuccess: " + validSkuInfo.Count + " items.");
            // A new list is built, so HasItems stays true from the old list until this point.
            m_validOffers = new List<IAPOfferType>();
            foreach (IAPOfferType ot in m_candidateOffers)
            {
                GoogleSkuInfo matchingInfo = validSkuInfo.Find(sku => sku.productId == ot.AndroidProductID);
                if (matchingInfo != null)
                {
                    DebugLog.Log("[IAPOfferProvider] " + ot.AndroidProductID + " exists :)!");
                    ot.AndroidSkuInfo = matchingInfo;
                    m_validOffers.Add(ot);
                }
                else
                {
                    DebugLog.Log("[IAPOfferProvider] " + ot.AndroidProductID + " DOES NOT EXIST!");
                }
            }

            DebugLog.Log("[IAPOfferProvider] OnProductInventorySuccess Complete!");
        }

        /// <summary>
        /// Repeats Setup with the stored candidates. When Setup has never had offers,
        /// m_candidateOffers is null and nothing happens.
        /// </summary>
        private IEnumerator WaitAndRetryProductQuery()
        {
            yield return new WaitForSeconds(m_retryDelay);
            Setup(m_candidateOffers);
        }

        /// <summary>
        /// Called from the no-support handler, so init is retried for as long as billing reports no
        /// support.
        /// </summary>
        private IEnumerator WaitAndRetryInit()
        {
            yield return new WaitForSeconds(m_retryDelay);
            GoogleIAB.init(m_androidKey);
        }
        #endregion

        #region Object Variables
        /// <summary>
        /// Offers with an Android ID from the last accepted Setup call; the retries reuse them.
        /// </summary>
        private List<IAPOfferType> m_candidateOffers;
        private List<IAPOfferType> m_validOffers;
        /// <summary>
        /// The offer being bought or consumed; it also serves as the wait flag in
        /// OnProductInventoryReceiptSuccess.
        /// </summary>
        private IAPOfferType m_purchaseInProgess;
        /// <summary>
        /// Set only by the billing-supported event; until then Setup schedules retries instead of
        /// queries.
        /// </summary>
        private bool m_initialised = false;
        /// <summary>
        /// Nothing shown here changes it, so GetMainCurrencyType returns "UNKNOWN".
        /// </summary>
        private string m_mainCurrencyType = "UNKNOWN";
        #endregion
    }
}
