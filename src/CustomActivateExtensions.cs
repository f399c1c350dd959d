using System;
using UnityEngine;

/// <summary>
/// Shows and hides interface hierarchies through one call that can report when the change is
/// done. Objects here have no show or hide transitions, so the change is made at once and the
/// callback runs straight after it.
/// </summary>
public static class CustomActivateExtensions
{
    /// <summary>
    /// Activates or deactivates the object, then calls onComplete. The delay is the wait before a
    /// transition would start; with no transitions there is nothing to wait for (callers pass
    /// zero or null).
    /// </summary>
    public static void CustomActivate(this GameObject gameObject, bool activate, float? delay = null, Action onComplete = null)
    {
        gameObject.SetActive(activate);
        if (onComplete != null)
        {
            onComplete();
        }
    }

    /// <summary>Whether the object was last activated (its own active state, whatever its parents').</summary>
    public static bool IsActivated(this GameObject gameObject)
    {
        return gameObject.activeSelf;
    }
}
