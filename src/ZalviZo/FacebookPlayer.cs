/*
 * FacebookPlayer stands for the logged-in user. It owns a FacebookProfileData for "me" that
 * requests name, gender, score and permissions, and it posts photos and checks or requests
 * permissions. FacebookProfileData holds one Graph node's fields as a MiniJSON dictionary.
 * RefreshProfileData fetches "id?fields=..." and replaces that dictionary, then runs a one-shot
 * callback and raises ProfileDataDidRefresh. RequestField adds a field to the requested list and
 * refetches. Coroutines are started on the FacebookManager instance, because these classes are not
 * MonoBehaviours.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.MiniJSON;
using Facebook.Unity;
using UnityEngine;

namespace ZalviZo
{
    public class FacebookPlayer
    {
        private bool m_busy;
        private FacebookProfileData m_profileData;

        public FacebookPlayer()
        {
            // Produces "name,gender,score,permissions".
            string profileFields = "name" + "," + "gender" + "," + "score" + "," + "permissions";
            m_profileData = new FacebookProfileData("me", profileFields);
        }

        public bool IsBusy
        {
            // Busy while a photo post or permission request is in flight, or while the profile is
            // refreshing.
            get { return m_busy || m_profileData.IsBusy; }
        }

        public FacebookProfileData ProfileData
        {
            get { return m_profileData; }
        }

        public IEnumerator DoPost(Texture2D texture, FacebookCallback callback)
        {
            m_busy = true;
            WWWForm wwwForm = new WWWForm();
            byte[] texturePng = texture.EncodeToPNG();

            wwwForm.AddBinaryData("image", texturePng, "Picture.png");
            FacebookAPIWaiter apiWaiter = new FacebookAPIWaiter("me/photos?source=Picture.png", wwwForm);

            while (!apiWaiter.IsDone())
            {
                yield return null;
            }

            // Cleared before the callback, so the callback sees the player as not busy.
            m_busy = false;

            if (callback != null)
            {
                callback(apiWaiter.WasSuccess());
            }
        }

        public bool HasPermission(string permissionId)
        {
            DebugLog.Log("[FacebookPlayer] Has permission " + permissionId + "?");
            if (ProfileData.HasField("permissions"))
            {
                // Reads a shape of {"data":[{"permission":..., "status":...}, ...]}.
                Dictionary<string, object> permissions = ProfileData.ValueForField("permissions") as Dictionary<string, object>;

                if (permissions.ContainsKey("data"))
                {
                    List<object> permissionData = permissions["data"] as List<object>;

                    foreach (Dictionary<string, object> pd in permissionData)
                    {
                        var permission = (string)pd["permission"];
                        var matches = permission == permissionId;
                        // Only status "granted" counts. An entry
                        // {"permission":"user_friends","status":"declined"} matches but is not
                        // granted, so the loop moves on.
                        var granted = (string)pd["status"] == "granted";
                        DebugLog.Log("[FacebookPlayer] Permission: " + permission + ":[ matches: " + matches + ", granted: " + granted + "]");
                        if (matches && granted)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        public void GrantPermission(string permissionId, Action callback = null)
        {
            // HasPermission compares the whole string with each entry. A comma-separated list such
            // as "a,b" therefore never matches and is always requested.
            if (!HasPermission(permissionId))
            {
                m_busy = true;
                FacebookDelegate<ILoginResult> loginDelegate = result =>
                {
                    m_busy = false;

                    if (!string.IsNullOrEmpty(result.Error))
                    {
                        DebugLog.LogWarning("[FacebookPlayer] GrantPermission Failed. Reason: " + result.Error);
                    }
                    else
                    {
                        DebugLog.Log("[FacebookPlayer] GrantPermission Succeeded: " + result.RawResult);
                        // Refreshes the profile so that later HasPermission calls see the new
                        // grants.
                        FacebookManager.Instance.StartCoroutine(ProfileData.RefreshProfileData());
                    }

                    // The callback runs after both success and error.
                    if(callback != null)
                    {
                        callback();
                    }
                };

                // If the string contains publish_actions, the whole list goes through the publish
                // login.
                if (permissionId.Contains("publish_actions"))
                {
                    FB.LogInWithPublishPermissions(permissionId.Split(",".ToCharArray()), loginDelegate);
                }
                else
                {
                    FB.LogInWithReadPermissions(permissionId.Split(",".ToCharArray()), loginDelegate);
                }
            }
            else if (callback != null)
            {
                callback();
            }
        }
    }

    public class FacebookProfileData
    {
        private string m_fields;
        private Action m_refreshCallback;
        private Dictionary<string, object> m_profile;

        public FacebookProfileData(Dictionary<string, object> data)
        {
            // The data must hold a string "id"; m_fields stays null here.
            Id = (string) data["id"];
            m_profile = data;
        }

        public FacebookProfileData(string id, string fields)
        {
            m_fields = fields;
            // m_profile stays null until a refresh, so HasData is false.
            Id = id;
        }

        public event Action<FacebookProfileData> ProfileDataDidRefresh;

        public bool HasData
        {
            get { return m_profile != null; }
        }

        public bool IsBusy { get; private set; }

        public string Name
        {
            get
            {
                object name = null;
                if (m_profile != null)
                {
                    m_profile.TryGetValue("name", out name);
                }

                // Null when there is no profile or no "name" key.
                return (string)name;
            }
        }

        /// <summary>
        /// The node queried, such as "me"; RawId is the id returned inside the data.
        /// </summary>
        public string Id { get; private set; }

        public string RawId
        {
            get
            {
                object id = null;
                if (m_profile != null)
                {
                    m_profile.TryGetValue("id", out id);
                }

                return (string)id;
            }
        }

        public bool HasField(string field)
        {
            DebugLog.Log("[FacebookProfileData] Has Field: " + field);
            if (m_profile != null)
            {
                bool hasInResponse = m_profile.ContainsKey(field);
                // Substring check: with m_fields "name,gender", "name" passes and so does "gen".
                // When m_fields is null, only the response keys count.
                bool hasInRequest = (m_fields != null) ? m_fields.Contains(field) : true;
                return hasInResponse && hasInRequest;
            }
            DebugLog.LogError("[FacebookProfileData] HasField - Null Profile!");
            return false;
        }

        public void RequestField(string field, Action callback = null)
        {
            if (!HasField(field))
            {
                // Holds only one pending callback; a second RequestField before the refresh ends
                // replaces the first.
                m_refreshCallback = callback;
                if (m_fields == null && m_profile != null)
                {
                    // Seeds the field list from the existing keys so the refetch keeps them. Keys
                    // id and name plus "picture" give "id,name,picture".
                    m_fields = string.Join(",", m_profile.Keys);
                }
                m_fields = string.IsNullOrEmpty(m_fields) ? field : m_fields + "," + field;
                FacebookManager.Instance.StartCoroutine(RefreshProfileData());
            }
            else if (callback != null)
            {
                callback();
            }
        }

        public object ValueForField(string field)
        {
            if (HasField(field))
            {
                object obj = null;

                m_profile.TryGetValue(field, out obj);
                return obj;
            }

            DebugLog.LogError("[FacebookProfileData] Could not find field \"" + field + "\" on friend: " + Name + " (" + Id + ")");
            return null;
        }

        public IEnumerator RefreshProfileData()
        {
            IsBusy = true;
            // Gives "me?fields=name,gender,score,permissions"; a null m_fields gives "me?fields=".
            string apiQuery = Id + "?fields=" + m_fields;
            DebugLog.Log("[FacebookProfileData] RefreshProfileData: " + apiQuery);
            FacebookAPIWaiter apiWaiter = new FacebookAPIWaiter(apiQuery, HttpMethod.GET, true);
            while (!apiWaiter.IsDone())
            {
                yield return null;
            }

            GetProfileDataCallback(apiWaiter.GetGraphResponse());
        }

        public override string ToString()
        {
            return string.Format("[FacebookProfileData: HasData={0}, IsBusy={1}, Name={2}, Id={3}, RawId={4}]", HasData, IsBusy, Name, Id, RawId);
        }

        private void GetProfileDataCallback(IGraphResult response)
        {
            // On error the previous m_profile is kept and ProfileDataDidRefresh is not raised.
            if (!String.IsNullOrEmpty(response.Error))
            {
                DebugLog.Log("[FacebookProfileData] FB Error: " + response.Error);
                IsBusy = false;

                if (m_refreshCallback != null)
                {
                    m_refreshCallback();
                    m_refreshCallback = null;
                }
            }
            else
            {

                // An empty raw result leaves an empty dictionary, so HasData becomes true. JSON
                // that is not an object makes the "as" cast give null.
                m_profile = new Dictionary<string, object>();
                if (!String.IsNullOrEmpty(response.RawResult))
                {
                    m_profile = Json.Deserialize(response.RawResult) as Dictionary<string, object>;
                }

                // Cleared before the callbacks, so they see the data as not busy.
                IsBusy = false;

                if (m_refreshCallback != null)
                {
                    m_refreshCallback();
                    m_refreshCallback = null;
                }

                if (ProfileDataDidRefresh != null)
                {
                    ProfileDataDidRefresh(this);
                }
            }
        }
    }
}
