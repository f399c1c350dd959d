using System.Collections.Generic;
using System.Threading.Tasks;
using Parse;

namespace ZalviZo
{
    /// <summary>
    /// Saves a set of objects in one batch and lets a coroutine poll for the outcome once per
    /// frame.
    /// </summary>
    public class ParseBatchSendWaiter<T> where T : ParseObject
    {
        private readonly Task m_save;

        public ParseBatchSendWaiter(IEnumerable<T> objects)
        {
            m_save = ParseObject.SaveAllAsync(objects);
            m_save.ContinueWith(save => ParseRequestCounter.RegisterRequest(save, "[ParseBatchSendWaiter] SaveAll " + typeof(T).Name));
        }

        public bool IsFinished()
        {
            return m_save.IsCompleted;
        }

        /// <summary>
        /// False while the batch is still being sent, and when any object in it failed to save.
        /// </summary>
        public bool WasSuccessful()
        {
            return m_save.IsCompleted && !m_save.IsFaulted && !m_save.IsCanceled;
        }
    }
}
