/*
 * Wraps the Facebook Unity SDK in a singleton. Start calls FB.Init, and the init callback fetches
 * profile and friend data if a session already exists. A login runs as a coroutine that waits for
 * init and then asks for read and, optionally, publish permissions. On success, InitialiseProfile
 * keeps m_loggingIn set while it fetches, then clears it and raises OnLogInStateChanged(true).
 * Logout waits for m_loggingIn to clear, calls FB.LogOut, drops the cached profile and friend list
 * and raises OnLogInStateChanged(false). m_loggingIn is the shared busy flag that UI reads through
 * IsLoggingIn.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Facebook.MiniJSON;
using Facebook.Unity;
using UnityEngine;

namespace ZalviZo
{
    public class FacebookManager : Singleton<FacebookManager>
    {
        private FacebookPlayer m_profile;
        private FacebookFriendList m_friendList;
        private bool m_isInitialised;
        private bool m_loggingIn;

        public event Action<bool> OnLogInStateChanged;

        public bool IsInitialising
        {
            // True before Start and until the FB.Init callback sets m_isInitialised.
            get { return !m_isInitialised; }
        }

        public FacebookPlayer Profile
        {
            get { return m_profile; }
        }

        public FacebookFriendList FriendList
        {
            get { return m_friendList; }
        }

        public bool IsLoggedInToFacebook()
        {
            return FB.IsLoggedIn;
        }

        public bool IsLoggingIn()
        {
            return m_loggingIn;
        }

        public bool IsInitialised()
        {
            return m_isInitialised;
        }

        public bool HasInitialisedProfile()
        {
            if (m_isInitialised)
            {
                // Needs init to be complete and a profile whose data has already arrived.
                return Profile != null && Profile.ProfileData != null && Profile.ProfileData.HasData;
            }

            return false;
        }

        public bool HasInitialisedFriendList()
        {
            if (m_isInitialised)
            {
                return FriendList != null && FriendList.GotData;
            }

            return false;
        }

        public void FacebookLogin()
        {
            // The default login asks only for the "user_friends" read permission, with no
            // callback.
            FacebookLogin(null, false, "user_friends");
        }

        public void FacebookLogin(Action<bool> callback)
        {
            FacebookLogin(callback, false, "user_friends");
        }

        private IEnumerator LogInWithPermissions(IEnumerable<string> permissions, bool requiresPublishPermission, Action<IResult> resultFunc)
        {
            //Wait for Init:
            while (!m_isInitialised)
            {
                // Yields one frame at a time until the FB.Init callback sets the flag, so a login
                // requested before init waits instead of calling the SDK early.
                yield return null;
            }

            FacebookDelegate<ILoginResult> handleResult = result =>
            {
                resultFunc(result);
            };

            if (requiresPublishPermission)
            {
                //Request the read permissions first and the publish permissions afterwards.
                if (permissions.Count() > 0)
                {
                    // With read permissions present, the read login runs first and its result is
                    // ignored. A publish login with null permissions follows, and only that second
                    // result reaches resultFunc.
                    FB.LogInWithReadPermissions(
                        permissions,
                        (ILoginResult r) =>
                        {
                            FB.LogInWithPublishPermissions(null, handleResult);
                        }
                    );
                }
                else
                {
                    // With an empty list, the publish login is requested directly.
                    FB.LogInWithPublishPermissions(permissions, handleResult);
                }
            }
            else
            {
                FB.LogInWithReadPermissions(permissions, handleResult);
            }
        }

        public void FacebookLogin(Action<bool> callback, bool withPublish, params string[] additionalPermissions)
        {
            // Blocks overlapping logins. When already busy or logged in, the callback gets the
            // current status instead.
            if (!m_loggingIn && !FB.IsLoggedIn)
            {
                m_loggingIn = true;
                StartCoroutine(LogInWithPermissions(additionalPermissions, withPublish, result =>
                    {
                        if (result != null)
                        {
                            //Check for success or failure..
                            bool success = !result.Cancelled && String.IsNullOrEmpty(result.Error);

                            // Success keeps m_loggingIn set, so the UI stays in its logging-in
                            // state until InitialiseProfile clears it. Cancel or error clears it
                            // at once.
                            m_loggingIn = success;

                            if (callback != null)
                            {
                                callback.Invoke(success);
                            }
                        }

                        // Started for every result, even a null one; it does nothing unless the
                        // SDK reports a session.
                        StartCoroutine(InitialiseProfile());
                    }
                ));
            }
            else if (callback != null)
            {
                // Already logged in and idle gives true; a login still in progress gives false.
                callback.Invoke(!m_loggingIn && FB.IsLoggedIn);
            }
        }

        public void FacebookLogout()
        {
            StartCoroutine(DoLogOut());
        }

        /// <summary>
        /// Does nothing when not logged in; callers yield on this coroutine to wait for the POST to
        /// finish.
        /// </summary>
        public IEnumerator PostScore(int score)
        {
            if (FB.IsLoggedIn)
            {
                Dictionary<string, string> scoreObject = new Dictionary<string, string>();
                scoreObject.Add("score", score.ToString());

                FacebookAPIWaiter waiter = new FacebookAPIWaiter("/me/scores", HttpMethod.POST, scoreObject, true);
                while (!waiter.IsDone())
                {
                    yield return null;
                }
            }
        }

        public IEnumerator GetFriendsScores(FacebookDelegate<IGraphResult> callback)
        {
            // Queries the app's scores edge, built from FB.AppId.
            FacebookAPIWaiter waiter = new FacebookAPIWaiter(FB.AppId + "/scores", HttpMethod.GET, true);
            while (!waiter.IsDone())
            {
                yield return null;
            }

            // Called once the waiter is done, with whatever response it holds, error or not.
            callback(waiter.GetGraphResponse());
        }

        private void Start()
        {
            m_isInitialised = false;
            FB.Init(() =>
                {
                    m_isInitialised = true;
                    StartCoroutine(InitialiseProfile());
                }
            );
        }

        private IEnumerator InitialiseProfile()
        {
            // Without a session this coroutine ends immediately and raises no event.
            if (FB.IsLoggedIn)
            {
                m_loggingIn = true;
                DebugLog.Log("[FacebookManager] Logged in - Fetching Profile + Friend Info.");
                // Existing profile and friend objects are kept and not refetched. Only DoLogOut
                // clears them, so the next login builds fresh ones.
                if (m_profile == null)
                {
                    m_profile = new FacebookPlayer();
                    // Yields until the nested refresh finishes, so the friend fetch and the event
                    // come after the profile data.
                    yield return StartCoroutine(m_profile.ProfileData.RefreshProfileData());
                }

                if (m_friendList == null)
                {
                    m_friendList = new FacebookFriendList();
                    yield return StartCoroutine(m_friendList.RefreshFriendData());
                }
                DebugLog.Log("[FacebookManager] Logged in + Fetched all Data.");

                m_loggingIn = false;

                if (OnLogInStateChanged != null)
                {
                    OnLogInStateChanged(true);
                }
            }
        }

        private IEnumerator DoLogOut()
        {
            DebugLog.Log("[FacebookManager] DoLogOut");
            // Waits out any login or profile fetch in progress, so its completion cannot reset
            // state after the logout.
            while (m_loggingIn)
            {
                yield return null;
            }

            FB.LogOut();

            m_loggingIn = false;
            m_profile = null;
            m_friendList = null;
            DebugLog.Log("[FacebookManager] DoLogOut Complete");

            if (OnLogInStateChanged != null)
            {
                OnLogInStateChanged(false);
            }
        }
    }
}
