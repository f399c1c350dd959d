using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace TorroVel
{
    /// <summary>
    /// IHttpExecutor on the engine's WWW. Each post runs as a coroutine on a small object of its own, made on
    /// the first post and kept across scene loads, since the queue that calls this is no component itself.
    /// </summary>
    public class UnityHttpExecutor : IHttpExecutor
    {
        private const string StatusHeader = "STATUS";

        private CoroutineHost m_host;

        public void Post(string url, byte[] body, Dictionary<string, string> headers, Action<int, string, string> onComplete)
        {
            if (m_host == null)
            {
                GameObject hostObject = new GameObject("UnityHttpExecutor");
                UnityEngine.Object.DontDestroyOnLoad(hostObject);
                m_host = hostObject.AddComponent<CoroutineHost>();
            }
            m_host.StartCoroutine(Send(url, body, headers, onComplete));
        }

        private static IEnumerator Send(string url, byte[] body, Dictionary<string, string> headers, Action<int, string, string> onComplete)
        {
            WWW www = new WWW(url, body, headers);
            yield return www;

            int statusCode = ReadStatusCode(www.responseHeaders);
            if (statusCode == 0 && string.IsNullOrEmpty(www.error))
            {
                // Finished without an error but without a status line: the answer was a success.
                statusCode = 200;
            }
            onComplete(statusCode, www.text ?? string.Empty, string.IsNullOrEmpty(www.error) ? null : www.error);
        }

        /// <summary>
        /// The code from the status line the engine keeps among the headers, e.g. 404 from
        /// "HTTP/1.1 404 Not Found"; 0 when there is none (no answer came back).
        /// </summary>
        private static int ReadStatusCode(Dictionary<string, string> responseHeaders)
        {
            string statusLine;
            if (responseHeaders == null || !responseHeaders.TryGetValue(StatusHeader, out statusLine) || statusLine == null)
            {
                return 0;
            }

            string[] parts = statusLine.Split(' ');
            int statusCode;
            if (parts.Length > 1 && int.TryParse(parts[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out statusCode))
            {
                return statusCode;
            }
            return 0;
        }

        /// <summary>
        /// Only runs the posts' coroutines.
        /// </summary>
        private sealed class CoroutineHost : MonoBehaviour
        {
        }
    }
}
