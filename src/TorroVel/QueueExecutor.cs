using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace TorroVel
{
    /// <summary>
    /// Sends requests to the server one at a time, in the order they were queued, from Update (called once a
    /// frame). Each request is posted as JSON to the base URL plus its [API] path, with the client's identity
    /// (application key, user, session, version, platform, locale, device) and a signature in the headers.
    /// When no answer comes back, or the server answers 5xx, the request is tried again after a pause, up to
    /// MaxAttempts times; then, or when the server refuses it, its callback gets the Error. After a success
    /// the callback gets the answer, then every listener of the request's type.
    /// Persisted requests ([API(persisted = true)]) are also kept in storage until the server accepts them,
    /// and QueuePersistedRequests (after login) queues again the ones not already waiting.
    /// </summary>
    public class QueueExecutor
    {
        private const int MaxAttempts = 3;
        private const int MaxPersistedRequests = 500;
        private const float FirstRetryDelaySeconds = 2f;
        private const string PersistedRequestsStoreKey = "queue_persisted_requests";
        private const string SigningKeyPurpose = "TorroVel.RequestSigning";

        private readonly string m_baseUrl;
        private readonly string m_applicationKey;
        private readonly IPersistence m_persistence;
        private readonly IHttpExecutor m_httpExecutor;
        private readonly byte[] m_signingKey;

        private readonly List<QueuedRequest> m_queue = new List<QueuedRequest>();
        private readonly Dictionary<Type, List<Action<Type, Response>>> m_listeners = new Dictionary<Type, List<Action<Type, Response>>>();

        /// <summary>
        /// True while the request at the front of the queue is out and its answer not yet handled.
        /// </summary>
        private bool m_sending;

        /// <summary>
        /// The front request is not sent again before this time (realtimeSinceStartup) after a failed attempt.
        /// </summary>
        private float m_nextAttemptTime;

        public QueueExecutor(string baseUrl, string applicationKey, IPersistence persistence, IHttpExecutor httpExecutor, byte[] sharedKey)
        {
            m_baseUrl = baseUrl;
            m_applicationKey = applicationKey;
            m_persistence = persistence;
            m_httpExecutor = httpExecutor;
            m_signingKey = Encryption.DeriveKey(sharedKey, SigningKeyPurpose);
        }

        /// <summary>
        /// The player's server id; 0 until the server has given one.
        /// </summary>
        public long UserId { get; set; }

        /// <summary>
        /// The session the server gave at login; null before.
        /// </summary>
        public string Session { get; set; }

        public string Version { get; set; }
        public string Locale { get; set; }
        public string Platform { get; set; }
        public string UserAgent { get; set; }
        public string DeviceModel { get; set; }
        public string OSVersion { get; set; }

        /// <summary>
        /// How many queued requests are not finished yet, the one out now included. Inside a callback or a
        /// listener the request being answered no longer counts.
        /// </summary>
        public int GetRequestsOut()
        {
            return m_queue.Count;
        }

        /// <summary>
        /// Calls listener with the request's type and the answer after every successful request of any of
        /// the given types.
        /// </summary>
        public void ListenToRequests(Action<Type, Response> listener, params Type[] requestTypes)
        {
            foreach (Type requestType in requestTypes)
            {
                List<Action<Type, Response>> listeners;
                if (!m_listeners.TryGetValue(requestType, out listeners))
                {
                    listeners = new List<Action<Type, Response>>();
                    m_listeners.Add(requestType, listeners);
                }
                listeners.Add(listener);
            }
        }

        /// <summary>
        /// Queues request behind those already waiting. callback, when given, gets either the answer and a
        /// null error, or null and the error.
        /// </summary>
        public void QueueRequest<T>(Request<T> request, Action<T, Error> callback = null) where T : Response
        {
            QueuedRequest queued = new QueuedRequest();
            queued.Id = Guid.NewGuid().ToString("N");
            queued.StoredTypeName = GetStoredTypeName(request.GetType());
            queued.Body = JsonConvert.SerializeObject(request, Velrono.SerializerSettings);
            if (callback != null)
            {
                queued.Callback = (response, error) => callback((T)response, error);
            }

            if (!Prepare(queued, request.GetType()))
            {
                Complete(queued, null, new Error("Request " + request.GetType().Name + " has no [API] attribute"));
                return;
            }

            if (queued.Api.persisted)
            {
                List<QueuedRequest> stored = ReadPersistedRequests();
                if (stored.Count >= MaxPersistedRequests)
                {
                    // Long offline play would otherwise grow the store without end; the oldest goes first.
                    DebugLog.LogWarning("[QueueExecutor] Too many stored requests, dropping the oldest (" + stored[0].StoredTypeName + ")");
                    stored.RemoveAt(0);
                }
                stored.Add(queued);
                m_persistence.Put(PersistedRequestsStoreKey, stored);
            }
            m_queue.Add(queued);
        }

        /// <summary>
        /// Queues again every stored persisted request that is not already waiting, e.g. those left from an
        /// earlier run. Their callbacks did not survive; only listeners hear of them.
        /// </summary>
        public void QueuePersistedRequests()
        {
            foreach (QueuedRequest stored in ReadPersistedRequests())
            {
                if (m_queue.Exists(queued => queued.Id == stored.Id))
                {
                    continue;
                }

                Type requestType = Type.GetType(stored.StoredTypeName);
                if (requestType == null || !Prepare(stored, requestType))
                {
                    DebugLog.LogWarning("[QueueExecutor] Stored request of unknown type " + stored.StoredTypeName + " left out");
                    continue;
                }
                m_queue.Add(stored);
            }
        }

        /// <summary>
        /// Sends the front request when none is out and its retry pause, if any, is over.
        /// </summary>
        public void Update()
        {
            if (m_sending || m_queue.Count == 0 || Time.realtimeSinceStartup < m_nextAttemptTime)
            {
                return;
            }

            QueuedRequest queued = m_queue[0];
            queued.Attempts++;
            m_sending = true;

            string timestamp = Encryption.GetEpochTimestamp().ToString(CultureInfo.InvariantCulture);
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Content-Type", "application/json");
            headers.Add("X-Request-Id", queued.Id);
            headers.Add("X-Application-Key", m_applicationKey);
            headers.Add("X-User-Id", UserId.ToString(CultureInfo.InvariantCulture));
            headers.Add("X-Timestamp", timestamp);
            // The signature covers when, what and to which method, so a captured request cannot be altered
            // or sent to another method.
            headers.Add("X-Signature", Encryption.Sign(m_signingKey, timestamp + "\n" + queued.Api.Path + "\n" + queued.Body));
            AddHeaderIfSet(headers, "User-Agent", UserAgent);
            AddHeaderIfSet(headers, "X-Session", Session);
            AddHeaderIfSet(headers, "X-Client-Version", Version);
            AddHeaderIfSet(headers, "X-Platform", Platform);
            AddHeaderIfSet(headers, "X-Locale", Locale);
            AddHeaderIfSet(headers, "X-Device-Model", DeviceModel);
            AddHeaderIfSet(headers, "X-OS-Version", OSVersion);

            m_httpExecutor.Post(m_baseUrl + queued.Api.Path, Encoding.UTF8.GetBytes(queued.Body), headers,
                (statusCode, text, error) => OnAnswered(queued, statusCode, text, error));
        }

        private void OnAnswered(QueuedRequest queued, int statusCode, string text, string error)
        {
            m_sending = false;

            if (error == null && statusCode >= 200 && statusCode < 300)
            {
                Response response;
                try
                {
                    // An empty answer (or JSON null) is an answer with nothing in it.
                    response = string.IsNullOrWhiteSpace(text)
                        ? null
                        : (Response)JsonConvert.DeserializeObject(text, queued.ResponseType, Velrono.SerializerSettings);
                    response = response ?? (Response)Activator.CreateInstance(queued.ResponseType);
                }
                catch (JsonException e)
                {
                    Finish(queued, null, new Error("Unreadable answer to " + queued.Api.Path + ": " + e.Message));
                    return;
                }

                if (queued.Api.persisted)
                {
                    List<QueuedRequest> stored = ReadPersistedRequests();
                    stored.RemoveAll(entry => entry.Id == queued.Id);
                    m_persistence.Put(PersistedRequestsStoreKey, stored);
                }
                Finish(queued, response, null);
                return;
            }

            string message = error ?? ("HTTP " + statusCode);
            // No answer, or the server failing (5xx), may pass; a refusal (4xx) will not.
            bool worthRetrying = statusCode == 0 || statusCode >= 500;
            if (worthRetrying && queued.Attempts < MaxAttempts)
            {
                // Pauses double with each attempt: 2s, then 4s.
                float delay = FirstRetryDelaySeconds * (1 << (queued.Attempts - 1));
                m_nextAttemptTime = Time.realtimeSinceStartup + delay;
                DebugLog.LogWarning("[QueueExecutor] " + queued.Api.Path + " failed (" + message + "), attempt " + queued.Attempts + " of " + MaxAttempts + ", retrying in " + delay + "s");
                return;
            }

            DebugLog.LogWarning("[QueueExecutor] " + queued.Api.Path + " failed (" + message + ") after " + queued.Attempts + " attempt(s)");
            Finish(queued, null, statusCode == 0 ? new Error(message) : new ServerError(message, ReadServerMessage(text, message)));
        }

        /// <summary>
        /// Takes the request off the queue before anyone is told, so the next one can go on the next frame.
        /// A persisted request that failed stays in storage for the next QueuePersistedRequests.
        /// </summary>
        private void Finish(QueuedRequest queued, Response response, Error error)
        {
            m_queue.Remove(queued);
            m_nextAttemptTime = 0f;
            Complete(queued, response, error);
        }

        private void Complete(QueuedRequest queued, Response response, Error error)
        {
            if (queued.Callback != null)
            {
                Notify(() => queued.Callback(response, error));
            }

            List<Action<Type, Response>> listeners;
            if (error == null && m_listeners.TryGetValue(queued.RequestType, out listeners))
            {
                // Copied, so a listener may add listeners.
                foreach (Action<Type, Response> listener in listeners.ToArray())
                {
                    Notify(() => listener(queued.RequestType, response));
                }
            }
        }

        /// <summary>
        /// One failing callback or listener is logged and does not keep the others from hearing the answer.
        /// </summary>
        private static void Notify(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                DebugLog.LogError("[QueueExecutor] " + e);
            }
        }

        /// <summary>
        /// The server's message from a refusal, {"error": "..."}; the raw text when it is not that, and
        /// fallback when there is no text.
        /// </summary>
        private static string ReadServerMessage(string text, string fallback)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return fallback;
            }

            try
            {
                JObject answer = JObject.Parse(text);
                JToken serverMessage = answer["error"];
                if (serverMessage != null && serverMessage.Type == JTokenType.String)
                {
                    return (string)serverMessage;
                }
            }
            catch (JsonException)
            {
                // Not JSON: the text itself is the message.
            }
            return text;
        }

        /// <summary>
        /// Fills in what the queue needs at run time from the request's class: its [API] attribute and the
        /// answer type T of its Request&lt;T&gt; base. False when the class has no [API].
        /// </summary>
        private static bool Prepare(QueuedRequest queued, Type requestType)
        {
            queued.RequestType = requestType;
            queued.Api = requestType.GetCustomAttribute<APIAttribute>();
            for (Type type = requestType; type != null; type = type.BaseType)
            {
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Request<>))
                {
                    queued.ResponseType = type.GetGenericArguments()[0];
                    break;
                }
            }
            return queued.Api != null && queued.ResponseType != null;
        }

        private List<QueuedRequest> ReadPersistedRequests()
        {
            return m_persistence.Get<List<QueuedRequest>>(PersistedRequestsStoreKey) ?? new List<QueuedRequest>();
        }

        private static void AddHeaderIfSet(Dictionary<string, string> headers, string name, string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                headers.Add(name, value);
            }
        }

        /// <summary>
        /// The request's type as stored: full name and assembly without version, so stored requests still
        /// resolve after an update.
        /// </summary>
        private static string GetStoredTypeName(Type type)
        {
            return type.FullName + ", " + type.Assembly.GetName().Name;
        }

        /// <summary>
        /// A request in the queue. Id, StoredTypeName and Body are what storage keeps of a persisted request;
        /// the rest is rebuilt from the request's class or lives only in this run.
        /// </summary>
        [JsonObject(MemberSerialization.OptIn)]
        private sealed class QueuedRequest
        {
            [JsonProperty("id")]
            public string Id { get; set; }

            [JsonProperty("requestType")]
            public string StoredTypeName { get; set; }

            [JsonProperty("body")]
            public string Body { get; set; }

            public Type RequestType { get; set; }
            public Type ResponseType { get; set; }
            public APIAttribute Api { get; set; }
            public Action<Response, Error> Callback { get; set; }
            public int Attempts { get; set; }
        }
    }
}
