using System.Collections;
using System.Collections.Generic;
using Facebook.MiniJSON;
using Facebook.Unity;

namespace ZalviZo
{
    /// <summary>
    /// The signed-in player's friends who also play the game, as Facebook lists them (the
    /// user_friends permission), one profile per friend.
    /// </summary>
    public class FacebookFriendList
    {
        private const string c_friendsQuery = "me/friends?fields=id,name";

        private List<FacebookProfileData> m_allFriends = new List<FacebookProfileData>();

        /// <summary>
        /// Empty until a refresh has succeeded.
        /// </summary>
        public List<FacebookProfileData> AllFriends
        {
            get { return m_allFriends; }
        }

        /// <summary>
        /// True once a refresh has fetched every page of the list.
        /// </summary>
        public bool GotData { get; private set; }

        /// <summary>
        /// Run as a coroutine. Fetches the list page by page; the new list replaces the old one
        /// only when every page arrived, so a failed refresh keeps what was there.
        /// </summary>
        public IEnumerator RefreshFriendData()
        {
            List<FacebookProfileData> friends = new List<FacebookProfileData>();
            string query = c_friendsQuery;

            while (query != null)
            {
                FacebookAPIWaiter apiWaiter = new FacebookAPIWaiter(query, HttpMethod.GET, true);
                while (!apiWaiter.IsDone())
                {
                    yield return null;
                }

                Dictionary<string, object> page = apiWaiter.WasSuccess() ? Json.Deserialize(apiWaiter.GetResult()) as Dictionary<string, object> : null;
                if (page == null)
                {
                    DebugLog.Log("[FacebookFriendList] RefreshFriendData failed; keeping " + m_allFriends.Count + " friends.");
                    yield break;
                }

                AddFriends(page, friends);
                query = NextPageQuery(page);
            }

            m_allFriends = friends;
            GotData = true;
            DebugLog.Log("[FacebookFriendList] Got " + m_allFriends.Count + " friends.");
        }

        /// <summary>
        /// Entries without a string id are skipped.
        /// </summary>
        private static void AddFriends(Dictionary<string, object> page, List<FacebookProfileData> friends)
        {
            object data;
            if (page.TryGetValue("data", out data) && data is List<object>)
            {
                foreach (object entry in (List<object>)data)
                {
                    Dictionary<string, object> friend = entry as Dictionary<string, object>;
                    object id;
                    if (friend != null && friend.TryGetValue("id", out id) && id is string)
                    {
                        friends.Add(new FacebookProfileData(friend));
                    }
                }
            }
        }

        /// <summary>
        /// The query for the page after this one, or null when paging.next says there is none.
        /// </summary>
        private static string NextPageQuery(Dictionary<string, object> page)
        {
            object paging;
            if (!page.TryGetValue("paging", out paging) || !(paging is Dictionary<string, object>))
            {
                return null;
            }

            Dictionary<string, object> pagingData = (Dictionary<string, object>)paging;
            object cursors;
            object after;
            if (pagingData.ContainsKey("next")
                && pagingData.TryGetValue("cursors", out cursors) && cursors is Dictionary<string, object>
                && ((Dictionary<string, object>)cursors).TryGetValue("after", out after) && after is string)
            {
                return c_friendsQuery + "&after=" + System.Uri.EscapeDataString((string)after);
            }

            return null;
        }
    }
}
