/*
 * Turns the saved lives count into a counter by polling it. Start waits for save data to
 * initialise and then resets the proxy to the current lives. After that, each frame a rise sets
 * the counter with the difference as the change, a drop sets it as a reset, and the count is
 * remembered for the next comparison.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ZalviZo;
using LDResources.Save;

public class SmartCounterFetchCurrentLives : SmartCounterFetch
{
    private int m_lastSeenLives;
    private SmartCounter m_smartCounterProxy = new SmartCounter();

    private IEnumerator Start()
    {
        while (!Singleton<SaveData>.Instance.Initialised)
        {
            yield return null;
        }

        // The reset flag makes listeners take the value without animating and without spawning
        // effects.
        m_smartCounterProxy.Set(Singleton<SaveData>.Instance.StatusModel.Lives, 0, true, null, BoardEffects.EffectColor.None);
        m_lastSeenLives = Singleton<SaveData>.Instance.StatusModel.Lives;
    }

    private void Update()
    {
        if(Singleton<SaveData>.Instance.Initialised == true)
        {
            if (m_lastSeenLives < Singleton<SaveData>.Instance.StatusModel.Lives)
            {
                // For example, lives going from 3 to 5 send change 2 with no reset, so listeners
                // can animate. Going from 5 to 4 sends a reset instead.
                m_smartCounterProxy.Set(Singleton<SaveData>.Instance.StatusModel.Lives, Singleton<SaveData>.Instance.StatusModel.Lives - m_lastSeenLives, false, null, BoardEffects.EffectColor.None);
            }
            else if (m_lastSeenLives > Singleton<SaveData>.Instance.StatusModel.Lives)
            {
                m_smartCounterProxy.Set(Singleton<SaveData>.Instance.StatusModel.Lives, 0, true, null, BoardEffects.EffectColor.None);
            }

            m_lastSeenLives = Singleton<SaveData>.Instance.StatusModel.Lives;
        }
    }

    public override SmartCounter[] GetSmartCounters()
    {
        return new SmartCounter[] { m_smartCounterProxy };
    }
}
