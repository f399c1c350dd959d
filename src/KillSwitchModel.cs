/*
 * Holds the deserialised flag table; with opt-in serialisation, only m_data is read from JSON. A
 * key missing from the table logs a warning and counts as enabled.
 */
using UnityEngine;
using Newtonsoft.Json;
using System.Collections.Generic;
using ZalviZo;

[JsonObject(MemberSerialization.OptIn)]
public class KillSwitchModel {

    [JsonProperty]
    Dictionary<string, bool> m_data;

    public bool GetIsEnabled(string key)
    {
        if (m_data.ContainsKey(key))
        {
            return m_data[key];
        }
        else
        {
            DebugLog.LogWarning("KillSwitchModel has no value for " + key + ", enabling by default");

            return true;
        }
    }

    public override string ToString()
    {
        string outString = "KillSwitchModel: \n";

        // Builds one "key == ..., value == ..." line per entry, after a header line.
        foreach(string key in m_data.Keys)
        {
            outString += "key == " + key + ", value == " + m_data[key].ToString() + "\n";
        }

        return outString;
    }
}
