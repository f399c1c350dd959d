// Stand-in for the Parse SDK: queries the local store's objects of one class.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Parse.Internal;

namespace Parse
{
    /// <summary>
    /// Each Where or Include call answers a new query and leaves this one as it was.
    /// </summary>
    public class ParseQuery<T> where T : ParseObject
    {
        private readonly string m_className;
        private readonly List<KeyValuePair<string, object>> m_equalTo;
        private readonly HashSet<string> m_includes;

        public ParseQuery()
        {
            m_className = ParseObject.ClassNameOf(typeof(T));
            m_equalTo = new List<KeyValuePair<string, object>>();
            m_includes = new HashSet<string>();
        }

        private ParseQuery(ParseQuery<T> source)
        {
            m_className = source.m_className;
            m_equalTo = new List<KeyValuePair<string, object>>(source.m_equalTo);
            m_includes = new HashSet<string>(source.m_includes);
        }

        public ParseQuery<T> WhereEqualTo(string key, object value)
        {
            ParseQuery<T> query = new ParseQuery<T>(this);
            query.m_equalTo.Add(new KeyValuePair<string, object>(key, value));
            return query;
        }

        /// <summary>
        /// The objects this field points to come back with their data rather than only their ids.
        /// </summary>
        public ParseQuery<T> Include(string key)
        {
            ParseQuery<T> query = new ParseQuery<T>(this);
            query.m_includes.Add(key);
            return query;
        }

        public Task<IEnumerable<T>> FindAsync()
        {
            try
            {
                return Task.FromResult<IEnumerable<T>>(ParseStore.Find(m_className, m_equalTo, m_includes).Cast<T>().ToList());
            }
            catch (Exception e)
            {
                return Task.FromException<IEnumerable<T>>(e);
            }
        }
    }
}
