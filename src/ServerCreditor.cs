/*
 * Turns server messages that grant soft or hard currency into in-game message entries, and pays
 * them out when the player consumes them. Refresh runs when server messages are reloaded and when
 * a round's win conditions are met. It registers an entry for each new, eligible and complete
 * message, and consumes entries whose server message has disappeared. m_messageDataMap, keyed by
 * server object id, is shared by Refresh and HandleConsume. HandleConsume finds the server message
 * behind an entry, closes the current popup, awards the currency, dismisses the server message and
 * drops the entry.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using ZalviZo;

public class ServerCreditor : MonoBehaviour
{
    [SerializeField]
    private GameObject m_messagePrefab;

    /// <summary>
    /// Maps a server object id to its registered entry. An id present here is skipped by Refresh
    /// until it is removed.
    /// </summary>
    private Dictionary<string, MessageData> m_messageDataMap;

    private static string s_messageTypeHardCurrency = "MESSAGE_GIVE_HARD_CURRENCY";
    private static string s_messageTypeSoftCurrency = "MESSAGE_GIVE_SOFT_CURRENCY";

    // Use this for initialization
    void Start()
    {
        m_messageDataMap = new Dictionary<string, MessageData>();
        ParseMessageManager.Instance.OnAllMessagesRefreshed += Refresh;
        GameFlowCoordinator.Instance.OnRoundWinConditionsMet += Refresh;
    }

    private void Refresh()
    { 
        List<ParseMessage> allMessages = ParseMessageManager.Instance.AllMessages;

        foreach (var parseMessage in allMessages)
        {
            // Ids already in the map are skipped, so repeated refreshes do not register the same
            // message twice.
            if (!m_messageDataMap.ContainsKey(parseMessage.ObjectId)
                && parseMessage.PassesEligibilityIfExists())
            {
                int? msgValue = GetValueForMessage(parseMessage);
                string msgText = GetTextForMessage(parseMessage);
                PurchaseCurrency? currency = GetCurrencyTypeForMessage(parseMessage);

                // A message is registered only when its type, value and text all resolve. Any
                // other message is re-checked and skipped on every refresh, because nothing is
                // stored for it.
                if (currency != null &&
                    msgValue != null &&
                    (!string.IsNullOrEmpty(msgText)))
                {
                    //Create the message
                    MessageData messageData = new MessageData();
                    messageData.MessagePrefab = m_messagePrefab;
                    // The lambda captures this message's text, amount and currency, so the prefab
                    // is set up when it is shown without reading the server data again.
                    messageData.OnMessageShown = (msg) =>
                            {
                                ServerCreditorMessageHelper messageHelper = msg.GetComponent<ServerCreditorMessageHelper>();
                                messageHelper.Setup(msgText, msgValue.Value, currency.Value);
                            };
                    messageData.OnMessageConsume = HandleConsume;

                    MessageManager.Instance.RegisterMessage(messageData);
                    m_messageDataMap.Add(parseMessage.ObjectId, messageData);
                }
            }
        }

        //Get all messages that are not in the allMessages list and consume them
        List<string> keysToRemove = new List<string>(m_messageDataMap.Keys);
        // Finds keys whose id no longer appears in the server list. A copy of the keys is searched
        // because the dictionary is changed in the loop below.
        List<string> rogueMessageObjectIds = keysToRemove.FindAll(objId => allMessages.Find(msg => msg.ObjectId == objId) == null);

        foreach (string objId in rogueMessageObjectIds)
        {
            MessageData messageData = m_messageDataMap[objId];

            MessageManager.Instance.ConsumeMessage(messageData);
            m_messageDataMap.Remove(objId);
        }
    }

    private PurchaseCurrency? GetCurrencyTypeForMessage(ParseMessage message)
    {
        Dictionary<string, object> data = message.MessageData;

        object type = null;
        if (data.TryGetValue("MessageType", out type)
            && type is string)
        {
            // Only the two known type strings map to a currency. Any other string, or a value that
            // is not a string, gives null.
            if ((string)type == s_messageTypeSoftCurrency)
            {
                return PurchaseCurrency.SoftCurrency;
            }
            else if ((string)type == s_messageTypeHardCurrency)
            {
                return PurchaseCurrency.HardCurrency;
            }
        }

        return null;
    }

    private int? GetValueForMessage(ParseMessage message)
    {
        Dictionary<string, object> data = message.MessageData;

        object value = null;
        // Only a boxed long is accepted, and it passes through Mathf.Abs, so a value of -50
        // becomes 50.
        if (data.TryGetValue("MessageValue", out value) && value is long)
        {
            return (int)Mathf.Abs((long)value);
        }

        return null;
    }

    private string GetTextForMessage(ParseMessage message)
    {
        Dictionary<string, object> data = message.MessageData;

        object key = null;
        if (data.TryGetValue("MessageText", out key) && key is string)
        {
            // The stored value is a localisation key, which is resolved here to display text.
            return LanguageProvider.Instance.GetNamedTextImmediate((string)key);
        }

        return null;
    }

    private IEnumerator HandleConsume(MessageData data)
    {
        ParseMessage msgToConsume = null;
        foreach (var d in m_messageDataMap)
        {
            if (d.Value == data)
            {
                // The entry is matched by reference to find its id, and then the live server
                // message with that id is looked up. If that message is gone, nothing is awarded.
                msgToConsume = ParseMessageManager.Instance.AllMessages.Find(msg => msg.ObjectId == d.Key);
                break;
            }
        }

        if (msgToConsume != null)
        {
            UIPopupManager.Instance.DismissCurrentPopup();
            // Waits 0.4 seconds after closing the popup before the currency is awarded.
            yield return new WaitForSeconds(0.4f);

            int? currencyAmount = GetValueForMessage(msgToConsume);
            PurchaseCurrency? currency = GetCurrencyTypeForMessage(msgToConsume);

            CurrencyManager.Instance.AwardCurrency(currency.Value, currencyAmount.Value);
            AmplitudeAnalytics.Instance.AcceptedServerCreditorMessage(currency.Value, currencyAmount.Value);

            msgToConsume.DismissMessage();

            // The map entry and the message manager entry are removed together here, so Refresh no
            // longer tracks this id.
            m_messageDataMap.Remove(msgToConsume.ObjectId);
            MessageManager.Instance.ConsumeMessage(data);
        }
    }
}
