using System;

namespace TorroVel
{
    /// <summary>
    /// Client utilities for the TorroVel, setting aside some mostly shared code between projects to wrangle.
    /// </summary>
    public class Utils
    {
        /// <summary>
        /// Determine if an error from the server matches the error message from the given BackendError.
        /// </summary>
        /// <param name="error">the service error returned</param>
        /// <param name="errorMessage">the exact message to match from the ServerError</param>
        /// <returns></returns>
        public static bool IsServerError(Error error, string errorMessage)
        {
            // This needs a ServerError whose message matches exactly and case-sensitively; any
            // other Error, or null, returns false.
            return (error != null) && error is ServerError && ((ServerError)error).ServerMessage.Equals(errorMessage);
        }

        /// <summary>
        /// Get the local timestamp
        /// </summary>
        public static Int64 GetLocalEpochTimestamp()
        {
            // Both times are local, so the result is ahead of GetEpochTimestamp by the UTC offset,
            // e.g. 3,600,000 ms at UTC+1.
            DateTime epochTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Local);
            return (Int64)(DateTime.Now - epochTime).TotalMilliseconds;
        }
        /// <summary>
        /// Get the current epoch timestamp in milliseconds.
        /// </summary>
        public static Int64 GetEpochTimestamp()
        {
            DateTime epochTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // The cast truncates fractional milliseconds toward zero.
            return (Int64)(DateTime.UtcNow - epochTime).TotalMilliseconds;
        }

    }
}
