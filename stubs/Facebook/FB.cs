// Stand-in for the Facebook SDK: FB initialises, is never logged in, cancels log-ins and answers every Graph, request, invite and payment call with an error.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
    public enum HttpMethod
    {
        GET,
        POST,
        DELETE
    }

    public enum OGActionType
    {
        SEND,
        ASKFOR
    }

    /// <summary>
    /// The session of the signed-in user. No one signs in here, so CurrentAccessToken stays null.
    /// </summary>
    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; }

        public string UserId { get; }

        public string TokenString { get; }
    }

    /// <summary>
    /// What the platform's Facebook service does for FB.
    /// </summary>
    public interface IFacebook
    {
        bool Initialized { get; }

        bool LoggedIn { get; }

        void Init(InitDelegate onInitComplete);

        void LogIn(IEnumerable<string> permissions, bool publish, FacebookDelegate<ILoginResult> callback);

        void LogOut();

        void API(string query, HttpMethod method, IDictionary<string, string> formData, FacebookDelegate<IGraphResult> callback);

        void AppRequest(string message, OGActionType? actionType, string objectId, IEnumerable<string> to, string data, string title, FacebookDelegate<IAppRequestResult> callback);

        void LogAppEvent(string logEvent);
    }

    /// <summary>
    /// Platform callbacks arrive through a handler of this kind.
    /// </summary>
    public interface IFacebookCallbackHandler
    {
    }

    public static class FB
    {
        private static readonly IFacebook s_facebook = new UnavailableFacebook();

        /// <summary>
        /// A fixed string in this stub; the SDK returns the app id set in its Facebook settings.
        /// </summary>
        public static string AppId
        {
            get { return "YOUR_FACEBOOK_APP_ID"; }
        }

        public static bool IsInitialized
        {
            get { return s_facebook.Initialized; }
        }

        public static bool IsLoggedIn
        {
            get { return s_facebook.LoggedIn; }
        }

        public static void Init(InitDelegate onInitComplete)
        {
            s_facebook.Init(onInitComplete);
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            s_facebook.LogIn(permissions, false, callback);
        }

        public static void LogInWithPublishPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            s_facebook.LogIn(permissions, true, callback);
        }

        public static void LogOut()
        {
            s_facebook.LogOut();
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            s_facebook.API(query, method, formData, callback);
        }

        public static void AppRequest(string message, OGActionType? actionType, string objectId, IEnumerable<string> to, string data, string title, FacebookDelegate<IAppRequestResult> callback)
        {
            s_facebook.AppRequest(message, actionType, objectId, to, data, title, callback);
        }

        public static void ActivateApp()
        {
            s_facebook.LogAppEvent("fb_mobile_activate_app");
        }

        public static void LogAppEvent(string logEvent)
        {
            s_facebook.LogAppEvent(logEvent);
        }

        public static class Canvas
        {
            public static void Pay(string product, string action, int quantity, int? quantityMin, int? quantityMax, string requestId, string pricepointId, string testCurrency, FacebookDelegate<IPayResult> callback)
            {
                Console.Error.WriteLine("[Facebook] Pay " + product + " x" + quantity + ": " + FacebookResult.NotAvailable);
                if (callback != null)
                {
                    callback(FacebookResult.Failed());
                }
            }
        }

        public static class Mobile
        {
            public static void AppInvite(Uri appLinkUrl, Uri previewImageUrl, FacebookDelegate<IAppInviteResult> callback)
            {
                Console.Error.WriteLine("[Facebook] AppInvite " + appLinkUrl + ": " + FacebookResult.NotAvailable);
                if (callback != null)
                {
                    callback(FacebookResult.Failed());
                }
            }
        }

        /// <summary>
        /// The sign-in service is not rebuilt: it initialises, and every log-in is cancelled.
        /// </summary>
        private sealed class UnavailableFacebook : IFacebook
        {
            public bool Initialized { get; private set; }

            public bool LoggedIn
            {
                get { return AccessToken.CurrentAccessToken != null; }
            }

            public void Init(InitDelegate onInitComplete)
            {
                Initialized = true;
                if (onInitComplete != null)
                {
                    onInitComplete();
                }
            }

            public void LogIn(IEnumerable<string> permissions, bool publish, FacebookDelegate<ILoginResult> callback)
            {
                Console.Error.WriteLine("[Facebook] Log-in (" + (publish ? "publish" : "read") + " permissions) cancelled: " + FacebookResult.NotAvailable);
                if (callback != null)
                {
                    callback(FacebookResult.UserCancelled());
                }
            }

            public void LogOut()
            {
                // Only writes to the error stream, since no token is ever held here; the SDK's
                // log-out also discards the current access token.
                Console.Error.WriteLine("[Facebook] Log-out");
            }

            public void API(string query, HttpMethod method, IDictionary<string, string> formData, FacebookDelegate<IGraphResult> callback)
            {
                Console.Error.WriteLine("[Facebook] API " + method + " " + query + ": " + FacebookResult.NotAvailable);
                if (callback != null)
                {
                    callback(FacebookResult.Failed());
                }
            }

            public void AppRequest(string message, OGActionType? actionType, string objectId, IEnumerable<string> to, string data, string title, FacebookDelegate<IAppRequestResult> callback)
            {
                Console.Error.WriteLine("[Facebook] AppRequest " + actionType + " \"" + title + "\": " + FacebookResult.NotAvailable);
                if (callback != null)
                {
                    callback(FacebookResult.Failed());
                }
            }

            public void LogAppEvent(string logEvent)
            {
                // The event is only written to standard error; the SDK sends app events on to
                // Facebook's analytics.
                Console.Error.WriteLine("[Facebook] LogAppEvent " + logEvent);
            }
        }
    }
}
