// Stand-in for SimpleJSON: builds JSON objects of string values and writes them as JSON text.
using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;

namespace SimpleJSON
{
    public abstract class JSONNode
    {
        /// <summary>
        /// Sets a member of an object node; other nodes have no members.
        /// </summary>
        public virtual JSONNode this[string key]
        {
            set { throw new InvalidOperationException("[SimpleJSON] " + GetType().Name + " has no members to set."); }
        }

        public static implicit operator JSONNode(string value)
        {
            return new JSONData(value);
        }
    }

    /// <summary>
    /// A JSON object whose members keep the order they were first set in.
    /// </summary>
    public class JSONClass : JSONNode
    {
        private readonly List<KeyValuePair<string, JSONNode>> m_members = new List<KeyValuePair<string, JSONNode>>();

        public override JSONNode this[string key]
        {
            set
            {
                int index = m_members.FindIndex(member => member.Key == key);
                KeyValuePair<string, JSONNode> entry = new KeyValuePair<string, JSONNode>(key, value);
                if (index >= 0)
                {
                    m_members[index] = entry;
                }
                else
                {
                    m_members.Add(entry);
                }
            }
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder("{");
            for (int i = 0; i < m_members.Count; i++)
            {
                if (i > 0)
                {
                    builder.Append(',');
                }
                builder.Append(JsonConvert.ToString(m_members[i].Key));
                builder.Append(':');
                builder.Append(m_members[i].Value == null ? "null" : m_members[i].Value.ToString());
            }
            return builder.Append('}').ToString();
        }
    }

    /// <summary>
    /// A JSON string value.
    /// </summary>
    public class JSONData : JSONNode
    {
        private readonly string m_value;

        public JSONData(string value)
        {
            m_value = value;
        }

        public override string ToString()
        {
            return m_value == null ? "null" : JsonConvert.ToString(m_value);
        }
    }
}
