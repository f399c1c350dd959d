using System.Threading.Tasks;
using Parse;

namespace ZalviZo
{
    /// <summary>
    /// Fetches an object's stored fields again and lets a coroutine poll until that is over. The
    /// object itself takes the fetched fields; on failure it keeps the ones it had.
    /// </summary>
    public class ParseSingleFetchWaiter<T> where T : ParseObject
    {
        private readonly Task<T> m_fetch;

        public ParseSingleFetchWaiter(T parseObject)
        {
            m_fetch = parseObject.FetchAsync();
            m_fetch.ContinueWith(fetch => ParseRequestCounter.RegisterRequest(fetch, "[ParseSingleFetchWaiter] Fetch " + typeof(T).Name + " " + parseObject.ObjectId));
        }

        public bool Finished
        {
            get { return m_fetch.IsCompleted; }
        }
    }
}
