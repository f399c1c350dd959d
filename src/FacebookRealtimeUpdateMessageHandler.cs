/*
 * Tracks Parse messages whose "MessageType" data equals "RealtimeUpdate" and registers a
 * MessageData for each with MessageManager. Each MessageData is mapped back to its ParseMessage.
 * On every ParseMessageManager refresh, new matches are added, vanished ones are consumed and
 * removed, and a polling coroutine restarts to re-fetch messages that are still pending.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Parse;
using ZalviZo;
using UnityEngine;

public class FacebookRealtimeUpdateMessageHandler : Singleton<FacebookRealtimeUpdateMessageHandler> {
    [SerializeField]
    private GameObject m_messagePrefab;
    [SerializeField]
    private IAPOfferProvider_Facebook m_facebookIapProvider;
    private static string s_messageType = "RealtimeUpdate";
    /// <summary>
    /// Keys are the same MessageData objects given to MessageManager, so removal can consume
    /// exactly what was registered.
    /// </summary>
    private Dictionary<MessageData, ParseMessage> m_parseMessages = new Dictionary<MessageData, ParseMessage>();

    [SerializeField]
    private float m_refreshTimeInMinutes = 5f;

    /// <summary>
    /// Returns null for a MessageData not tracked here, or when the message lacks "MessageValue"
    /// data.
    /// </summary>
    public RealtimeUpdateData GetUpdateDataForMessage (MessageData data) {
        ParseMessage outValue = null;
        if (m_parseMessages.TryGetValue(data, out outValue)) {
            return GetRealtimeUpdateDataFromMessage(outValue);
        }
        return null;
    }

    private void Start () {
        ParseMessageManager.Instance.OnAllMessagesRefreshed += OnParseMessageRefresh;
    }

    /// <summary>
    /// Routine to ping Parse, updating messages that are pending.
    /// </summary>
    private IEnumerator CheckForRealtimeUpdates () {
        var shouldRefresh = true;
        while (shouldRefresh) {
            shouldRefresh = false;
            // Each pending message is fetched in turn, waiting a frame at a time until its fetch
            // finishes, then re-read. One that is still pending makes the loop run another pass.
            foreach (var pm in m_parseMessages.Values) {
                var rtud = GetRealtimeUpdateDataFromMessage(pm);
                if (rtud.Status == RealtimeUpdateStatus.PENDING) {
                    var fetchWaiter = new ParseSingleFetchWaiter<ParseMessage>(pm);
                    while (fetchWaiter.Finished == false) yield return null;
                    rtud = GetRealtimeUpdateDataFromMessage(pm);
                    shouldRefresh = shouldRefresh || rtud.Status == RealtimeUpdateStatus.PENDING;
                }
            }
            if (shouldRefresh) {
                // With the default of 5 minutes this waits 300 seconds. The loop ends after a pass
                // in which nothing is still pending.
                yield return new WaitForSeconds(m_refreshTimeInMinutes * 60);
            }
        }
    }

    private void OnParseMessageRefresh () {
        foreach (var message in ParseMessageManager.Instance.AllMessages) {
            var pm = message;
            // Duplicates are matched by ObjectId rather than by reference, so a re-fetched copy of
            // a tracked message is not registered twice.
            var messageExists = m_parseMessages.Where(kvp => kvp.Value.ObjectId == pm.ObjectId).Count() > 0;
            string messageType = null;
            if (pm.TryGetMessageData("MessageType", out messageType) && messageType == s_messageType && !messageExists) {
                var realtimeUpdateData = GetRealtimeUpdateDataFromMessage(pm);
                if (realtimeUpdateData != null) {
                    var md = new MessageData();
                    md.MessagePrefab = m_messagePrefab;
                    // The Facebook IAP provider is passed to the helper when the message is shown,
                    // because accepting the gem pack completes the transaction through it.
                    md.OnMessageShown = (Message msg) => {
                        var helper = msg.GetComponent<RealtimeUpdateMessageHelper>();
                        helper.SetIAPProvider(m_facebookIapProvider);
                    };
                    m_parseMessages.Add(md, pm);
                    MessageManager.Instance.RegisterMessage(md);
                }
            }
        }

        // Entries whose ObjectId no longer appears in AllMessages are collected into a list first,
        // so the dictionary isn't changed while being enumerated.
        var keysToRemove = m_parseMessages
                                .Where(kvp => ParseMessageManager.Instance.AllMessages.Find(existing => existing.ObjectId == kvp.Value.ObjectId) == null)
                                .Select(kvp => kvp.Key)
                                .ToList();
        foreach (var key in keysToRemove) {
            MessageManager.Instance.ConsumeMessage(key);
            m_parseMessages.Remove(key);
        }
        // This runs in the same call as the dictionary changes above, so a suspended polling pass
        // never resumes over the changed dictionary.
        StopAllCoroutines();
        StartCoroutine(CheckForRealtimeUpdates());
    }

    /// <summary>
    /// Wraps the "MessageValue" dictionary in a RealtimeUpdateData, or returns null when that data
    /// is absent.
    /// </summary>
    private static RealtimeUpdateData GetRealtimeUpdateDataFromMessage (ParseMessage parseMessage) {
        Dictionary<string, object> outValue = null;
        if (parseMessage.TryGetMessageData("MessageValue", out outValue)) {
            return new RealtimeUpdateData(outValue);
        }
        return null;
    }
}
