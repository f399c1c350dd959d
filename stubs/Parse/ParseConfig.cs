// Stand-in for the Parse SDK: the app's remote config, which cannot be fetched because the game's server is not available; the config fetched on an earlier run stays on the device (GAME_DATA_DIR/parse/config.json), as the SDK keeps it.
using System;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Parse.Internal;

namespace Parse
{
    public class ParseConfig
    {
        private const string CacheFile = "config.json";

        private readonly JObject m_values;

        private ParseConfig(JObject values)
        {
            m_values = values;
        }

        /// <summary>The config last fetched, as kept on the device: empty when none ever was.</summary>
        public static ParseConfig CurrentConfig
        {
            get
            {
                string text = ParseStore.ReadText(CacheFile);
                return new ParseConfig(text == null ? new JObject() : JObject.Parse(text));
            }
        }

        public static Task<ParseConfig> GetAsync()
        {
            Console.Error.WriteLine("[Parse] Config fetch: the game's server is not available.");
            return Task.FromException<ParseConfig>(new InvalidOperationException("The game's server is not available: the config could not be fetched."));
        }

        /// <summary>False when the config holds no such key or its value does not convert to a T.</summary>
        public bool TryGetValue<T>(string key, out T value)
        {
            JToken token;
            if (m_values.TryGetValue(key, out token))
            {
                try
                {
                    value = token.ToObject<T>();
                    return true;
                }
                catch (Exception e) when (e is FormatException || e is InvalidCastException || e is ArgumentException || e is Newtonsoft.Json.JsonException)
                {
                }
            }
            value = default(T);
            return false;
        }

        /// <summary>
        /// Test hook, for a test's own call only: stands for a config fetched on an earlier run that
        /// held this value, which the device keeps. Nothing in the game or the Player calls it.
        /// </summary>
        public static void SimulateFetchedValue(string key, object value)
        {
            JObject values = CurrentConfig.m_values;
            values[key] = JToken.FromObject(value);
            ParseStore.WriteText(CacheFile, values.ToString());
        }
    }
}
