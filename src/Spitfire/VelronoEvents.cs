using System;
using System.Collections.Generic;
using TorroVel;

namespace Spitfire
{
    public class VelronoEvents : Methods
    {

        /// <summary>
        /// logEvent
        /// This method is called by both registered listeners and at specific times in the rest of the program.
        /// In order to add more data to an event, add custom TrackVars to the event if none of these match.
        /// </summary>
#pragma warning disable CS0618 // Type or member is obsolete
        public static void LogEvent(Event eventId, string screen = "", string element = "", string value = "")
        {
            long timestamp = Encryption.GetEpochTimestamp();
            // Fields are joined unescaped, so none may contain a comma, e.g. screen "menu",
            // element "play" and an empty value end in ",menu,play,".
            string eventData = Convert.ToString(timestamp) + "," + (int)eventId + "," + screen + "," + element + "," + value;

            RequestRegisterEvents request = new RequestRegisterEvents();
            // Column names for every row in events; the order must match eventData above.
            request.header = "ts,eventId,screen,element,value";
            request.events = new List<string>();
            request.events.Add(eventData);

            // Each call sends a single row in its own request.
            QueueExecutor.QueueRequest<Response>(request);
        }

        /// <summary>
        /// Method for tracking all events, including custom.
        ///
        /// Sends a  event for ad tracking or any other PV event, such as tutorial steps etc.
        /// </summary>
        /// <param name="eventName">name of the event</param>
        /// <param name="trackVars">dictionary of the variables to be tracked for the event</param>
        public static void LogCustomEvent(string eventName, Dictionary<string, object> trackVars)
        {
            RequestRegisterCustomEvent request = new RequestRegisterCustomEvent();
            request.eventName = eventName;
            // The trackVars entries go on the request through AddTrackVarsFromDictionary.
            request.AddTrackVarsFromDictionary(trackVars);

            QueueExecutor.QueueRequest<Response>(request);
        }
    }
}
