using System.Collections.Generic;
using Newtonsoft.Json;
using Parse;
using ZalviZo;

/// <summary>
/// A message the server leaves for the player. Its record holds one "MessageData" dictionary
/// whose keys the handlers read: "MessageType" picks the handler, "MessageValue", "MessageText"
/// and "MessageActive" carry the content, and the optional "MessageEligibility" holds a JSON list
/// of EligibilityCondition that must all pass for the message to be shown.
/// </summary>
[ParseClassName("Message")]
public class ParseMessage : ParseObject
{
    private const string c_eligibilityKey = "MessageEligibility";

    /// <summary>
    /// Empty when the record has no data.
    /// </summary>
    public Dictionary<string, object> MessageData
    {
        get { return GetProperty<Dictionary<string, object>>() ?? new Dictionary<string, object>(); }
    }

    /// <summary>
    /// Values are as the store holds them: whole numbers are long, objects are
    /// Dictionary&lt;string, object&gt;, lists are List&lt;object&gt;. False when the key is
    /// missing or its value is not a T.
    /// </summary>
    public bool TryGetMessageData<T>(string key, out T value)
    {
        object found;
        if (MessageData.TryGetValue(key, out found) && found is T)
        {
            value = (T)found;
            return true;
        }
        value = default(T);
        return false;
    }

    /// <summary>
    /// True when the message has no eligibility conditions or all of them pass now; a list that
    /// cannot be read fails.
    /// </summary>
    public bool PassesEligibilityIfExists()
    {
        string conditionsJson;
        if (!TryGetMessageData(c_eligibilityKey, out conditionsJson))
        {
            return true;
        }

        List<EligibilityCondition> conditions;
        try
        {
            conditions = JsonConvert.DeserializeObject<List<EligibilityCondition>>(conditionsJson);
        }
        catch (JsonException e)
        {
            DebugLog.LogError("[ParseMessage] Unreadable eligibility conditions in message " + ObjectId + ": " + e.Message);
            return false;
        }

        if (conditions != null)
        {
            foreach (EligibilityCondition condition in conditions)
            {
                if (!condition.GetIsValid())
                {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Records the message as dismissed and takes it out of the current messages.
    /// </summary>
    public void DismissMessage()
    {
        Singleton<ParseMessageManager>.Instance.DismissMessage(this);
    }
}
