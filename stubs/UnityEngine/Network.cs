// Stand-in for the Unity engine: WWW requests (really sent to this machine, file:// read from disk, any other host an immediate network error) and WWW forms.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>Form fields and files for a POST, sent URL-encoded, or as multipart form data once it holds a file.</summary>
    public class WWWForm
    {
        private readonly List<KeyValuePair<string, string>> m_fields = new List<KeyValuePair<string, string>>();
        private readonly List<(string Field, byte[] Contents, string FileName)> m_files = new List<(string, byte[], string)>();

        public void AddField(string fieldName, string value)
        {
            m_fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
        }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName)
        {
            m_files.Add((fieldName, contents ?? new byte[0], fileName));
        }

        /// <summary>The encoded body, as it would be posted.</summary>
        public byte[] data
        {
            get { return ToContent().ReadAsByteArrayAsync().Result; }
        }

        /// <summary>The headers the body needs (its content type).</summary>
        public Dictionary<string, string> headers
        {
            get { return new Dictionary<string, string> { { "Content-Type", ToContent().Headers.ContentType.ToString() } }; }
        }

        internal HttpContent ToContent()
        {
            if (m_files.Count == 0)
            {
                return new FormUrlEncodedContent(m_fields);
            }
            MultipartFormDataContent content = new MultipartFormDataContent();
            foreach (KeyValuePair<string, string> field in m_fields)
            {
                content.Add(new StringContent(field.Value, Encoding.UTF8), field.Key);
            }
            foreach ((string field, byte[] contents, string fileName) in m_files)
            {
                content.Add(new ByteArrayContent(contents), field, fileName ?? field);
            }
            return content;
        }
    }

    /// <summary>
    /// A download that a coroutine can yield on until it is done. Only this machine is reachable: a
    /// URL on localhost (or another loopback address) is really fetched over HTTP, a file:// URL is
    /// read from disk, and any other host fails at once with a network error.
    /// </summary>
    public class WWW : CustomYieldInstruction
    {
        private static readonly HttpClient s_client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        private readonly Task m_request = Task.CompletedTask;
        private byte[] m_bytes = new byte[0];
        private string m_error;
        private Dictionary<string, string> m_responseHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>A GET.</summary>
        public WWW(string url) : this(url, () => new HttpRequestMessage(HttpMethod.Get, url))
        {
        }

        /// <summary>A POST of the form.</summary>
        public WWW(string url, WWWForm form) : this(url, () => new HttpRequestMessage(HttpMethod.Post, url) { Content = form.ToContent() })
        {
        }

        /// <summary>A POST of the bytes with the given request headers (a GET when there are no bytes).</summary>
        public WWW(string url, byte[] postData, Dictionary<string, string> headers) : this(url, () => Request(url, postData, headers))
        {
        }

        private WWW(string url, Func<HttpRequestMessage> request)
        {
            if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri))
            {
                m_error = "Malformed URL: " + url;
            }
            else if (uri.IsFile)
            {
                ReadFile(uri.LocalPath);
            }
            else if ((uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps) && uri.IsLoopback)
            {
                m_request = Send(request());
            }
            else
            {
                m_error = "Cannot resolve destination host: " + uri.Host;
            }
        }

        public bool isDone
        {
            get { return m_request.IsCompleted; }
        }

        /// <summary>Null while running and after success; the reason once the request has failed (for an HTTP error, its status code and reason).</summary>
        public string error
        {
            get { return isDone ? m_error : null; }
        }

        /// <summary>The body as UTF-8 text (empty until done).</summary>
        public string text
        {
            get { return isDone ? Encoding.UTF8.GetString(m_bytes) : ""; }
        }

        /// <summary>A new texture of the downloaded PNG or JPEG image; a blank 2x2 texture when the body is no image.</summary>
        public Texture2D texture
        {
            get
            {
                Texture2D result = new Texture2D(2, 2);
                if (isDone)
                {
                    result.LoadImage(m_bytes);
                }
                return result;
            }
        }

        /// <summary>The answer's headers under upper-case names, with its status line (e.g. "HTTP/1.1 404 Not Found") under STATUS; empty when no answer came.</summary>
        public Dictionary<string, string> responseHeaders
        {
            get { return isDone ? m_responseHeaders : new Dictionary<string, string>(); }
        }

        public override bool keepWaiting
        {
            get { return !isDone; }
        }

        /// <summary>Escapes the text for a URL as a form does: a space becomes '+'.</summary>
        public static string EscapeURL(string s)
        {
            return WebUtility.UrlEncode(s);
        }

        private static HttpRequestMessage Request(string url, byte[] postData, Dictionary<string, string> headers)
        {
            HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
            if (postData != null)
            {
                request.Content = new ByteArrayContent(postData);
            }
            if (headers != null)
            {
                foreach (KeyValuePair<string, string> header in headers)
                {
                    if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value))
                    {
                        request.Content?.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    }
                }
            }
            return request;
        }

        private void ReadFile(string path)
        {
            try
            {
                m_bytes = File.ReadAllBytes(path);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                m_error = "Couldn't open file " + path;
            }
        }

        private async Task Send(HttpRequestMessage request)
        {
            try
            {
                using (request)
                using (HttpResponseMessage response = await s_client.SendAsync(request).ConfigureAwait(false))
                {
                    m_bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    foreach (KeyValuePair<string, IEnumerable<string>> header in response.Headers.Concat(response.Content.Headers))
                    {
                        headers[header.Key.ToUpperInvariant()] = string.Join(", ", header.Value);
                    }
                    headers["STATUS"] = "HTTP/" + response.Version + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
                    m_responseHeaders = headers;
                    if (!response.IsSuccessStatusCode)
                    {
                        m_error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException)
            {
                m_error = e.Message;
            }
        }
    }
}
