using Facebook.Unity;

namespace ZalviZo
{
    /// <summary>
    /// Opens the app-request dialog at once and lets a coroutine poll until the player has sent or
    /// closed it.
    /// </summary>
    public class FacebookAppRequestWaiter
    {
        private IAppRequestResult m_result;

        /// <summary>
        /// An invite: a plain request to the chosen friends, with no action, object or data.
        /// </summary>
        public FacebookAppRequestWaiter(string[] toFacebookIds, string message)
        {
            Send(toFacebookIds, null, null, null, message, null);
        }

        /// <summary>
        /// A request that sends or asks for the object. With no recipients the dialog lets the
        /// player pick them. The data comes back on the request when the recipient fetches it.
        /// </summary>
        public FacebookAppRequestWaiter(string[] toFacebookIds, OGActionType actionType, string objectId, string title, string message, string data)
        {
            Send(toFacebookIds, actionType, objectId, title, message, data);
        }

        public bool IsDone()
        {
            return m_result != null;
        }

        /// <summary>
        /// Done with no error and not cancelled.
        /// </summary>
        public bool WasSuccess()
        {
            return m_result != null && string.IsNullOrEmpty(m_result.Error) && !m_result.Cancelled;
        }

        public bool WasCancelled()
        {
            return m_result != null && m_result.Cancelled;
        }

        /// <summary>
        /// Why the request failed; null or empty while it runs and when it did not fail.
        /// </summary>
        public string GetError()
        {
            return m_result != null ? m_result.Error : null;
        }

        private void Send(string[] toFacebookIds, OGActionType? actionType, string objectId, string title, string message, string data)
        {
            FB.AppRequest(message, actionType, objectId, toFacebookIds, data, title, HandleResult);
        }

        private void HandleResult(IAppRequestResult result)
        {
            m_result = result;

            if (WasSuccess())
            {
                DebugLog.Log("[FacebookAppRequestWaiter] Sent: " + result.RawResult);
            }
            else
            {
                DebugLog.Log("[FacebookAppRequestWaiter] Not sent: " + (result.Cancelled ? "cancelled" : result.Error));
            }
        }
    }
}
