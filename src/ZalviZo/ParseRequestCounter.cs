using System.Threading;
using System.Threading.Tasks;

namespace ZalviZo
{
    /// <summary>
    /// Counts the Parse requests the game makes and logs each finished one with the running
    /// totals, so the request load and the failures can be followed in the log.
    /// </summary>
    public static class ParseRequestCounter
    {
        private static int s_requestCount;
        private static int s_failedRequestCount;

        /// <summary>
        /// Called from a request's continuation, so it may run off the main thread.
        /// </summary>
        public static void RegisterRequest(Task request, string description)
        {
            int requestCount = Interlocked.Increment(ref s_requestCount);
            if (request.IsFaulted || request.IsCanceled)
            {
                int failedRequestCount = Interlocked.Increment(ref s_failedRequestCount);
                DebugLog.LogWarning("[ParseRequestCounter] Request " + requestCount + " failed (" + failedRequestCount + " failed so far): " + description + " - " + ErrorOf(request));
            }
            else
            {
                DebugLog.Log("[ParseRequestCounter] Request " + requestCount + ": " + description);
            }
        }

        /// <summary>
        /// The message of the error that ended a faulted or cancelled request.
        /// </summary>
        public static string ErrorOf(Task request)
        {
            if (request.IsCanceled)
            {
                return "the request was cancelled";
            }
            return request.Exception != null ? request.Exception.GetBaseException().Message : null;
        }
    }
}
