using System.Collections.Generic;
using System.Threading.Tasks;
using Parse;

namespace ZalviZo
{
    /// <summary>
    /// Runs a query and lets a coroutine poll for the objects it found once per frame.
    /// </summary>
    public class ParseQueryWaiter<T> where T : ParseObject
    {
        private readonly Task<IEnumerable<T>> m_find;
        private List<T> m_result;

        public ParseQueryWaiter(ParseQuery<T> query)
        {
            m_find = query.FindAsync();
            m_find.ContinueWith(find => ParseRequestCounter.RegisterRequest(find, "[ParseQueryWaiter] Find " + typeof(T).Name));
        }

        public bool IsDone()
        {
            return m_find.IsCompleted;
        }

        public bool IsError()
        {
            return m_find.IsFaulted || m_find.IsCanceled;
        }

        /// <summary>
        /// The objects found; an empty list while the query runs or when it failed, so callers can
        /// count the result without checking for an error first.
        /// </summary>
        public List<T> GetResult()
        {
            if (!IsDone() || IsError())
            {
                return new List<T>();
            }
            if (m_result == null)
            {
                m_result = new List<T>(m_find.Result);
            }
            return m_result;
        }
    }
}
