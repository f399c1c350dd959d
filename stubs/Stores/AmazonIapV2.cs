// Stand-in for the Amazon IAP v2 SDK: answers user data and a listing for every product asked for, and every purchase FAILED.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace com.amazon.device.iap.cpt
{
    public class RequestOutput
    {
        public string RequestId { get; set; }
    }

    public class SkuInput
    {
        public string Sku { get; set; }
    }

    public class SkusInput
    {
        public List<string> Skus { get; set; }
    }

    public class ResetInput
    {
        public bool Reset { get; set; }
    }

    public class AmazonUserData
    {
        public string UserId { get; set; }

        public string Marketplace { get; set; }
    }

    public class ProductData
    {
        public string Price { get; set; }
    }

    public class PurchaseReceipt
    {
        public string ReceiptId { get; set; }

        public string Sku { get; set; }

        public string ProductType { get; set; }
    }

    public class GetUserDataResponse
    {
        public string RequestId { get; set; }

        public string Status { get; set; }

        public AmazonUserData AmazonUserData { get; set; }
    }

    public class GetProductDataResponse
    {
        public string RequestId { get; set; }

        public string Status { get; set; }

        public Dictionary<string, ProductData> ProductDataMap { get; set; }
    }

    public class GetPurchaseUpdatesResponse
    {
        public string RequestId { get; set; }

        public string Status { get; set; }

        public AmazonUserData AmazonUserData { get; set; }

        public List<PurchaseReceipt> Receipts { get; set; }
    }

    public class PurchaseResponse
    {
        public string RequestId { get; set; }

        public string Status { get; set; }

        public AmazonUserData AmazonUserData { get; set; }

        /// <summary>
        /// Null unless the purchase was paid.
        /// </summary>
        public PurchaseReceipt PurchaseReceipt { get; set; }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public interface IAmazonIapV2
    {
        RequestOutput GetUserData();

        RequestOutput GetProductData(SkusInput skusInput);

        RequestOutput GetPurchaseUpdates(ResetInput resetInput);

        RequestOutput Purchase(SkuInput skuInput);

        void AddGetUserDataResponseListener(Action<GetUserDataResponse> listener);

        void AddGetProductDataResponseListener(Action<GetProductDataResponse> listener);

        void AddGetPurchaseUpdatesResponseListener(Action<GetPurchaseUpdatesResponse> listener);

        void AddPurchaseResponseListener(Action<PurchaseResponse> listener);
    }

    /// <summary>
    /// Each request's response reaches the listeners before the request returns.
    /// </summary>
    public sealed class AmazonIapV2Impl : IAmazonIapV2
    {
        private const string Successful = "SUCCESSFUL";
        private const string Failed = "FAILED";

        private static readonly AmazonIapV2Impl s_instance = new AmazonIapV2Impl();

        private readonly List<PurchaseReceipt> m_paidReceipts = new List<PurchaseReceipt>();
        private int m_answeredReceiptCount;
        private Action<GetUserDataResponse> m_userDataListeners;
        private Action<GetProductDataResponse> m_productDataListeners;
        private Action<GetPurchaseUpdatesResponse> m_purchaseUpdatesListeners;
        private Action<PurchaseResponse> m_purchaseListeners;

        public static IAmazonIapV2 Instance
        {
            get { return s_instance; }
        }

        /// <summary>
        /// Test hook, for a test's own call only: when true the next purchase is paid (then it
        /// resets). Nothing in the game or the Player sets it.
        /// </summary>
        public static bool TestNextPurchasePaid { get; set; }

        public RequestOutput GetUserData()
        {
            RequestOutput output = NewRequest();
            GetUserDataResponse response = new GetUserDataResponse();
            response.RequestId = output.RequestId;
            response.Status = Successful;
            response.AmazonUserData = LocalUser();
            m_userDataListeners?.Invoke(response);
            return output;
        }

        public RequestOutput GetProductData(SkusInput skusInput)
        {
            RequestOutput output = NewRequest();
            GetProductDataResponse response = new GetProductDataResponse();
            response.RequestId = output.RequestId;
            response.Status = Successful;
            response.ProductDataMap = new Dictionary<string, ProductData>();
            foreach (string sku in skusInput.Skus)
            {
                ProductData product = new ProductData();
                // Every SKU, known to the store or not, gets this one fixed price here, whereas
                // the real SDK answers each product's own catalog price.
                product.Price = "$0.99";
                response.ProductDataMap[sku] = product;
            }
            m_productDataListeners?.Invoke(response);
            return output;
        }

        /// <summary>
        /// Answers every paid receipt so far; with Reset false only those not answered before.
        /// </summary>
        public RequestOutput GetPurchaseUpdates(ResetInput resetInput)
        {
            RequestOutput output = NewRequest();
            GetPurchaseUpdatesResponse response = new GetPurchaseUpdatesResponse();
            response.RequestId = output.RequestId;
            response.Status = Successful;
            response.AmazonUserData = LocalUser();
            int first = resetInput.Reset ? 0 : m_answeredReceiptCount;
            response.Receipts = m_paidReceipts.GetRange(first, m_paidReceipts.Count - first);
            m_answeredReceiptCount = m_paidReceipts.Count;
            m_purchaseUpdatesListeners?.Invoke(response);
            return output;
        }

        public RequestOutput Purchase(SkuInput skuInput)
        {
            RequestOutput output = NewRequest();
            PurchaseResponse response = new PurchaseResponse();
            response.RequestId = output.RequestId;
            response.AmazonUserData = LocalUser();
            if (TestNextPurchasePaid)
            {
                TestNextPurchasePaid = false;
                response.Status = Successful;
                response.PurchaseReceipt = new PurchaseReceipt();
                response.PurchaseReceipt.ReceiptId = Guid.NewGuid().ToString("N");
                response.PurchaseReceipt.Sku = skuInput.Sku;
                // Every paid receipt is typed CONSUMABLE here, whatever the SKU, whereas the real
                // SDK gives the type the product was set up with.
                response.PurchaseReceipt.ProductType = "CONSUMABLE";
                m_paidReceipts.Add(response.PurchaseReceipt);
            }
            else
            {
                Console.Error.WriteLine("[AmazonIap] Purchase of " + skuInput.Sku + " FAILED: billing is not available.");
                response.Status = Failed;
            }
            m_purchaseListeners?.Invoke(response);
            return output;
        }

        public void AddGetUserDataResponseListener(Action<GetUserDataResponse> listener)
        {
            m_userDataListeners += listener;
        }

        public void AddGetProductDataResponseListener(Action<GetProductDataResponse> listener)
        {
            m_productDataListeners += listener;
        }

        public void AddGetPurchaseUpdatesResponseListener(Action<GetPurchaseUpdatesResponse> listener)
        {
            m_purchaseUpdatesListeners += listener;
        }

        public void AddPurchaseResponseListener(Action<PurchaseResponse> listener)
        {
            m_purchaseListeners += listener;
        }

        private static RequestOutput NewRequest()
        {
            RequestOutput output = new RequestOutput();
            output.RequestId = Guid.NewGuid().ToString();
            return output;
        }

        private static AmazonUserData LocalUser()
        {
            AmazonUserData user = new AmazonUserData();
            // A fixed user id and marketplace stand in here, whereas the real SDK answers those of
            // the signed-in Amazon account.
            user.UserId = "LOCAL_AMAZON_USER";
            user.Marketplace = "US";
            return user;
        }
    }
}
