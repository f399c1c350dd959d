using System.Globalization;
using System.Text;
using com.amazon.device.iap.cpt;
using Newtonsoft.Json;

namespace ZalviZo
{
    /// <summary>
    /// A product sold for real money, read from the app data's IAP list. It names the product in
    /// each store; the store back-end in use (an IAPOfferProvider) fills in the listing it got for
    /// it, which gives the price, and calls one of the purchase handlers with each result. Only
    /// members marked JsonProperty are read from the data.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public abstract class IAPOfferType
    {
        [JsonProperty]
        public string AndroidProductID;

        [JsonProperty]
        public string iOSProductID;

        [JsonProperty]
        public string AmazonProductID;

        [JsonProperty]
        public string FacebookProductURL;

        /// <summary>
        /// Named-text key of the offer's display name.
        /// </summary>
        [JsonProperty]
        public string OfferText;

        /// <summary>
        /// A consumable product can be bought again and again, so Google Play is told to consume
        /// each purchase before it is awarded. Offers are consumable unless the data says
        /// otherwise: what a purchase unlocks is kept in the save data, not by the store.
        /// </summary>
        [JsonProperty]
        public bool isConsumable = true;

        /// <summary>
        /// Google Play's listing of the product, set once the store has answered for it.
        /// </summary>
        public GoogleSkuInfo AndroidSkuInfo;

        /// <summary>
        /// Amazon's listing of the product, set once the store has answered for it.
        /// </summary>
        public ProductData AmazonProductData;

        /// <summary>
        /// Awards what the offer sells. Called by the store back-end for a paid purchase, before
        /// the purchase events are raised.
        /// </summary>
        public abstract void PurchaseSuccessHandler(IAPReceiptData data);

        public virtual void PurchaseFailureHandler()
        {
            DebugLog.Log("[IAPOfferType] Purchase of " + GetProductIdForLog() + " failed; nothing is awarded.");
        }

        public virtual void PurchaseCancelledHandler()
        {
            DebugLog.Log("[IAPOfferType] Purchase of " + GetProductIdForLog() + " was cancelled; nothing is awarded.");
        }

        /// <summary>
        /// The price as the store shows it, in the player's currency (e.g. "$0.99"); empty until
        /// the store has listed the product.
        /// </summary>
        public string GetPriceString()
        {
            if (AndroidSkuInfo != null && !string.IsNullOrEmpty(AndroidSkuInfo.price))
            {
                return AndroidSkuInfo.price;
            }
            if (AmazonProductData != null && !string.IsNullOrEmpty(AmazonProductData.Price))
            {
                return AmazonProductData.Price;
            }
            return string.Empty;
        }

        /// <summary>
        /// The amount of the price in the store's main currency (IAPOffers.MainCurrencyType), read
        /// from the store's price text: "$0.99" gives 0.99, "1.234,50 €" gives 1234.5. 0 until the
        /// store has listed the product.
        /// </summary>
        public double GetPrice()
        {
            return ParsePriceAmount(GetPriceString());
        }

        /// <summary>
        /// Keeps the digits and separators of the text. The last separator is the decimal point
        /// when one or two digits follow it; every other separator groups thousands.
        /// </summary>
        private static double ParsePriceAmount(string priceText)
        {
            StringBuilder digits = new StringBuilder();
            int decimalPointAt = -1;
            int digitsSinceSeparator = 0;
            bool seenSeparator = false;
            foreach (char c in priceText)
            {
                if (char.IsDigit(c))
                {
                    digits.Append(c);
                    digitsSinceSeparator++;
                }
                else if ((c == '.' || c == ',') && digits.Length > 0)
                {
                    decimalPointAt = digits.Length;
                    digitsSinceSeparator = 0;
                    seenSeparator = true;
                }
            }

            if (digits.Length == 0)
            {
                return 0.0;
            }
            if (seenSeparator && (digitsSinceSeparator == 1 || digitsSinceSeparator == 2))
            {
                digits.Insert(decimalPointAt, '.');
            }
            return double.Parse(digits.ToString(), NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture);
        }

        private string GetProductIdForLog()
        {
            if (!string.IsNullOrEmpty(AndroidProductID))
            {
                return AndroidProductID;
            }
            if (!string.IsNullOrEmpty(AmazonProductID))
            {
                return AmazonProductID;
            }
            return FacebookProductURL;
        }
    }
}
