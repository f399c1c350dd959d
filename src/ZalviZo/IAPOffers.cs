using System;
using System.Collections.Generic;

namespace ZalviZo
{
    /// <summary>
    /// The game's one door to real-money purchases. The store back-ends (IAPOfferProvider
    /// components) sit on this object or under it; the first one that supports the platform the
    /// game runs on is used, and its purchase results are passed on through this object's events.
    /// Purchases the store cannot take are answered at once as failed, so every purchase request
    /// gets exactly one result.
    /// </summary>
    public class IAPOffers : Singleton<IAPOffers>
    {
        private const string s_unknownCurrencyType = "UNKNOWN";

        private IAPOfferProvider m_provider;
        private bool m_providerChosen;

        public event Action<IAPOfferType, IAPReceiptData> OnSuccessfulPurchaseMade;
        public event Action<IAPOfferType, Dictionary<string, object>> OnPurchaseFailure;
        public event Action<IAPOfferType, Dictionary<string, object>> OnPurchaseCancelled;

        /// <summary>
        /// True once the store has listed at least one of the offers, so there is something to buy.
        /// </summary>
        public bool HasItems
        {
            get
            {
                IAPOfferProvider provider = GetProvider();
                return provider != null && provider.HasItems();
            }
        }

        /// <summary>
        /// The code of the currency the store prices in (e.g. "USD"), or "UNKNOWN".
        /// </summary>
        public string MainCurrencyType
        {
            get
            {
                IAPOfferProvider provider = GetProvider();
                string currencyType = provider != null ? provider.GetMainCurrencyType() : null;
                return string.IsNullOrEmpty(currencyType) ? s_unknownCurrencyType : currencyType;
            }
        }

        /// <summary>
        /// Hands the app data's offers to the store, which then looks up which of them it sells.
        /// </summary>
        public void SetUpFromJson(List<IAPOfferType> offers)
        {
            IAPOfferProvider provider = GetProvider();
            if (provider != null)
            {
                DebugLog.Log("[IAPOffers] Setting up " + offers.Count + " offers with " + provider.GetType().Name);
                provider.Setup(offers);
            }
            else
            {
                DebugLog.LogWarning("[IAPOffers] No store supports this platform; the " + offers.Count + " offers cannot be bought.");
            }
        }

        /// <summary>
        /// The offers the store has listed; empty until it has answered.
        /// </summary>
        public List<IAPOfferType> GetAllProducts()
        {
            List<IAPOfferType> products = HasItems ? m_provider.GetAllProducts() : null;
            return products != null ? products : new List<IAPOfferType>();
        }

        /// <summary>
        /// The listed offer with this id in the store in use, or null.
        /// </summary>
        public IAPOfferType OfferForProductID(string productId)
        {
            if (!HasItems)
            {
                return null;
            }
            return m_provider.OfferForProductID(productId);
        }

        /// <summary>
        /// Starts buying the offer. The result comes through the events, possibly before this
        /// returns.
        /// </summary>
        public void PurchaseItem(IAPOfferType offer)
        {
            if (offer == null)
            {
                DebugLog.LogError("[IAPOffers] PurchaseItem was asked to buy no offer.");
                return;
            }

            IAPOfferProvider provider = GetProvider();
            string failureReason = null;
            if (provider == null)
            {
                failureReason = "No store supports this platform.";
            }
            else if (!provider.HasItems())
            {
                failureReason = "The store has listed no products.";
            }
            else if (provider.IsProcessingPurchase())
            {
                failureReason = "Another purchase is still in progress.";
            }
            else if (!provider.GetAllProducts().Contains(offer))
            {
                failureReason = "The store does not list this product.";
            }

            if (failureReason == null)
            {
                provider.DoPurchase(offer);
            }
            else
            {
                DebugLog.LogWarning("[IAPOffers] Purchase not started: " + failureReason);
                Dictionary<string, object> data = new Dictionary<string, object>();
                data.Add("reason", failureReason);
                offer.PurchaseFailureHandler();
                HandlePurchaseFailure(offer, data);
            }
        }

        private IAPOfferProvider GetProvider()
        {
            if (!m_providerChosen)
            {
                m_providerChosen = true;
                foreach (IAPOfferProvider provider in GetComponentsInChildren<IAPOfferProvider>(true))
                {
                    if (provider.IsSupportedForCurrentPlatform())
                    {
                        m_provider = provider;
                        break;
                    }
                }

                if (m_provider != null)
                {
                    DebugLog.Log("[IAPOffers] Using store " + m_provider.GetType().Name);
                    m_provider.OnSuccessfulPurchaseMade += HandleSuccessfulPurchaseMade;
                    m_provider.OnPurchaseFailure += HandlePurchaseFailure;
                    m_provider.OnPurchaseCancelled += HandlePurchaseCancelled;
                }
            }
            return m_provider;
        }

        private void HandleSuccessfulPurchaseMade(IAPOfferType offer, IAPReceiptData receiptData)
        {
            if (OnSuccessfulPurchaseMade != null)
            {
                OnSuccessfulPurchaseMade(offer, receiptData);
            }
        }

        private void HandlePurchaseFailure(IAPOfferType offer, Dictionary<string, object> data)
        {
            if (OnPurchaseFailure != null)
            {
                OnPurchaseFailure(offer, data);
            }
        }

        private void HandlePurchaseCancelled(IAPOfferType offer, Dictionary<string, object> data)
        {
            if (OnPurchaseCancelled != null)
            {
                OnPurchaseCancelled(offer, data);
            }
        }

        private void OnDestroy()
        {
            if (m_provider != null)
            {
                m_provider.OnSuccessfulPurchaseMade -= HandleSuccessfulPurchaseMade;
                m_provider.OnPurchaseFailure -= HandlePurchaseFailure;
                m_provider.OnPurchaseCancelled -= HandlePurchaseCancelled;
            }
        }
    }
}
