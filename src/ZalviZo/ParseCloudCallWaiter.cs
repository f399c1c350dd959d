using System.Collections.Generic;
using System.Threading.Tasks;
using Parse;

namespace ZalviZo
{
    /// <summary>
    /// Calls a cloud function and lets a coroutine poll for its answer once per frame. A failed
    /// call is made again, up to MaxAttempts calls in all, before the error is reported.
    /// </summary>
    public class ParseCloudCallWaiter<T>
    {
        private const int c_defaultMaxAttempts = 3;

        private readonly string m_functionName;
        private readonly IDictionary<string, object> m_parameters;
        private Task<T> m_call;
        private int m_attempts;

        public ParseCloudCallWaiter(string functionName) : this(functionName, new Dictionary<string, object>())
        {
        }

        /// <summary>
        /// The first call starts at once; MaxAttempts may still be changed before the first poll.
        /// </summary>
        public ParseCloudCallWaiter(string functionName, IDictionary<string, object> parameters)
        {
            m_functionName = functionName;
            m_parameters = parameters;
            MaxAttempts = c_defaultMaxAttempts;
            MakeCall();
        }

        public int MaxAttempts { get; set; }

        /// <summary>
        /// Polling is what retries: a poll that finds the last call failed with attempts left
        /// makes the next call and answers false.
        /// </summary>
        public bool IsDone()
        {
            if (!m_call.IsCompleted)
            {
                return false;
            }
            if (CallFailed() && m_attempts < MaxAttempts)
            {
                MakeCall();
                return false;
            }
            return true;
        }

        public bool IsError()
        {
            return m_call.IsCompleted && CallFailed();
        }

        /// <summary>
        /// The function's answer, or default(T) until the call succeeds.
        /// </summary>
        public T GetResult()
        {
            return m_call.IsCompleted && !CallFailed() ? m_call.Result : default(T);
        }

        /// <summary>
        /// Why the last call failed, or null when it did not.
        /// </summary>
        public string GetError()
        {
            return IsError() ? ParseRequestCounter.ErrorOf(m_call) : null;
        }

        private bool CallFailed()
        {
            return m_call.IsFaulted || m_call.IsCanceled;
        }

        private void MakeCall()
        {
            m_attempts++;
            string description = "[ParseCloudCallWaiter] " + m_functionName + " (attempt " + m_attempts + ")";
            m_call = ParseCloud.CallFunctionAsync<T>(m_functionName, m_parameters);
            m_call.ContinueWith(call => ParseRequestCounter.RegisterRequest(call, description));
        }
    }
}
