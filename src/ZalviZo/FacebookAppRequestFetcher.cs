using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Facebook.Unity;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ZalviZo
{
    /// <summary>
    /// Fetches the app requests waiting for the signed-in player (gifts and asks from friends) on
    /// log-in and at each new session, and hands the whole list to the listeners.
    /// </summary>
    public class FacebookAppRequestFetcher : Singleton<FacebookAppRequestFetcher>
    {
        private const string c_appRequestsQuery = "me/apprequests?fields=id,application,created_time,data,message,from,to";

        private bool m_isFetching;

        /// <summary>
        /// Each fetch passes the full current list; logging out passes an empty one. A failed
        /// fetch passes nothing, so listeners keep the last list.
        /// </summary>
        public event Action<List<FacebookAppRequest>> OnAppRequestsFetched;

        private void Start()
        {
            Singleton<FacebookManager>.Instance.OnLogInStateChanged += HandleOnLogInStateChanged;
            Singleton<NewSessionDetector>.Instance.OnNewSessionStart += HandleOnNewSessionStart;
            StartCoroutine(FetchAppRequests());
        }

        private void HandleOnLogInStateChanged(bool loggedIn)
        {
            if (loggedIn)
            {
                StartCoroutine(FetchAppRequests());
            }
            else
            {
                Publish(new List<FacebookAppRequest>());
            }
        }

        private void HandleOnNewSessionStart()
        {
            StartCoroutine(FetchAppRequests());
        }

        /// <summary>
        /// Does nothing while logged out or while another fetch runs.
        /// </summary>
        private IEnumerator FetchAppRequests()
        {
            if (m_isFetching || !Singleton<FacebookManager>.Instance.IsLoggedInToFacebook())
            {
                yield break;
            }

            m_isFetching = true;
            FacebookAPIWaiter apiWaiter = new FacebookAPIWaiter(c_appRequestsQuery, HttpMethod.GET, true);
            while (!apiWaiter.IsDone())
            {
                yield return null;
            }
            m_isFetching = false;

            if (apiWaiter.WasSuccess())
            {
                Publish(ReadAppRequests(apiWaiter.GetResult()));
            }
        }

        /// <summary>
        /// Dates are kept as text so FacebookAppRequest parses created_time itself. Entries
        /// missing the application, sender, recipient or time cannot be read and are skipped.
        /// </summary>
        private static List<FacebookAppRequest> ReadAppRequests(string rawResult)
        {
            List<FacebookAppRequest> appRequests = new List<FacebookAppRequest>();
            if (string.IsNullOrEmpty(rawResult))
            {
                return appRequests;
            }

            JsonTextReader reader = new JsonTextReader(new StringReader(rawResult));
            reader.DateParseHandling = DateParseHandling.None;
            JObject response = JObject.Load(reader);

            JArray data = response["data"] as JArray;
            if (data != null)
            {
                foreach (JToken entry in data)
                {
                    JObject request = entry as JObject;
                    if (request != null
                        && request["application"] is JObject
                        && request["from"] is JObject
                        && request["to"] is JObject
                        && request["created_time"] != null && request["created_time"].Type == JTokenType.String)
                    {
                        appRequests.Add(new FacebookAppRequest(request));
                    }
                    else
                    {
                        DebugLog.LogWarning("[FacebookAppRequestFetcher] Skipped an app request that cannot be read: " + entry.ToString(Formatting.None));
                    }
                }
            }

            return appRequests;
        }

        private void Publish(List<FacebookAppRequest> appRequests)
        {
            DebugLog.Log("[FacebookAppRequestFetcher] " + appRequests.Count + " app requests.");
            if (OnAppRequestsFetched != null)
            {
                OnAppRequestsFetched(appRequests);
            }
        }
    }
}
