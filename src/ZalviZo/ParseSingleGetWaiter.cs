using System.Threading.Tasks;
using Parse;

namespace ZalviZo
{
    /// <summary>
    /// Gets the stored data of one object the caller holds (for instance an object another object
    /// points to, which arrives holding only its id) and lets a coroutine poll for the outcome.
    /// The object itself is filled in.
    /// </summary>
    public class ParseSingleGetWaiter
    {
        private readonly Task<ParseObject> m_get;

        public ParseSingleGetWaiter(ParseObject parseObject)
        {
            m_get = parseObject.FetchAsync();
            m_get.ContinueWith(get => ParseRequestCounter.RegisterRequest(get, "[ParseSingleGetWaiter] Get " + parseObject.GetType().Name + " " + parseObject.ObjectId));
        }

        public bool IsFinished()
        {
            return m_get.IsCompleted;
        }

        public bool WasSuccessful()
        {
            return m_get.IsCompleted && !m_get.IsFaulted && !m_get.IsCanceled;
        }
    }
}
