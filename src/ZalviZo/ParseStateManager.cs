using System;
using System.Collections;
using System.Threading.Tasks;
using Parse;

namespace ZalviZo
{
    /// <summary>
    /// Holds the player's Parse log-in state. The user of the last session is restored from the
    /// device when the game starts; with none, the player stays logged out until a log-in, which
    /// creates a new anonymous user. Log-in and
    /// log-out run as coroutines, and the handlers of OnParseLoggedIn and OnParseLoggedOut run
    /// as coroutines inside them, one after another.
    /// </summary>
    public class ParseStateManager : Singleton<ParseStateManager>
    {
        private bool m_isLoggedIn;
        private bool m_isLoggingIn;

        /// <summary>
        /// Raised when a log-in had no user to restore and created a new one.
        /// </summary>
        public event Action OnParseCreatedNewUser;

        /// <summary>
        /// Run after each log-in, before LogIn finishes.
        /// </summary>
        public event Func<IEnumerator> OnParseLoggedIn;

        /// <summary>
        /// Run at log-out while the user is still current, so the handlers can still save to it.
        /// </summary>
        public event Func<IEnumerator> OnParseLoggedOut;

        /// <summary>
        /// True while the device holds a Parse user, including while its log-in is still running.
        /// </summary>
        public bool IsAuthenticated
        {
            get { return ParseUser.CurrentUser != null; }
        }

        /// <summary>
        /// True once a log-in has finished, until log-out starts.
        /// </summary>
        public bool IsLoggedInToParse
        {
            get { return m_isLoggedIn && ParseUser.CurrentUser != null; }
        }

        /// <summary>
        /// The user's fields that hold the player's models then come back as the models' classes.
        /// </summary>
        private void Awake()
        {
            ParseObject.RegisterSubclass<PlayerStatusModel>();
            ParseObject.RegisterSubclass<PlayerProgressModel>();
            ParseObject.RegisterSubclass<PlayerBoostModel>();
            ParseObject.RegisterSubclass<PlayerTutorialProgressModel>();
        }

        /// <summary>
        /// A user kept from an earlier session logs in again; a new player's user is only made by the
        /// log-in that follows a Facebook log-in.
        /// </summary>
        private void Start()
        {
            if (ParseUser.CurrentUser != null)
            {
                StartCoroutine(LogIn());
            }
        }

        /// <summary>
        /// Restores the device's user or creates an anonymous one, runs the log-in handlers and
        /// fetches the player's remote data. A call while a log-in runs waits for that one; a
        /// call while logged in does nothing.
        /// </summary>
        public IEnumerator LogIn()
        {
            if (m_isLoggingIn)
            {
                while (m_isLoggingIn)
                {
                    yield return null;
                }
                yield break;
            }
            if (IsLoggedInToParse)
            {
                yield break;
            }

            m_isLoggingIn = true;
            bool isNewUser = ParseUser.CurrentUser == null;
            Task<ParseUser> logIn = ParseUser.LogInAnonymouslyAsync();
            logIn.ContinueWith(task => ParseRequestCounter.RegisterRequest(task, "[ParseStateManager] LogIn"));
            while (!logIn.IsCompleted)
            {
                yield return null;
            }

            if (logIn.IsFaulted || logIn.IsCanceled)
            {
                DebugLog.LogError("[ParseStateManager] Log-in failed: " + ParseRequestCounter.ErrorOf(logIn));
                m_isLoggingIn = false;
                yield break;
            }

            // The handlers below change the player's models, so the log-in only completes once the
            // save data is loaded. Until then the user counts as authenticated but not logged in.
            while (SaveData.Instance != null && !SaveData.Instance.Initialised)
            {
                yield return null;
            }

            m_isLoggedIn = true;
            DebugLog.Log("[ParseStateManager] Logged in as " + ParseUser.CurrentUser.ObjectId + (isNewUser ? " (new user)" : string.Empty));

            if (isNewUser && OnParseCreatedNewUser != null)
            {
                OnParseCreatedNewUser();
            }

            if (OnParseLoggedIn != null)
            {
                foreach (Func<IEnumerator> handler in OnParseLoggedIn.GetInvocationList())
                {
                    yield return StartCoroutine(handler());
                }
            }

            // The remote model is fetched (or created) once per log-in; the daily challenge and
            // team screens read it whenever the player is logged in.
            if (RemoteData.Instance != null)
            {
                yield return StartCoroutine(RemoteData.Instance.Refresh());
            }

            m_isLoggingIn = false;
        }

        /// <summary>
        /// Ends the log-in state first, so nothing new starts on the old session, then runs the
        /// log-out handlers and forgets the user. The next log-in creates a new user.
        /// </summary>
        public IEnumerator LogOut()
        {
            m_isLoggedIn = false;

            if (OnParseLoggedOut != null)
            {
                foreach (Func<IEnumerator> handler in OnParseLoggedOut.GetInvocationList())
                {
                    yield return StartCoroutine(handler());
                }
            }

            ParseUser.LogOut();
            DebugLog.Log("[ParseStateManager] Logged out.");
        }
    }
}
