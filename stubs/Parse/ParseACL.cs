// Stand-in for the Parse SDK: an object's access list, kept with the object in the local store.
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Parse
{
    public class ParseACL
    {
        private const string Public = "*";

        private readonly HashSet<string> m_readers = new HashSet<string>();
        private readonly HashSet<string> m_writers = new HashSet<string>();

        public ParseACL()
        {
        }

        /// <summary>
        /// Only owner may read and write.
        /// </summary>
        public ParseACL(ParseUser owner)
        {
            SetReadAccess(owner, true);
            SetWriteAccess(owner, true);
        }

        public bool PublicReadAccess
        {
            get { return m_readers.Contains(Public); }
            set { SetAccess(m_readers, Public, value); }
        }

        public bool PublicWriteAccess
        {
            get { return m_writers.Contains(Public); }
            set { SetAccess(m_writers, Public, value); }
        }

        public void SetReadAccess(ParseUser user, bool allowed)
        {
            // A user whose ObjectId is null is added here as a null id, where the Parse SDK throws
            // ArgumentException for an unsaved user; SetWriteAccess does the same.
            SetAccess(m_readers, user.ObjectId, allowed);
        }

        public void SetWriteAccess(ParseUser user, bool allowed)
        {
            SetAccess(m_writers, user.ObjectId, allowed);
        }

        /// <summary>
        /// Written as { id: { "read": true, "write": true } }, "*" standing for everyone.
        /// </summary>
        internal JObject Encode()
        {
            JObject encoded = new JObject();
            foreach (string id in m_readers)
            {
                encoded[id] = new JObject(new JProperty("read", true));
            }
            foreach (string id in m_writers)
            {
                JObject entry = encoded[id] as JObject;
                if (entry == null)
                {
                    entry = new JObject();
                    encoded[id] = entry;
                }
                entry["write"] = true;
            }
            return encoded;
        }

        internal static ParseACL Decode(JObject encoded)
        {
            ParseACL acl = new ParseACL();
            foreach (JProperty entry in encoded.Properties())
            {
                if ((bool?)entry.Value["read"] == true)
                {
                    acl.m_readers.Add(entry.Name);
                }
                if ((bool?)entry.Value["write"] == true)
                {
                    acl.m_writers.Add(entry.Name);
                }
            }
            return acl;
        }

        private static void SetAccess(HashSet<string> ids, string id, bool allowed)
        {
            if (allowed)
            {
                ids.Add(id);
            }
            else
            {
                ids.Remove(id);
            }
        }
    }
}
