/*
 * Returns the current level's score counter from session data, or an empty array when no session
 * data instance exists.
 */
using UnityEngine;
using ZalviZo;

public class SmartCounterFetchCurrentScore : SmartCounterFetch
{
    public override SmartCounter[] GetSmartCounters()
    {
        if (Singleton<SessionData>.Instance != null)
        {
            return new SmartCounter[] { Singleton<SessionData>.Instance.GetCurrentLevelSessionData().GetScoreCounter() };
        }

        return new SmartCounter[] { };
    }
}
