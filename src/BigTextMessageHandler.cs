/*
 * Keeps one home-menu message for each active server message of type "BigTextMessage" that has
 * title and body text for the current locale. Each refresh of the server message list first
 * consumes messages whose server record has gone, then registers new ones keyed by the record's
 * ObjectId. When a registered message is shown, the helper on its prefab is set up from the
 * matching server record, which is found by looking up the message's data in the dictionary. The
 * locale check parses the record's MessageValue JSON into entries keyed by locale code.
 */
using Newtonsoft.Json;
using ZalviZo;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Composite message handler for all types of server-driven notifications.
/// </summary>
public class BigTextMessageHandler : Singleton<BigTextMessageHandler>
{
    #region static
    private static string s_bigTextMessageType = @"BigTextMessage";
    #endregion

    [SerializeField]
    private GameObject m_bigTextMessagePrefab;

    /// <summary>
    /// Maps a server record's ObjectId to the MessageData registered for it; a key is present
    /// exactly while that message is registered with MessageManager.
    /// </summary>
    private Dictionary<string, MessageData> m_dataDictionary = new Dictionary<string, MessageData>();

    /// <summary>
    /// Start this instance.
    /// </summary>
    private void Start()
    {
        // The subscription is removed in OnDestroy, where the null check guards against the
        // manager being destroyed first.
        ParseMessageManager.Instance.OnAllMessagesRefreshed += Refresh;
    }
    
    private void OnDestroy()
    {
        if (ParseMessageManager.Instance != null)
        {
            ParseMessageManager.Instance.OnAllMessagesRefreshed -= Refresh;
        }
    }

    private void Refresh()
    {
        // Keys are copied so the dictionary can be changed inside the loop below; the copy is also
        // used later to skip records that were already tracked before this refresh.
        var recordedResultIdKeys = new List<string>(m_dataDictionary.Keys);

        // An id is stale when no record in the current list has that ObjectId.
        var activeStaleIdKeys = recordedResultIdKeys.FindAll(id => ParseMessageManager.Instance.AllMessages.Find(pm => pm.ObjectId == id) == null);

        foreach (var id in activeStaleIdKeys)
        {
            MessageManager.Instance.ConsumeMessage(m_dataDictionary[id]);
            m_dataDictionary.Remove(id);
        }

        // Collect new records and spawn messages (if valid ones).
        foreach (var message in ParseMessageManager.Instance.AllMessages)
        {
            bool active = false;
            string messageType = null;

            // Every condition must hold: the active flag is present and true, the type matches,
            // the record is not already tracked, and valid locale text exists; short-circuiting
            // means the JSON is parsed only for untracked active records of this type.
            if (message.TryGetMessageData<bool>(@"MessageActive", out active) &&
                active &&
                message.TryGetMessageData<string>(@"MessageType", out messageType) &&
                messageType == s_bigTextMessageType && 
                recordedResultIdKeys.Contains(message.ObjectId) == false &&
                GetBigTextDataForCurrentLocale(message) != null)
            {
                var data = new MessageData();
                data.MessagePrefab = m_bigTextMessagePrefab;
                // The callback receives only the shown Message, so the record is found by matching
                // the message's Data against stored values by reference and then looking up that
                // key's record.
                data.OnMessageShown = msg =>
                                        {
                                            var bigTextMessageHelper = msg.GetComponent<BigTextMessageHelper>();
                                            if (bigTextMessageHelper != null)
                                            {
                                                foreach (var kvp in m_dataDictionary)
                                                {
                                                    if(kvp.Value == msg.Data)
                                                    {
                                                        var parseMessage = ParseMessageManager.Instance.AllMessages.Find(m => m.ObjectId == kvp.Key);
                                                        bigTextMessageHelper.Setup(parseMessage);
                                                        break;
                                                    }
                                                }
                                            }
                                        };
                MessageManager.Instance.RegisterMessage(data);
                m_dataDictionary.Add(message.ObjectId, data);
            }
        }
    }
    
    /// <summary>
    /// Returns null unless MessageValue exists, parses to a locale-keyed dictionary, has an entry
    /// for the current locale code, and that entry has non-empty title and body; for example, an
    /// entry for the current locale with an empty body gives null.
    /// </summary>
    public BigTextData GetBigTextDataForCurrentLocale(ParseMessage pm)
    {
        BigTextData bigTextData = null;

        string messageValue = null;

        if (pm.TryGetMessageData<string>(@"MessageValue", out messageValue))
        { 
            var localisedBigTexts = JsonConvert.DeserializeObject<Dictionary<string, BigTextData>>(messageValue);
            string localeCode = LanguageSelectionTable.Instance.GetLanguageForCurrentSystemLocale();

            if (localeCode == null)
            {
                // A null locale becomes the empty key, because Dictionary.TryGetValue throws on a
                // null key.
                localeCode = string.Empty;
            }

            if (localisedBigTexts != null &&
                localisedBigTexts.TryGetValue(localeCode, out bigTextData))
            {
                if (string.IsNullOrEmpty(bigTextData.TitleText) ||
                    string.IsNullOrEmpty(bigTextData.BodyText))
                {
                    bigTextData = null;
                }
            }
        }

        return bigTextData;
    }
}
