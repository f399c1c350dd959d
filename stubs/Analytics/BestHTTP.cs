// Stand-in for BestHTTP: an HTTPRequest is a coroutine that ends when its answer is in; it goes through the network rule (this machine's URLs are really fetched, other hosts fail at once with a network error), and each request is logged.
using System;
using System.Collections;
using System.Threading.Tasks;
using HTTP;
using UnityEngine;

namespace BestHTTP
{
    /// <summary>
    /// The answer to a request. A request that could not reach its host still gets one, with
    /// IsSuccess false, no data and the error in Message.
    /// </summary>
    public class HTTPResponse
    {
        internal HTTPResponse(HttpOutcome outcome)
        {
            m_statusCode = outcome.StatusCode;
            Data = outcome.Body;
            Message = outcome.Error;
        }

        private readonly int m_statusCode;

        public bool IsSuccess
        {
            get { return m_statusCode >= 200 && m_statusCode < 300; }
        }

        public byte[] Data { get; }

        /// <summary>The network error, or null when the host answered.</summary>
        public string Message { get; }
    }

    /// <summary>
    /// A GET of one URI. Yielding it (or starting it as a coroutine) waits until Response is set.
    /// </summary>
    public class HTTPRequest : IEnumerator, IDisposable
    {
        private readonly Uri m_uri;
        private Task<HttpOutcome> m_task;

        public HTTPRequest(Uri uri)
        {
            m_uri = uri;
        }

        public HTTPResponse Response { get; private set; }

        public void Send()
        {
            Debug.Log("[BestHTTP] GET " + m_uri);
            m_task = NetworkRule.Get(m_uri);
            CheckDone();
        }

        private bool CheckDone()
        {
            if (Response == null && m_task != null && m_task.IsCompleted)
            {
                Response = new HTTPResponse(m_task.Result);
                Debug.Log("[BestHTTP] " + m_uri + " answered " + (Response.Message ?? "status " + m_task.Result.StatusCode));
            }
            return Response != null;
        }

        object IEnumerator.Current
        {
            get { return null; }
        }

        /// <summary>Keeps the coroutine waiting while the request is sent and unanswered.</summary>
        bool IEnumerator.MoveNext()
        {
            return m_task != null && !CheckDone();
        }

        void IEnumerator.Reset()
        {
            throw new NotSupportedException("An HTTPRequest cannot be restarted.");
        }

        public void Dispose()
        {
            m_task = null;
        }
    }
}
