/*
 * Wraps one app request read from a Graph API JSON object. The constructors read the JObject
 * fields directly to build the nested application and user records. The opt-in JsonObject
 * attributes only mark which properties a JSON serializer writes. DeleteRequest must run as a
 * coroutine. It issues the DELETE call and yields each frame until the response callback fires. It
 * then stores the outcome in MarkedForDeletion and passes it to the optional callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Facebook.Unity;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

[JsonObject(MemberSerialization.OptIn)]
public class FacebookAppRequest
{
    /// <summary>
    /// Set only by DeleteRequest once the Graph reply arrives. It stays false when the call reports
    /// an error or the reply's success flag is false.
    /// </summary>
    public bool MarkedForDeletion { get; private set; }

    [JsonProperty] public Application application { get; private set; }
    [JsonProperty] public DateTime created_time { get; private set; }
    [JsonProperty] public string id { get; private set; }
    [JsonProperty] public string data { get; private set; }
    [JsonProperty] public string message { get; private set; }
    [JsonProperty] public User from { get; private set; }
    [JsonProperty] public User to { get; private set; }

    [JsonObject]
    public class Application
    {
        public string name { get; private set; }
        public string app_namespace { get; private set; }
        public string id { get; private set; }

        public Application(JObject jsonData)
        {
            name = (string)jsonData["name"];
            // The JSON key is "namespace", which is stored as app_namespace.
            app_namespace = (string)jsonData["namespace"];
            id = (string)jsonData["id"];
        }

        public override string ToString()
        {
            return string.Format("[AppRequestApplication: name={0}, app_namespace={1} id={2}]", name, app_namespace, id);
        }
    }

    [JsonObject]
    public class User
    {
        public string id { get; private set; }
        public string name { get; private set; }

        public User(JObject jsonData)
        {
            id = (string)jsonData["id"];
            name = (string)jsonData["name"];
        }

        public override string ToString()
        {
            return string.Format("[AppRequestUser: id={0}, name={1}]", id, name);
        }
    }

    public FacebookAppRequest(JObject jsonData)
    {
        // A missing "application", "from" or "to" object casts to null, and indexing it in the
        // nested constructors throws, so the request cannot be built.
        application = new Application((JObject)jsonData["application"]);
        // DateTime.Parse throws when created_time is absent or not a parseable date, so
        // construction fails as a whole.
        created_time = DateTime.Parse((string)jsonData["created_time"]);
        id = (string)jsonData["id"];
        data = (string)jsonData["data"];
        message = (string)jsonData["message"];
        from = new User((JObject)jsonData["from"]);
        to = new User((JObject)jsonData["to"]);
    }

    public IEnumerator DeleteRequest(Action<bool> callback = null)
    {
        bool done = false;
        bool success = false;

        // The path is built from this request's id. The lambda sets done, which the wait loop
        // below polls.
        FB.API("v2.2/" + id, HttpMethod.DELETE, (IGraphResult result) =>
        {
            string error = result.Error;
            if (string.IsNullOrEmpty(error))
            {
                // Reads the success flag from a raw body shaped like {"success":true}.
                var res = JsonConvert.DeserializeObject<Dictionary<string, bool>>(result.RawResult);
                success = res["success"];
            }
            else
            {
                DebugLog.LogWarning(error);
            }

            done = true;
        });

        // Yields once per frame until the response callback has run, so the code below always sees
        // the final success value.
        while (!done)
        {
            yield return null;
        }

        MarkedForDeletion = success;

        if (callback != null)
        {
            callback(success);
        }
    }

    public override string ToString()
    {
        return string.Format("[FacebookAppRequest: application={0}, created_time={1}, id={2}, data={3}, message={4}, from={5}, to={6}]",
            application, created_time, id, data, message, from, to);
    }
}
