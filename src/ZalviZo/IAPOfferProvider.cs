/*
 * Abstract base for platform purchase providers. Subclasses implement setup, purchase, lookup and
 * currency queries, and report outcomes through the protected Handle methods. Each Handle method
 * calls the offer's own handler first and then raises the matching event. A null offer is only
 * logged, with no handler call and no event. By default, restoring only logs a warning and
 * platform support reports false.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace ZalviZo
{
    public abstract class IAPOfferProvider : MonoBehaviour
    {
        public abstract void Setup( List<IAPOfferType> withOffers );
        public abstract void DoPurchase(IAPOfferType offer);
        public abstract IAPOfferType OfferForProductID(string productId);
        public abstract bool HasItems();
        public abstract bool IsProcessingPurchase();
        public abstract string GetMainCurrencyType();
        public abstract List<IAPOfferType> GetAllProducts();

        public event Action<IAPOfferType, IAPReceiptData> OnSuccessfulPurchaseMade; 
        public event Action<IAPOfferType, Dictionary<string, object> > OnPurchaseFailure; 
        public event Action<IAPOfferType, Dictionary<string, object> > OnPurchaseCancelled; 

        public virtual void RestorePurchases()
        {
            DebugLog.LogWarning("[IAPOfferProvider] Restoring InApp Purchases is not currently supported.");
        }

        /// <summary>
        /// Subclasses override this to report support for the current platform.
        /// </summary>
        public virtual bool IsSupportedForCurrentPlatform()
        {
            return false;
        }

        protected void HandlePurchaseSuccess(IAPOfferType offer, IAPReceiptData receiptData )
        {
            if ( offer != null )
            {
                DebugLog.Log( "[IAPOffers] Purchase Successful!" );
                // The offer's handler runs before OnSuccessfulPurchaseMade listeners are called.
                offer.PurchaseSuccessHandler( receiptData );

                if( OnSuccessfulPurchaseMade != null )
                {
                    OnSuccessfulPurchaseMade(offer, receiptData);
                }
            }
            else
            {
                DebugLog.LogError("[IAPOfferProvider] A Purchase succeeded for an <UNKNONW> Product! Cannot award Product..");
            }
        }

        protected void HandlePurchaseFailure(IAPOfferType offer, Dictionary<string, object> data)
        {
            object reason;

            // data must be non-null. A missing "reason" leaves reason null, which logs as an empty
            // string, such as "Purchase Failed! ".
            data.TryGetValue( "reason", out reason );

            if ( offer != null )
            {
                DebugLog.Log( "[IAPOffers] Purchase Failed! " + reason );
                offer.PurchaseFailureHandler();

                if( OnPurchaseFailure != null )
                {
                    OnPurchaseFailure( offer, data );
                }
            }
            else
            {
                DebugLog.LogWarning("[IAPOfferProvider] A Purchase failed for an <UNKNOWN> Product("+reason+")!");
            }
        }

        protected void HandlePurchaseCancelled(IAPOfferType offer, Dictionary<string, object> data)
        {
            object reason;

            // Same as the failure path: data must be non-null, and a missing "reason" prints as
            // empty.
            data.TryGetValue( "reason", out reason );

            if ( offer != null )
            {
                DebugLog.Log( "[IAPOffers] Purchase Cancelled! " + reason );
                offer.PurchaseCancelledHandler();

                if( OnPurchaseCancelled != null )
                {
                    OnPurchaseCancelled( offer, data );
                }
            }
            else
            {
                DebugLog.LogWarning("[IAPOfferProvider] A Purchase was canceled for an <UNKNOWN> Product("+reason+")!");
            }
        }
    }
}
