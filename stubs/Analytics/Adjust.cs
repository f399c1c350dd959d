// Stand-in for the Adjust SDK: start and each tracked event (with its revenue and receipt) are written to the log; nothing is sent anywhere.
using UnityEngine;

namespace com.adjust.sdk
{
    public enum AdjustEnvironment
    {
        Sandbox,
        Production
    }

    public class AdjustConfig
    {
        internal readonly string m_appToken;
        internal readonly AdjustEnvironment m_environment;

        public AdjustConfig(string appToken, AdjustEnvironment environment)
        {
            m_appToken = appToken;
            m_environment = environment;
        }
    }

    public class AdjustEvent
    {
        internal readonly string m_eventToken;
        internal double? m_revenue;
        internal string m_currency;
        internal string m_receipt;
        internal string m_transactionId;

        public AdjustEvent(string eventToken)
        {
            m_eventToken = eventToken;
        }

        public void setRevenue(double amount, string currency)
        {
            m_revenue = amount;
            m_currency = currency;
        }

        public void setReceipt(string receipt, string transactionId)
        {
            m_receipt = receipt;
            m_transactionId = transactionId;
        }
    }

    public static class Adjust
    {
        private static AdjustConfig s_config;

        /// <summary>
        /// Only stores the config and logs here; the Adjust SDK also begins tracking sessions.
        /// </summary>
        public static void start(AdjustConfig config)
        {
            s_config = config;
            Debug.Log("[Adjust] start " + config.m_appToken + " (" + config.m_environment + ")");
        }

        public static void trackEvent(AdjustEvent adjustEvent)
        {
            string text = "[Adjust] trackEvent " + adjustEvent.m_eventToken;
            if (adjustEvent.m_revenue.HasValue)
            {
                text += " revenue " + adjustEvent.m_revenue.Value + " " + adjustEvent.m_currency;
            }
            if (adjustEvent.m_transactionId != null)
            {
                text += " transaction " + adjustEvent.m_transactionId;
            }
            if (s_config == null)
            {
                text += " (Adjust not started)";
            }
            Debug.Log(text);
        }
    }
}
