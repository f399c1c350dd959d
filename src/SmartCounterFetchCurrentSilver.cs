/*
 * Returns the soft-currency counter in a one-element array, or an empty array when no session data
 * instance exists.
 */
using UnityEngine;
using ZalviZo;

public class SmartCounterFetchCurrentSilver : SmartCounterFetch
{
    public override SmartCounter[] GetSmartCounters()
    {
        if (Singleton<SessionData>.Instance != null)
        {
            return new SmartCounter[] { Singleton<CurrencyManager>.Instance.GetSoftCurrencySmartCounter() };
        }

        return new SmartCounter[] { };
    }
}
