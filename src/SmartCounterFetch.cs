/*
 * Base for components that supply counters to displays. ReadyToFetch defaults to ready.
 */
using UnityEngine;

public abstract class SmartCounterFetch : MonoBehaviour
{
    public abstract SmartCounter[] GetSmartCounters();

    public virtual bool ReadyToFetch()
    {
        return true;
    }
}
