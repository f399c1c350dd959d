// Stand-in for the Parse SDK: cloud functions, which answer that the game's server is not available.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Parse
{
    public static class ParseCloud
    {
        /// <summary>
        /// The game's cloud code is not rebuilt: every call answers a faulted task.
        /// </summary>
        public static Task<T> CallFunctionAsync<T>(string name, IDictionary<string, object> parameters)
        {
            Console.Error.WriteLine("[Parse] Cloud function " + name + ": the game's server is not available.");
            return Task.FromException<T>(new InvalidOperationException("The game's server is not available: cloud function '" + name + "' could not be called."));
        }
    }
}
