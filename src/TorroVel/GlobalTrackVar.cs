using System;

namespace TorroVel
{
    /// <summary>
    /// Data object to represent a TrackVar that should be gathered at the time the event is sent,
    /// e.g. used to allow view name TrackVars to be added to any event request. The Key should be the appropriate
    /// key for the events database.
    /// </summary>
    public class GlobalTrackVar
    {
        /// <summary>
        /// Evaluated on every read of Value, so a getter reflects state at the moment the event is
        /// sent.
        /// </summary>
        private Func<object> valueGetter;

        public GlobalTrackVar(string key, Func<object> valueGetter)
        {
            Key = key;
            this.valueGetter = valueGetter;
        }

        public GlobalTrackVar(string key, object value)
        {
            Key = key;
            // The value is captured once, and Value always returns that same object.
            valueGetter = () => value;
        }

        public string Key { get; private set; }

        public object Value
        {
            get { return valueGetter(); }
        }

    }
}
