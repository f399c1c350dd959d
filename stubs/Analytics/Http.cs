// Stand-in for the HTTP client namespace src imports: the network rule that the HTTP stand-ins answer through (a request to this machine is really sent; any other host fails at once with a network error).
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace HTTP
{
    /// <summary>The outcome of one request: a status and body, or the network error that stopped it.</summary>
    internal sealed class HttpOutcome
    {
        public int StatusCode;
        public byte[] Body = new byte[0];
        public string Error;
    }

    internal static class NetworkRule
    {
        private static readonly HttpClient s_client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        /// <summary>
        /// Sends a GET to a loopback host for real; any other host answers, already completed, with
        /// a network error (no machine here reaches outside servers).
        /// </summary>
        public static Task<HttpOutcome> Get(Uri uri)
        {
            if (!uri.IsLoopback)
            {
                return Task.FromResult(new HttpOutcome { Error = "Network unreachable: " + uri.Host });
            }
            return SendLocal(uri);
        }

        private static async Task<HttpOutcome> SendLocal(Uri uri)
        {
            try
            {
                using (HttpResponseMessage response = await s_client.GetAsync(uri).ConfigureAwait(false))
                {
                    byte[] body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    return new HttpOutcome { StatusCode = (int)response.StatusCode, Body = body };
                }
            }
            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException)
            {
                return new HttpOutcome { Error = e.Message };
            }
        }
    }
}
