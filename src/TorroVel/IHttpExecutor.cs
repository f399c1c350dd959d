using System;
using System.Collections.Generic;

namespace TorroVel
{
    /// <summary>
    /// Sends the request queue's HTTP posts on whatever the platform offers (UnityHttpExecutor in the game).
    /// </summary>
    public interface IHttpExecutor
    {
        /// <summary>
        /// Posts body to url with the given headers and calls onComplete once with (status code, response
        /// text, error). The status code is 0 when no answer came back (e.g. no network); error is null
        /// when the answer was a success (2xx).
        /// </summary>
        void Post(string url, byte[] body, Dictionary<string, string> headers, Action<int, string, string> onComplete);
    }
}
