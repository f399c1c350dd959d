// Stand-in for the Parse SDK: fetching an object's fields again from the local store.
using System;
using System.Threading.Tasks;
using Parse.Internal;

namespace Parse
{
    public static class ParseExtensions
    {
        /// <summary>
        /// Answers the same object with its stored fields; faults when it was never saved.
        /// </summary>
        public static Task<T> FetchAsync<T>(this T parseObject) where T : ParseObject
        {
            try
            {
                ParseStore.Fetch(parseObject);
                return Task.FromResult(parseObject);
            }
            catch (Exception e)
            {
                return Task.FromException<T>(e);
            }
        }
    }
}
