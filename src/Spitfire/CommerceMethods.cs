using TorroVel;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Spitfire
{
    /// <summary>
    /// Methods class supporting accounting
    /// </summary>
    public class CommerceMethods : Methods
    {
        /// <summary>
        /// Any product whose name starts with this prefix is treated as a coin pack.
        /// </summary>
        public const string CoinPackPrefix = "word_coins";
        public const string HintProductName = "hint";

        public const string CommerceDetailsStoreKey = "commerceDetails";
        public const string CoinWalletStoreKey = "coinWallet";

        /// <summary>
        /// Currency IDs are compared as strings against currency.ToString() on prices and wallets.
        /// </summary>
        public const string CoinsCurrencyID = "1";
        public const string IAPCurrencyID = "3";

        public static event Action<CommerceWallet> CoinWalletRefreshedEvent;
        public static event Action<CommerceWallet> InkWalletRefreshedEvent;
        public static event Action CommerceDetailsReadEvent;

        private static CommerceProduct hintProduct = null;

        private static IList<CommerceProduct> allProducts = new List<CommerceProduct>();
        private static IList<CommerceProduct> coinProducts = new List<CommerceProduct>();

        private static CommerceWallet coinWallet = null;
        
        // Keep track of request number
        private static int s_checkLatest = 0;

        #region CommerceDetails
        /// <summary>
        /// Gets the commerce product that corresponds to the specified name.
        /// </summary>
        /// <param name="name">name of the product as defined by GAE</param>
        /// <returns>a CommerceProduct object if found; null otherwise</returns>
        public static CommerceProduct GetProductWithName( string name )
        {
            // Linear search with an exact, case-sensitive match, where the first hit wins; returns
            // null until commerce details are loaded.
            foreach ( CommerceProduct p in allProducts )
            {
                if ( p.name.Equals( name ) )
                {
                    return p;
                }
            }

            return null;
        }

        /// <summary>
        /// Helper method to return the commerce product corresponding to a name
        /// In the future multitiered games may have different products defined
        /// inside GAE for different features.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static CommerceProduct GetProductForFeature( string name )
        {
            // Same lookup as GetProductWithName.
            foreach ( CommerceProduct p in allProducts )
            {
                if ( p.name.Equals( name ) )
                {
                    return p;
                }
            }

            return null;
        }

        /// <summary>
        /// Get all coin products.
        /// </summary>
        public static IList<CommerceProduct> GetCoinsProducts
        {
            get
            {
                // Returns the live list, which is cleared and refilled every time commerce details
                // are handled.
                return coinProducts;
            }
        }
        
        #endregion

        /// <summary>
        /// Initialize the CommerceMethods class and listening to game events for sync with simple methods.
        /// </summary>
        public static void Init()
        {
            // Wallet cached from the last session, so a coin count is available before any server
            // response.
            coinWallet = Persistence.Get<CommerceWallet>( CoinWalletStoreKey, null );
            
            // Pull GAE config for product details pricing etc.
            PullCachedCommerceDetails();
            
            // Generic listener to update any wallet amount refreshed to persist as current value.
            QueueExecutor.ListenToRequests( ( Type request, Response response ) =>
            {
                // After any purchase response a fresh coin balance is requested.
                UpdateAvailableCoins();
            }, typeof( RequestPurchase ) );
            
            QueueExecutor.ListenToRequests( OnWalletUpdated, typeof( RequestGetBalance ) );
        }

        public static void InitOnLogin()
        {
             // pull the coinWallet
            UpdateAvailableCoins();
            
            // Check for any settings resets etc.
            PullCachedCommerceDetails();
            // Cached details are applied first and replaced when the server replies; on error the
            // cached catalogue stays in place.
            QueueExecutor.QueueRequest( new RequestCommerceDetails(), ( CommerceDetails commerceDetails, Error error ) =>
            {
                if ( error == null )
                {
                    // set the all products in play
                    HandleAllCommerceProducts( commerceDetails );
                    
                    if ( CommerceDetailsReadEvent != null )
                    {
                        CommerceDetailsReadEvent();
                    }

                    // Stored only after listeners have run.
                    Persistence.Put( CommerceDetailsStoreKey, commerceDetails );
                }
            } );                
        }

        public static void PullCachedCommerceDetails()
        {
            CommerceDetails cachedCommerceDetails = Persistence.Get<CommerceDetails>( CommerceDetailsStoreKey );
            HandleAllCommerceProducts( cachedCommerceDetails );
        }

        private static void HandleAllCommerceProducts ( CommerceDetails commerceDetails )
        {
            // Null, e.g. nothing cached yet, leaves the current lists untouched.
            if ( commerceDetails != null )
            {
                allProducts.Clear();
                coinProducts.Clear ();
                // set the all products in the play
                foreach( CommerceProduct product in commerceDetails.products )
                {
                    // Coin packs are still added to allProducts as well.
                    if ( product.name.StartsWith( CoinPackPrefix ) )
                    {
                        coinProducts.Add( product );
                    }
                    else if ( product.name.Equals( HintProductName ) )
                    {
                        // hintProduct is never cleared, so it keeps the last hint seen if a later
                        // catalogue has none.
                        hintProduct = product;
                    }

                    allProducts.Add( product );
                }
            }
        }

        public static bool CommerceDetailsReceived()
        {
            // An empty catalogue reads the same as details not yet received.
            return allProducts.Count > 0;
        }

        public static void RegisterCoinWalletListener( Action<CommerceWallet> action )
        {
            CoinWalletRefreshedEvent += action;
            if ( coinWallet != null )
            {
                // Raised at once so a late subscriber gets the current wallet; this also notifies
                // every earlier subscriber again.
                CoinWalletRefreshedEvent( coinWallet );
            }
        }

        public static void RegisterCommerceDetailsReadListener( Action action )
        {
            CommerceDetailsReadEvent += action;
            if ( allProducts.Count > 0 )
            {
                // Raised at once when a catalogue is already loaded, and this notifies every
                // subscriber again, not only the new one.
                CommerceDetailsReadEvent();
            }
        }

        private static void OnWalletUpdated( Type request, Response response )
        {
            // Each balance response gets a new sequence number, which UpdateWalletSoon checks
            // after its wait.
            s_checkLatest++;
            if ( QueueExecutor.GetRequestsOut() > 0 )
            {
                // While other requests are still out, the update is deferred by 3 seconds instead
                // of being applied now.
                SpitfireGameObject.Instance.StopCoroutine("UpdateWalletSoon");
                SpitfireGameObject.Instance.StartCoroutine( UpdateWalletSoon ( response, s_checkLatest) );
            }
            else
            {
                SpitfireGameObject.Instance.StopCoroutine("UpdateWalletSoon");
                // The response must be a CommerceWallet or the cast throws, and only the coin
                // currency updates coinWallet.
                CommerceWallet wallet = (CommerceWallet)response;
                if ( wallet.currency.ToString().Equals( CommerceMethods.CoinsCurrencyID ) )
                {
                    // set the wallet
                    coinWallet = wallet;
                    if ( CoinWalletRefreshedEvent != null )
                    {
                        CoinWalletRefreshedEvent ( wallet );
                    }
                    Persistence.Put( CoinWalletStoreKey, coinWallet );
                }
            }
        }

        public static System.Collections.IEnumerator UpdateWalletSoon( Response response, int latest )
        {
            yield return new WaitForSeconds(3);
            // Dropped if a newer balance response arrived during the wait, e.g. latest 4 while
            // s_checkLatest is 5.
            if (s_checkLatest == latest)
            {
                    CommerceWallet wallet = (CommerceWallet)response;
                    if ( wallet.currency.ToString().Equals( CommerceMethods.CoinsCurrencyID ) )
                    {
                        // set the wallet
                        coinWallet = wallet;
                        if ( CoinWalletRefreshedEvent != null )
                        {
                            CoinWalletRefreshedEvent ( wallet );
                        }
                        Persistence.Put( CoinWalletStoreKey, coinWallet );
                    }
            }
        }

        #region Recent
        /// <summary>
        /// Check if the current coin wallet has enough coins to purchase the provided commerce product
        /// </summary>
        /// <param name="product">the product to check for affordability with coins</param>
        /// <returns>true if the product can be afforded with the current wallet; false otherwise</returns>
        public static bool CanAffordProduct( CommerceProduct product, string currency )
        {
            // An IAP price always counts as affordable, and a coin price is compared with
            // AvailableCoins, e.g. 120 coins covers a price of 100; any other case returns false.
            foreach( CommercePrice price in product.prices )
            {
                if ( price.currency.ToString().Equals( currency ) )
                {
                    // if it is your in app purchase just return true since coins should never apply
                    if( price.currency.ToString().Equals( CommerceMethods.IAPCurrencyID ) )
                    {
                        return true;
                    }
                    
                    if ( currency.ToString().Equals( CoinsCurrencyID ) )
                    {
                        return AvailableCoins >= price.amount;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Helper method to return the current number of coins 
        /// but will return 0 if the coin wallet is not YET available
        /// </summary>
        public static long AvailableCoins
        {
            get{ 
            
                if(coinWallet!=null)
                {
                    return coinWallet.amount;
                }
                
                // Returns 0 so that any positive coin price reads as unaffordable until a wallet
                // is loaded.
                return(0);
            }
        }

        /// <summary>
        /// Local update to immediately predict wallet change until server can return a wallet message
        /// pass a negative value for spend requests or a positive value for fund requests
        /// </summary>
        /// <param name="amt"></param>
        public static void LocalPredictCoinChange(int amt)
        {
            // With no wallet loaded the prediction is dropped, not queued.
            if(CoinWalletAvailable())
            {
                // Stored and broadcast at once; coinWallet is replaced by the next balance the
                // server returns.
                coinWallet.amount += amt;
                Persistence.Put( CoinWalletStoreKey, coinWallet );

                if ( CoinWalletRefreshedEvent != null )
                {
                    CoinWalletRefreshedEvent( coinWallet );
                }
            }
        }

        public static void UpdateAvailableCoins()
        {
            // This callback stores coinWallet but raises no event itself.
            QueueExecutor.QueueRequest<CommerceWallet>( new RequestGetBalance(){ currency = CommerceMethods.CoinsCurrencyID }, ( CommerceWallet wallet, Error error ) =>
            {
                if ( error == null )
                {
                    // set the wallet
                    coinWallet = wallet;                
                    Persistence.Put( CoinWalletStoreKey, coinWallet );
                }
            } );
        }

        /// <summary>
        /// Check if the CoinWallet is available.  In the future, this can be expanded out
        /// to check if the user has an account existing or not.  This will also return false
        /// if a network connection is not available.
        /// </summary>
        public static bool CoinWalletAvailable()
        {
            // Only checks that a wallet is loaded, and a wallet restored from local storage counts
            // too.
            return ( coinWallet != null );
        }
        #endregion

        #region Purchase
        /// <summary>
        /// Allow the purchase of any product within the server's commerce details.
        /// </summary>
        /// <param name="product">product to attempt to purchase</param>
        /// <param name="currency">currency can be gleaned from the id of the CommerceCurrency object</param>
        /// <param name="purchaseSuccess">boolean response</param>
        public static void PurchaseProduct( CommerceProduct product, string currency, Action<bool> purchaseSuccess)
        {
            // Success means only that no error came back; the returned User is not inspected.
            QueueExecutor.QueueRequest<User>(  new RequestPurchase() { product = product, currency = currency }, ( User user, Error error ) =>
            {
                bool success = ( error == null );
                purchaseSuccess( success );
            } );
        }
        /// <summary>
        /// This method is setup to send coin purchases that were already verified via IAP transaction.
        /// The caller must implement a connection to your account over IAP and any validation before
        /// sending a request to GAE.
        /// </summary>
        /// <param name="product">product to attempt to purchase</param>
        /// <param name="receipt">payload from the IAP request</param>
        /// <param name="verificationSuccess">boolean response</param>
        /// <param name="extraData">extra informatioln for event logging, if required</param>
        /// <param name="currencyIdentifier">currency used for the in app purchase</param>
        public static void VerifyCoinsInAppPurchase( CommerceProduct product, string receipt, Action<bool> verificationSuccess, Dictionary<string, object> extraData, string currencyIdentifier )
        {
            // Currency is always the IAP ID here, and the store's own currency code goes in
            // purchaseCurrency.
            RequestPurchase request = new RequestPurchase(){ product = product, receipt = receipt, currency = CommerceMethods.IAPCurrencyID, purchaseCurrency = currencyIdentifier };
            // extraData is sent as track vars with the request.
            request.AddTrackVarsFromDictionary( extraData );

            QueueExecutor.QueueRequest<User>( request,( User user, Error error ) =>
            {
                bool success = ( error == null );
                verificationSuccess( success );
            } );
        }

        #endregion

    }
}
