// Stand-in for the Parse SDK: the app's remote config, which cannot be fetched because the game's server is not available.
using System;
using System.Threading.Tasks;

namespace Parse
{
    public class ParseConfig
    {
        /// <summary>The last config fetched: empty, since no fetch ever succeeds.</summary>
        public static ParseConfig CurrentConfig { get; } = new ParseConfig();

        public static Task<ParseConfig> GetAsync()
        {
            Console.Error.WriteLine("[Parse] Config fetch: the game's server is not available.");
            return Task.FromException<ParseConfig>(new InvalidOperationException("The game's server is not available: the config could not be fetched."));
        }

        /// <summary>The config holds no values.</summary>
        public bool TryGetValue<T>(string key, out T value)
        {
            value = default(T);
            return false;
        }
    }
}
