using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;

namespace TorroVel
{
    /// <summary>
    /// Base of every request class. T is the type the server answers with. The request's own public
    /// properties are the body sent to the server (as JSON, under their own lowercase names), and the
    /// server method is named by the class's [API] attribute. Requests go out through
    /// QueueExecutor.QueueRequest.
    /// </summary>
    /// <typeparam name="T">the answer's type</typeparam>
    public abstract class Request<T> where T : Response
    {
        private TrackVars m_trackVars;

        /// <summary>
        /// Sent as "trackVars", a flat map of strings, only when some were added.
        /// </summary>
        [JsonProperty("trackVars")]
        private Dictionary<string, string> TrackVarsMap
        {
            get { return m_trackVars == null ? null : m_trackVars.BackingMap; }
        }

        /// <summary>
        /// Adds each entry as a tracking variable, converted to a string the same way on every device:
        /// bools as "True"/"False", numbers with a '.' decimal point. Null values are left out, since a
        /// tracking variable always has a value. A null dictionary adds nothing.
        /// </summary>
        public void AddTrackVarsFromDictionary(Dictionary<string, object> values)
        {
            if (values == null)
            {
                return;
            }

            if (m_trackVars == null)
            {
                m_trackVars = TrackVars.Create();
            }

            foreach (KeyValuePair<string, object> pair in values)
            {
                object value = pair.Value;
                if (value == null)
                {
                    continue;
                }

                if (value is bool)
                {
                    m_trackVars.Add(pair.Key, (bool)value);
                }
                else if (value is decimal)
                {
                    m_trackVars.Add(pair.Key, (decimal)value);
                }
                else if (value is double)
                {
                    m_trackVars.Add(pair.Key, (double)value);
                }
                else
                {
                    // Strings, integers and floats (a float written as itself, so 0.99f stays "0.99").
                    m_trackVars.Add(pair.Key, System.Convert.ToString(value, CultureInfo.InvariantCulture));
                }
            }
        }
    }
}
