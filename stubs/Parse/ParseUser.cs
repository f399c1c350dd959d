// Stand-in for the Parse SDK: the player's user, an anonymous one created on first log-in and kept in the local store.
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Parse.Internal;

namespace Parse
{
    [ParseClassName("_User")]
    public class ParseUser : ParseObject
    {
        private const string SessionFile = "_CurrentUser.json";

        private static readonly object s_sessionLock = new object();
        private static ParseUser s_currentUser;
        private static string s_sessionFolder;

        /// <summary>
        /// The logged-in user, restored from the store when the game starts; null when logged out.
        /// </summary>
        public static ParseUser CurrentUser
        {
            get
            {
                lock (s_sessionLock)
                {
                    string folder = ParseStore.Folder;
                    if (s_sessionFolder != folder)
                    {
                        s_sessionFolder = folder;
                        string session = ParseStore.ReadText(SessionFile);
                        string objectId = session == null ? null : (string)JObject.Parse(session)["objectId"];
                        s_currentUser = objectId == null ? null : ParseStore.Load("_User", objectId) as ParseUser;
                    }
                    return s_currentUser;
                }
            }
        }

        /// <summary>
        /// Keeps the current user, or creates and saves a new anonymous one when there is none.
        /// </summary>
        public static Task<ParseUser> LogInAnonymouslyAsync()
        {
            lock (s_sessionLock)
            {
                ParseUser user = CurrentUser;
                if (user == null)
                {
                    user = new ParseUser();
                    ParseStore.Save(user);
                    JObject session = new JObject();
                    session["objectId"] = user.ObjectId;
                    ParseStore.WriteText(SessionFile, session.ToString());
                    s_currentUser = user;
                }
                return Task.FromResult(user);
            }
        }

        /// <summary>
        /// Forgets the current user; its stored data stays, and the next log-in creates a new user.
        /// </summary>
        public static void LogOut()
        {
            lock (s_sessionLock)
            {
                s_sessionFolder = ParseStore.Folder;
                ParseStore.WriteText(SessionFile, null);
                s_currentUser = null;
            }
        }
    }
}
