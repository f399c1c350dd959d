using System;

namespace Spitfire
{
    /// <summary>
    /// Ids of the fixed events VelronoEvents.LogEvent sends as numbers. Replaced by named custom events with
    /// track vars (VelronoEvents.LogCustomEvent); the game logs none of the fixed ones.
    /// </summary>
    [Obsolete("Log a named custom event with VelronoEvents.LogCustomEvent instead.")]
    public enum Event
    {
    }
}
