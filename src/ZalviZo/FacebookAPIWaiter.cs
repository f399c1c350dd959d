using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using Facebook.Unity;
using UnityEngine;

namespace ZalviZo
{
    /// <summary>
    /// Makes one Graph API call at once and lets a coroutine poll for its answer once per frame.
    /// </summary>
    public class FacebookAPIWaiter
    {
        private static readonly Regex s_dispositionParameter = new Regex("[;\\s](?<key>name|filename)\\s*=\\s*(?:\"(?<value>[^\"]*)\"|(?<value>[^;\\r\\n]*))", RegexOptions.IgnoreCase);

        private readonly string m_query;
        private readonly bool m_logErrors;
        private IGraphResult m_response;

        /// <summary>
        /// With logErrors set, a failed call is logged as a warning here; callers that report the
        /// failure themselves pass false.
        /// </summary>
        public FacebookAPIWaiter(string query, HttpMethod method, bool logErrors) : this(query, method, null, logErrors)
        {
        }

        public FacebookAPIWaiter(string query, HttpMethod method, Dictionary<string, string> formData, bool logErrors)
        {
            m_query = query;
            m_logErrors = logErrors;
            FB.API(query, method, HandleResponse, formData);
        }

        /// <summary>
        /// POSTs the form's text fields. FB.API sends text fields only, so a file the form holds
        /// (AddBinaryData) is left out with a warning.
        /// </summary>
        public FacebookAPIWaiter(string query, WWWForm form) : this(query, HttpMethod.POST, FieldsOf(form, query), true)
        {
        }

        public bool IsDone()
        {
            return m_response != null;
        }

        /// <summary>
        /// Done with no error and not cancelled.
        /// </summary>
        public bool WasSuccess()
        {
            return m_response != null && string.IsNullOrEmpty(m_response.Error) && !m_response.Cancelled;
        }

        /// <summary>
        /// The Graph answer, or null until the call is done.
        /// </summary>
        public IGraphResult GetGraphResponse()
        {
            return m_response;
        }

        /// <summary>
        /// The answer's raw JSON when the call succeeded, otherwise null.
        /// </summary>
        public string GetResult()
        {
            return WasSuccess() ? m_response.RawResult : null;
        }

        private void HandleResponse(IGraphResult result)
        {
            m_response = result;

            if (m_logErrors && !WasSuccess())
            {
                DebugLog.LogWarning("[FacebookAPIWaiter] " + m_query + " failed: " + (result.Cancelled ? "cancelled" : result.Error));
            }
        }

        /// <summary>
        /// Reads the fields back out of the form's encoded body: URL-encoded, or multipart form
        /// data once the form holds a file.
        /// </summary>
        private static Dictionary<string, string> FieldsOf(WWWForm form, string query)
        {
            Dictionary<string, string> fields = new Dictionary<string, string>();
            byte[] body = form.data;
            string contentType;
            if (!form.headers.TryGetValue("Content-Type", out contentType))
            {
                contentType = string.Empty;
            }

            int boundaryIndex = contentType.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
            if (contentType.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase) && boundaryIndex >= 0)
            {
                string boundary = contentType.Substring(boundaryIndex + "boundary=".Length).Split(';')[0].Trim().Trim('"');
                AddMultipartFields(body, boundary, query, fields);
            }
            else
            {
                AddUrlEncodedFields(Encoding.UTF8.GetString(body), fields);
            }

            return fields;
        }

        /// <summary>
        /// For example "caption=Hello+there&amp;tag=a%26b" gives caption "Hello there" and tag "a&amp;b".
        /// </summary>
        private static void AddUrlEncodedFields(string body, Dictionary<string, string> fields)
        {
            foreach (string pair in body.Split('&'))
            {
                if (pair.Length == 0)
                {
                    continue;
                }

                int equalsIndex = pair.IndexOf('=');
                string name = equalsIndex < 0 ? pair : pair.Substring(0, equalsIndex);
                string value = equalsIndex < 0 ? string.Empty : pair.Substring(equalsIndex + 1);
                fields[Uri.UnescapeDataString(name.Replace('+', ' '))] = Uri.UnescapeDataString(value.Replace('+', ' '));
            }
        }

        /// <summary>
        /// The body is split on the boundary as Latin-1 text, which keeps every byte as one
        /// character, and each text part is then read back as UTF-8.
        /// </summary>
        private static void AddMultipartFields(byte[] body, string boundary, string query, Dictionary<string, string> fields)
        {
            string[] parts = Encoding.Latin1.GetString(body).Split(new string[] { "--" + boundary }, StringSplitOptions.None);

            // parts[0] is whatever comes before the first boundary; the closing boundary is
            // followed by "--".
            for (int partIndex = 1; partIndex < parts.Length && !parts[partIndex].StartsWith("--"); ++partIndex)
            {
                string part = parts[partIndex];
                int headerEnd = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                if (headerEnd < 0)
                {
                    continue;
                }

                string name = null;
                string fileName = null;
                foreach (Match match in s_dispositionParameter.Matches(part.Substring(0, headerEnd)))
                {
                    if (string.Equals(match.Groups["key"].Value, "name", StringComparison.OrdinalIgnoreCase))
                    {
                        name = match.Groups["value"].Value;
                    }
                    else
                    {
                        fileName = match.Groups["value"].Value;
                    }
                }

                if (name == null)
                {
                    continue;
                }

                string content = part.Substring(headerEnd + 4);
                if (content.EndsWith("\r\n", StringComparison.Ordinal))
                {
                    content = content.Substring(0, content.Length - 2);
                }

                if (fileName != null)
                {
                    DebugLog.LogWarning("[FacebookAPIWaiter] " + query + ": the file " + fileName + " (" + content.Length + " bytes, field \"" + name + "\") cannot be sent through FB.API and is left out.");
                }
                else
                {
                    fields[name] = Encoding.UTF8.GetString(Encoding.Latin1.GetBytes(content));
                }
            }
        }
    }
}
