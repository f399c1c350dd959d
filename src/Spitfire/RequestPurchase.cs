using TorroVel;

namespace Spitfire
{
    [API ("game/commerce/purchase",
        description = "Buys a product in the given currency; for the in-app currency the store receipt is verified first. Answers the player's account.",
        persisted = true)]
    public class RequestPurchase : Request<User>
    {
        public CommerceProduct product { get; set; }

        /// <summary>
        /// Currency id the product is paid in: CommerceMethods.CoinsCurrencyID, or IAPCurrencyID for a store
        /// purchase.
        /// </summary>
        public string currency { get; set; }

        /// <summary>
        /// For a store purchase, the store's own currency code the player paid in.
        /// </summary>
        public string purchaseCurrency { get; set; }

        /// <summary>
        /// For a store purchase, the store's receipt to verify.
        /// </summary>
        public string receipt { get; set; }
    }
}
