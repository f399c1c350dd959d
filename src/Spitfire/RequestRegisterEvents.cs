using System.Collections.Generic;
using TorroVel;

namespace Spitfire
{
    [API ("game/common/registerEvents",
        description = "Registers rows of events, each a comma-separated line whose columns the header names.", persisted = true)]
    public class RequestRegisterEvents : Request<Response>
    {
        /// <summary>
        /// Column names of every row, comma-separated, e.g. "ts,eventId,screen,element,value".
        /// </summary>
        public string header { get; set; }
        public List<string> events { get; set; }
    }
}
