/*
 * Records, per action name, the last UTC time the action was performed, and stores the whole map
 * as one JSON string under s_playerPrefKey in PlayerPrefsWrapper. Start loads the map and writes
 * it straight back. PerformAction stamps an action and saves at once, so the stored copy follows
 * each change. The two queries read only the in-memory map: one compares the stored time with
 * today's local date, the other only checks that the key exists.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using ZalviZo;




public class DateTimeActionPerformedEvaluator : Singleton<DateTimeActionPerformedEvaluator>
{
    /// <summary>
    /// All actions share this one key, so DeleteData clears every action together.
    /// </summary>
    public static string s_playerPrefKey = "DateTimeActionPerformedData";

    Dictionary<string, DateTime> m_actionPerformedData;
    
    void Start()
    {
        m_actionPerformedData = LoadData();
        // Writing back right after loading replaces an empty or "null" stored string with the JSON
        // of the loaded map.
        SaveData();
    }

    public Dictionary<string, DateTime> LoadData()
    {
        if (PlayerPrefsWrapper.HasKey(s_playerPrefKey))
        {
            string json = PlayerPrefsWrapper.GetString(s_playerPrefKey);
            // SerializeObject writes "null" for a null map; this string and an empty string both
            // mean no data.
            if (string.IsNullOrEmpty(json) || string.Compare(json, "null") == 0)
            {
                return new Dictionary<string, DateTime>();
            }
            else
            {
                var performedData=JsonConvert.DeserializeObject<Dictionary<string, DateTime>>(json);
                if(performedData==null)
                    performedData=new Dictionary<string, DateTime>();
                return performedData; 
            }
        }

        return new Dictionary<string, DateTime>();
    }

    public void DeleteData()
    {
        if (PlayerPrefsWrapper.HasKey(s_playerPrefKey))
        {
            PlayerPrefsWrapper.SetString(s_playerPrefKey, string.Empty);
            PlayerPrefsWrapper.Save();
        }

        m_actionPerformedData = LoadData();
    }

    public void SaveData()
    {
        var json = JsonConvert.SerializeObject(m_actionPerformedData);
        PlayerPrefsWrapper.SetString(s_playerPrefKey, json);
        PlayerPrefsWrapper.Save();
    }

    public void PerformAction(string action)
    {
        DateTime now=DateTime.UtcNow;
        // The indexer overwrites, so only the latest time per action is kept and a repeat never
        // adds a second entry.
        m_actionPerformedData[action] = now;
        DebugLog.Log("[DateTimeActionPerformedEvaluator] ActionPerformed() :: "+action+" at "+now.ToLongDateString()+" "+now.ToLongTimeString());
        SaveData();
    }
    
    public bool GetWasActionPerformedToday(string action)
    {
        bool wasActionPerformedToday=false;
        if (m_actionPerformedData.ContainsKey(action))
        {
            // The time is stored as UTC but compared by local calendar day: 23:30 UTC is 01:30 the
            // next day at UTC+2, so it counts for that later day.
            DateTime actionPerformedTime = m_actionPerformedData[action].ToLocalTime();
            wasActionPerformedToday = (actionPerformedTime.Date == DateTime.Now.Date);
        }
        
        DebugLog.Log("[DateTimeActionPerformedEvaluator] GetWasActionPerformedToday() :: "+action+" == "+wasActionPerformedToday);
        
        return wasActionPerformedToday;
    }
    
    public bool GetHasActionEverBeenPerformed(string action)
    {
        bool wasPerformed = m_actionPerformedData.ContainsKey(action);

        DebugLog.Log("[DateTimeActionPerformedEvaluator] GetHasActionEverBeenPerformed() :: "+action+" == "+wasPerformed);

        return wasPerformed;
    }

}
