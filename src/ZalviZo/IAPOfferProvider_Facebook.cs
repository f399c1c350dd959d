/*
 * Sells offers through Facebook Canvas payments in web builds, checking payments through named
 * cloud calls. Setup keeps the offers that have a product URL and starts a coroutine that waits
 * for login and checks each URL through the Graph API. DoPurchase opens the pay dialog, and
 * HandlePaymentResponse acts on the status it returns. A completed payment is verified on the
 * server. An initiated one is registered for later completion and reported as cancelled with a
 * wait message. Any other status is reported as a failure. Later completions come in through
 * CompleteAsyncTransaction. The payment, verification and transaction coroutines all share
 * m_purchaseInProgress, and each clears it when it ends. Start fetches the user's currency
 * separately.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Facebook.Unity;
using System;

namespace ZalviZo
{
    public class IAPOfferProvider_Facebook : IAPOfferProvider
    {
        #region Inspector Variables
        /// <summary>
        /// These inspector texts are sent as named_text_replacement in failure data, and
        /// GetDataDictionary leaves the key out when a text is empty.
        /// </summary>
        [UnityEngine.SerializeField, NamedText]
        private string m_failureTextUnverified = "";
        [UnityEngine.SerializeField, NamedText]
        private string m_failureTextUnknownError = "";
        [UnityEngine.SerializeField, NamedText]
        private string m_failureTextWaitForUpdate = "";
        #endregion

        #region Public Methods
        /// <summary>
        /// A null or empty list is ignored. Each non-empty call starts another validation coroutine
        /// alongside any that are still running.
        /// </summary>
        public override void Setup(List<IAPOfferType> withOffers)
        {
            if (withOffers != null && withOffers.Count > 0)
            {
                DebugLog.Log("[IAPOfferProvider] Setup");
                m_candidateOffers = new List<IAPOfferType>();
                foreach (IAPOfferType offerType in withOffers)
                {
                    if (!string.IsNullOrEmpty(offerType.FacebookProductURL))
                    {
                        DebugLog.Log("Add Candidate: " + offerType.FacebookProductURL);
                        m_candidateOffers.Add(offerType);
                    }
                }
                StartCoroutine(ValidateOffers());
            }
        }

        /// <summary>
        /// Polls once per frame until the user is logged in. m_validOffers is replaced with an
        /// empty list at once, so HasItems is false until the first offer passes, and offers are
        /// then added one at a time. Each Graph request finishes before the next one starts.
        /// </summary>
        private IEnumerator ValidateOffers()
        {
            while (!FB.IsLoggedIn) 
            { 
                yield return null;
            }

            m_validOffers = new List<IAPOfferType>();

            foreach (IAPOfferType ot in m_candidateOffers)
            {        
                DebugLog.Log("[IAPOfferProvider] Validating: " + ot.FacebookProductURL);
                // The product URL is escaped and sent as the id query parameter in a POST request.
                FacebookAPIWaiter apiWaiter = new FacebookAPIWaiter("?id=" + WWW.EscapeURL(ot.FacebookProductURL), HttpMethod.POST, false);
                while (!apiWaiter.IsDone()) { yield return null; }
                // An offer counts as valid only when its Graph response passes
                // FacebookProductData.IsValidProductData; any other response drops it.
                if (FacebookProductData.IsValidProductData(apiWaiter.GetGraphResponse()))
                {
                    DebugLog.Log("[IAPOfferProvider] Validated!");
                    FacebookProductData data = new FacebookProductData(apiWaiter.GetGraphResponse());
                    m_validOffers.Add(ot);
                }
                else
                {
                    DebugLog.Log("[IAPOfferProvider] Could not Validate :(");
                }
            }
        }
        
        /// <summary>
        /// The offer must already be in the validated list, because OfferForProductID returns null
        /// before validation, and then no dialog opens. The pay call uses the passed offer's URL,
        /// and the result is handled in a coroutine so that it can wait over several frames.
        /// </summary>
        public override void DoPurchase(IAPOfferType offer)
        {
            m_purchaseInProgress = OfferForProductID(offer.FacebookProductURL);
            if (m_purchaseInProgress != null)
            {
                FacebookDelegate<IPayResult> payCallback = delegate(IPayResult result)
                {
                    StartCoroutine(HandlePaymentResponse(result));
                };

                // Asks for one unit with the "purchaseitem" action; the remaining optional
                // arguments are left null.
                FB.Canvas.Pay(offer.FacebookProductURL, "purchaseitem", 1, null, null, null, null, null, payCallback);
            }
        }

        /// <summary>
        /// Entry point for a payment update that arrives later, after HandlePaymentResponse saw the
        /// payment as initiated.
        /// </summary>
        public void CompleteAsyncTransaction(RealtimeUpdateData rtud)
        {
            StartCoroutine(DoCompleteAsyncTransaction(rtud));
        }

        /// <summary>
        /// The pending offer is taken from GemPackID, and only a COMPLETED update is verified. The
        /// update is dismissed whatever its status, and messages are refreshed only when the server
        /// reports dismissed as true.
        /// </summary>
        private IEnumerator DoCompleteAsyncTransaction(RealtimeUpdateData rtud)
        {
            m_purchaseInProgress = OfferForProductID(rtud.GemPackID);
            if (rtud.Status == RealtimeUpdateStatus.COMPLETED)
            {
                // Waits for verification to finish before dismissing, so the outcome is reported
                // while m_purchaseInProgress is still set.
                yield return StartCoroutine(VerifyAndFinalizeCurrentTransaction(rtud.TransactionID));
            }

            //Now dismiss this TransactionUpdate
            Dictionary<string, object> cloudParams = new Dictionary<string, object>();
            cloudParams.Add("paymentId", rtud.TransactionID);
            ParseCloudCallWaiter<Dictionary<string, object>> callWaiter = new ParseCloudCallWaiter<Dictionary<string, object>>("dismissTransactionUpdate", cloudParams);
            while (!callWaiter.IsDone()) { yield return null; }

            bool didDismissMessage = false;
            if (!callWaiter.IsError())
            {
                if (Utilities.TryGetValue(callWaiter.GetResult(), "dismissed", out didDismissMessage) && didDismissMessage)
                {
                    yield return StartCoroutine(ParseMessageManager.Instance.RefreshMessages());
                }
            }

            // Cleared after the dismissal call, whether or not verification happened.
            m_purchaseInProgress = null;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Both a non-empty status and a payment_id must be present, or the purchase fails with the
        /// raw result. The status is lowercased before comparison, so "COMPLETED" and "completed"
        /// take the same branch.
        /// </summary>
        private IEnumerator HandlePaymentResponse(IPayResult result)
        {
            //Sometimes we get an IPayResult with an empty Result Dictionary
            yield return null;

            string status = null;
            long paymentId = 0;
            // payment_id is read as a long because VerifyAndFinalizeCurrentTransaction takes a
            // long ID.
            if (Utilities.TryGetValue(result.ResultDictionary, "status", out status) && !string.IsNullOrEmpty(status) &&
                Utilities.TryGetValue(result.ResultDictionary, "payment_id", out paymentId))
            {
                DebugLog.Log("[IAPOfferProvider] HandlePaymentResponse- status: " + status);

                if (status.ToLower() == "completed")
                {
                    yield return StartCoroutine(VerifyAndFinalizeCurrentTransaction(paymentId));
                }
                else if (status.ToLower() == "initiated")
                {
                    //Setup a listener in parse for when this changes to something else
                    Dictionary<string, object> cloudParams = new Dictionary<string, object>();
                    // Registers the pending payment with the server so that its completion comes
                    // back later as a message.
                    cloudParams.Add("productId", m_purchaseInProgress.FacebookProductURL);
                    cloudParams.Add("paymentId", paymentId);
                    ParseCloudCallWaiter<Dictionary<string, object>> parseMessageCreator = new ParseCloudCallWaiter<Dictionary<string, object>>("waitForPaymentCompletion", cloudParams);
                    while (!parseMessageCreator.IsDone()) { yield return null; }

                    if (!parseMessageCreator.IsError())
                    {
                        //force a message refresh
                        yield return StartCoroutine(ParseMessageManager.Instance.RefreshMessages());

                        //Parse will try and message us when/if content is ready
                        HandlePurchaseCancelled(m_purchaseInProgress, GetDataDictionary(null, m_failureTextWaitForUpdate));
                    }
                    else
                    {
                        Dictionary<string, object> data = GetDataDictionary("waitForPaymentCompletion failed: " + parseMessageCreator.GetError(), m_failureTextUnknownError);
                        HandlePurchaseFailure(m_purchaseInProgress, data);
                    }
                }
                else
                {
                    Dictionary<string, object> data = GetDataDictionary("Unexpected IPayResult status: " + status, m_failureTextUnknownError);
                    HandlePurchaseFailure(m_purchaseInProgress, data);
                }
            }
            else
            {
                Dictionary<string, object> data = GetDataDictionary("Unexpected IPayResult (no status/payment_id): " + result.RawResult, m_failureTextUnknownError);
                HandlePurchaseFailure(m_purchaseInProgress, data);
            }

            // Cleared only after any verification or server call in the branches above has
            // finished.
            m_purchaseInProgress = null;
        }

        /// <summary>
        /// Sends the payment ID and product URL to the verifyFacebookPayment call, and treats a
        /// true "verified" value in its result as success. Success carries empty receipt data. With
        /// no purchase pending, a failure is still reported, with a null offer.
        /// </summary>
        private IEnumerator VerifyAndFinalizeCurrentTransaction(long paymentId)
        {
            if (m_purchaseInProgress != null)
            {
                Dictionary<string, object> cloudParams = new Dictionary<string, object>();
                cloudParams.Add("paymentId", paymentId);
                cloudParams.Add("productUrl", m_purchaseInProgress.FacebookProductURL);
                ParseCloudCallWaiter<Dictionary<string, object>> verificationWaiter = new ParseCloudCallWaiter<Dictionary<string, object>>("verifyFacebookPayment", cloudParams);
                while (!verificationWaiter.IsDone()) { yield return null; }
                if (!verificationWaiter.IsError())
                {
                    bool success = (bool)verificationWaiter.GetResult()["verified"];
                    if (success)
                    {
                        IAPReceiptData rd = new IAPReceiptData();
                        HandlePurchaseSuccess(m_purchaseInProgress, rd);
                    }
                    else
                    {
                        Dictionary<string, object> data = GetDataDictionary("Unverified Payment", m_failureTextUnverified);
                        HandlePurchaseFailure(m_purchaseInProgress, data);
                    }
                }
                else
                {
                    Dictionary<string, object> data = GetDataDictionary("Verification failed: " + verificationWaiter.GetError(), m_failureTextUnknownError);
                    HandlePurchaseFailure(m_purchaseInProgress, data);
                }
            }
            else
            {
                Dictionary<string, object> data = GetDataDictionary("No Purchase in Progress", m_failureTextUnknownError);
                HandlePurchaseFailure(m_purchaseInProgress, data);
            }
        }
        #endregion

        #region Public Implementations
        /// <summary>
        /// Returns null while no offers have been validated, including while ValidateOffers is
        /// still running.
        /// </summary>
        public override IAPOfferType OfferForProductID(string productId)
        {
            if (HasItems())
            {
                return m_validOffers.Find(delegate(IAPOfferType ot)
                { 
                    return ot.FacebookProductURL == productId;
                });
            }
            return null;
        }
        /// <summary>
        /// Logs the list and each offer on every call, before returning whether any offers were
        /// validated.
        /// </summary>
        public override bool HasItems()
        { 
            DebugLog.Log("m_validOffers: " + m_validOffers);
            if (m_validOffers != null)
            {
                foreach (PotionPopOfferType p in m_validOffers) { DebugLog.Log(p); }
            }

            return m_validOffers != null && m_validOffers.Count > 0; 
        }
        /// <summary>
        /// Set by DoPurchase or CompleteAsyncTransaction and cleared when each flow ends.
        /// </summary>
        public override bool IsProcessingPurchase()
        { 
            return m_purchaseInProgress != null;
        }
        public override string GetMainCurrencyType()
        {
            // Stays "UNKNOWN" until Start reads the user's currency, and keeps that value if the
            // request fails.
            return m_currencyCode;
        }
        public override List<IAPOfferType> GetAllProducts()
        {
            return m_validOffers;
        }
        /// <summary>
        /// True for WebGL and the two desktop web player platforms.
        /// </summary>
        public override bool IsSupportedForCurrentPlatform()
        {
            return Application.platform == RuntimePlatform.WebGLPlayer ||
                   Application.platform == RuntimePlatform.OSXWebPlayer ||
                   Application.platform == RuntimePlatform.WindowsWebPlayer;
        }
        #endregion

        #region Unity Methods
        /// <summary>
        /// Waits for login and a loaded profile, then asks the Graph API for the user's currency.
        /// The code is read from currency.user_currency, and m_currencyCode is left unchanged if
        /// either key is missing.
        /// </summary>
        IEnumerator Start()
        {
            while (!FB.IsLoggedIn || !FacebookManager.Instance.HasInitialisedProfile()) { yield return null; }

            //We can get the user's currency if we make an API GET request
            FacebookAPIWaiter apiWaiter = new FacebookAPIWaiter("me?fields=currency&access_token=" + AccessToken.CurrentAccessToken.TokenString, HttpMethod.GET, true);
            while (!apiWaiter.IsDone()) { yield return null; }
            if (!String.IsNullOrEmpty(apiWaiter.GetResult()))
            {
                Dictionary<string, object> dict = JsonConvert.DeserializeObject<Dictionary<string, object>>(apiWaiter.GetResult());
                JObject currencyInfo = null;
                JToken currencyCode = null;
                if (Utilities.TryGetValue(dict, "currency", out currencyInfo)  && currencyInfo != null && 
                    currencyInfo.TryGetValue("user_currency", out currencyCode))
                {
                    m_currencyCode = currencyCode.ToObject<string>();
                    DebugLog.Log("[IAPOfferProvider] Got User Currency: '" + m_currencyCode + "'");
                }
            }
            else
            {                
                DebugLog.Log("[IAPOfferProvider] Couldn't perform get User Currency request...");
            }
        }
        #endregion

        #region Private Members
        /// <summary>
        /// Builds failure or cancel data. For example, GetDataDictionary(null, "") gives only
        /// {"facebook_payment": true}, because empty values are skipped.
        /// </summary>
        private Dictionary<string, object> GetDataDictionary(string failReason, string namedTextReplacement)
        {
            Dictionary<string, object> data = new Dictionary<string, object>();
            if (!string.IsNullOrEmpty(failReason)) { data.Add("reason", failReason); }
            if (!string.IsNullOrEmpty(namedTextReplacement)) { data.Add("named_text_replacement", namedTextReplacement); }
            data.Add("facebook_payment", true);
            return data;
        }
        #endregion

        #region Object Variables        
        private bool m_initialised;
        /// <summary>
        /// Offers with a product URL from the last non-empty Setup call.
        /// </summary>
        private List<IAPOfferType> m_candidateOffers;
        private List<IAPOfferType> m_validOffers;
        /// <summary>
        /// The offer whose payment flow is running; null when none is.
        /// </summary>
        private IAPOfferType m_purchaseInProgress;
        private string m_currencyCode = "UNKNOWN";
        #endregion
    }
}
