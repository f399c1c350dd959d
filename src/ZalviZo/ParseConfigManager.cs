using System.Threading.Tasks;
using Parse;

namespace ZalviZo
{
    /// <summary>
    /// Gives the values of the app's Parse Config. The config last fetched is kept on the device
    /// and answers at once; a new one is fetched when the game starts and replaces it once it
    /// arrives. Callers that want the newest values wait while IsBusy.
    /// </summary>
    public class ParseConfigManager : Singleton<ParseConfigManager>
    {
        private ParseConfig m_cachedConfig;
        private Task<ParseConfig> m_fetch;

        /// <summary>
        /// True while the fetch started at launch is running.
        /// </summary>
        public bool IsBusy
        {
            get { return m_fetch == null || !m_fetch.IsCompleted; }
        }

        /// <summary>
        /// Started in Awake, so that scripts polling IsBusy from their Start see the fetch.
        /// </summary>
        private void Awake()
        {
            m_cachedConfig = ParseConfig.CurrentConfig;
            m_fetch = ParseConfig.GetAsync();
            m_fetch.ContinueWith(fetch => ParseRequestCounter.RegisterRequest(fetch, "[ParseConfigManager] Fetch config"));
        }

        /// <summary>
        /// Leaves value as it was and answers false when the config has no such key or its value
        /// is not a T.
        /// </summary>
        public bool TryGetConfigValue<T>(string key, ref T value)
        {
            ParseConfig config = Config;
            T configValue;
            if (config != null && config.TryGetValue(key, out configValue))
            {
                value = configValue;
                return true;
            }
            return false;
        }

        /// <summary>
        /// The fetched config once it has arrived; before that, or when the fetch failed, the one
        /// kept from the last fetch.
        /// </summary>
        private ParseConfig Config
        {
            get
            {
                if (m_fetch != null && m_fetch.IsCompleted && !m_fetch.IsFaulted && !m_fetch.IsCanceled)
                {
                    return m_fetch.Result;
                }
                return m_cachedConfig;
            }
        }
    }
}
