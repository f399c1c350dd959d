// Stand-in for the Facebook SDK: the result interfaces and the one result the unavailable sign-in service answers with.
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public delegate void InitDelegate();

    public interface IResult
    {
        /// <summary>
        /// Null or empty when the call succeeded.
        /// </summary>
        string Error { get; }

        bool Cancelled { get; }

        IDictionary<string, object> ResultDictionary { get; }

        string RawResult { get; }
    }

    public interface IGraphResult : IResult
    {
    }

    public interface ILoginResult : IResult
    {
    }

    public interface IAppInviteResult : IResult
    {
    }

    public interface IAppRequestResult : IResult
    {
    }

    public interface IPayResult : IResult
    {
    }

    /// <summary>
    /// A cancelled or failed answer; RawResult is ResultDictionary written as JSON.
    /// </summary>
    internal sealed class FacebookResult : IGraphResult, ILoginResult, IAppInviteResult, IAppRequestResult, IPayResult
    {
        public const string NotAvailable = "Facebook is not available";

        private FacebookResult(string error, bool cancelled)
        {
            Error = error;
            Cancelled = cancelled;
            ResultDictionary = new Dictionary<string, object>();
            if (cancelled)
            {
                ResultDictionary["cancelled"] = true;
            }
            if (error != null)
            {
                ResultDictionary["error"] = error;
            }
            RawResult = JsonConvert.SerializeObject(ResultDictionary);
        }

        public string Error { get; }

        public bool Cancelled { get; }

        public IDictionary<string, object> ResultDictionary { get; }

        public string RawResult { get; }

        public static FacebookResult Failed()
        {
            return new FacebookResult(NotAvailable, false);
        }

        public static FacebookResult UserCancelled()
        {
            return new FacebookResult(null, true);
        }
    }
}
