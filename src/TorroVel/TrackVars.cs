using System.Collections.Generic;
using System.Globalization;

namespace TorroVel
{
    /// <summary>
    /// A set of variables tracking the current state, "tracking variables", that is sent to the server from the client UI when 
    /// a tracking event occurs.
    /// A generic structure for sending what's considered variables defining state such as eGame, ad campaign, tutorial step, e.g. are converted to strings before being sent to the server.
    /// </summary>
    public class TrackVars
    {
        private Dictionary<string, string> backingMap = new Dictionary<string, string>();

        /// <summary>
        /// Private, so instances are made through Create() and filled by chaining Add calls.
        /// </summary>
        private TrackVars()
        {
        }

        /// <summary>
        /// Note the backing map is a dictionary because it is the most efficient way to serialize.
        /// </summary>
        public Dictionary<string, string> BackingMap
        {
            get { return backingMap; }
        }

        public TrackVars Add(string key, string value)
        {
            // Dictionary.Add throws on a duplicate key and ToString throws on a null value, so
            // each key can be set only once per instance.
            backingMap.Add(key, value.ToString());
            return this;
        }

        public TrackVars Add(string key, bool value)
        {
            // Invariant culture gives "True" or "False" on every device.
            Add(key, value.ToString(CultureInfo.InvariantCulture));
            return this;
        }

        public TrackVars Add(string key, decimal value)
        {
            Add(key, value.ToString(CultureInfo.InvariantCulture));
            return this;
        }

        public TrackVars Add(string key, double value)
        {
            // Invariant culture keeps the decimal point fixed, so 1.5 is never sent as "1,5".
            Add(key, value.ToString(CultureInfo.InvariantCulture));
            return this;
        }

        public static TrackVars Create()
        {
            return new TrackVars();
        }
    }
}
