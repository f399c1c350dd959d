using com.amazon.device.iap.cpt;

namespace ZalviZo
{
    /// <summary>
    /// The store's proof of a paid purchase, as analytics, attribution and receipt verification
    /// send it on: the receipt, its signature and the store's id for the transaction. A purchase
    /// verified by the game's own backend (Facebook payments) brings no receipt, and every part is
    /// empty.
    /// </summary>
    public class IAPReceiptData
    {
        public string ReceiptInfo { get; private set; }

        public string Signature { get; private set; }

        public string TransactionIdentifier { get; private set; }

        public IAPReceiptData()
        {
            ReceiptInfo = string.Empty;
            Signature = string.Empty;
            TransactionIdentifier = string.Empty;
        }

        /// <summary>
        /// Google Play: the purchase's signed JSON and its signature, and the order id.
        /// </summary>
        public IAPReceiptData(GooglePurchase purchase)
        {
            ReceiptInfo = purchase.originalJson ?? string.Empty;
            Signature = purchase.signature ?? string.Empty;
            TransactionIdentifier = purchase.orderId ?? string.Empty;
        }

        /// <summary>
        /// Amazon: receipts are not signed; they are checked with Amazon by receipt id and user id,
        /// which the response as JSON carries.
        /// </summary>
        public IAPReceiptData(PurchaseResponse response)
        {
            ReceiptInfo = response.ToJson();
            Signature = string.Empty;
            TransactionIdentifier = response.PurchaseReceipt != null ? response.PurchaseReceipt.ReceiptId : string.Empty;
        }

        public override string ToString()
        {
            return TransactionIdentifier;
        }
    }
}
