// Stand-in for the Amplitude SDK: keeps the user id and session state and writes each call to the log; nothing is sent anywhere.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Amplitude
{
    private static Amplitude s_instance;
    private bool m_initialised;
    private bool m_inSession;
    private string m_userId;

    public static Amplitude Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = new Amplitude();
            }
            return s_instance;
        }
    }

    /// <summary>The key is not written to the log, only that one was given.</summary>
    public void init(string apiKey)
    {
        m_initialised = !string.IsNullOrEmpty(apiKey);
        Debug.Log("[Amplitude] init (key " + (m_initialised ? "set" : "missing") + ")");
    }

    public void setUserId(string userId)
    {
        m_userId = userId;
        Debug.Log("[Amplitude] setUserId " + userId);
    }

    public void startSession()
    {
        m_inSession = true;
        Debug.Log("[Amplitude] startSession");
    }

    public void endSession()
    {
        m_inSession = false;
        Debug.Log("[Amplitude] endSession");
    }

    public void logEvent(string eventName, IDictionary<string, object> eventProperties)
    {
        string properties = eventProperties == null ? "" : string.Join(", ", eventProperties.Select(p => p.Key + "=" + p.Value));
        Debug.Log("[Amplitude] logEvent " + eventName + " {" + properties + "}" + Context());
    }

    public void logRevenue(string productId, int quantity, double price)
    {
        Debug.Log("[Amplitude] logRevenue " + productId + " x" + quantity + " at " + price + Context());
    }

    /// <summary>The receipt and its signature are for the server's validation; only their presence is logged.</summary>
    public void logRevenue(string productId, int quantity, double price, string receipt, string receiptSignature)
    {
        Debug.Log("[Amplitude] logRevenue " + productId + " x" + quantity + " at " + price + " with receipt " + (string.IsNullOrEmpty(receipt) ? "missing" : "set") + Context());
    }

    private string Context()
    {
        return " (user " + (m_userId ?? "none") + (m_inSession ? ", in session" : ", no session") + (m_initialised ? "" : ", not initialised") + ")";
    }
}
