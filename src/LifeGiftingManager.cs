/*
 * Manages lives sent between friends as Facebook app requests tagged with a data string. GiftLife
 * sends such a request, then pushes a notification through a cloud call and logs analytics.
 * OnAppRequestRefresh rebuilds LivesReceived from fetched requests, keeping one per sender.
 * AcceptAllLives and AcceptLife delete requests and grant one life for each. OnRefresh fires after
 * the list is rebuilt and after accepting all lives.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using ZalviZo;
using UnityEngine;

public class LifeGiftingManager : Singleton<LifeGiftingManager>
{
    /// <summary>
    /// Requests whose data equals this tag are treated as life gifts, both when sending and when
    /// receiving.
    /// </summary>
    static string s_dataString = "GIFT";

    [NamedText]
    [SerializeField]
    string m_pushMessage;

    [SerializeField]
    [NamedText]
    string m_appRequestTitle;

    [SerializeField]
    [NamedText]
    string m_appRequestMessage;

    /// <summary>
    /// Stays false until the first fetch. AcceptLife and AcceptAllLives read LivesReceived
    /// directly, so they need this to be true.
    /// </summary>
    public bool Initialised
    {
        get
        {
            return LivesReceived != null;
        }
    }

    public List<FacebookAppRequest> LivesReceived
    {
        get;
        private set;
    }

    public event Action OnRefresh;

    public IEnumerator GiftLife(string[] toFacebookIds, Action<bool> successCallback)
    {
        // Input stays disabled while the request is pending and is re-enabled before the push. If
        // the request never completes, input stays disabled.
        Singleton<InputLayerInterface>.Instance.DisableAllLayers();

        string title = LanguageProvider.Instance.GetNamedTextImmediate(m_appRequestTitle);
        string message = LanguageProvider.Instance.GetNamedTextImmediate(m_appRequestMessage);

        FacebookAppRequestWaiter giftLifeRequest =
            new FacebookAppRequestWaiter(
                    toFacebookIds,
                    OGActionType.SEND,
                    "YOUR_OG_OBJECT_ID",
                    title,
                    message,
                    s_dataString);

        while (!giftLifeRequest.IsDone())
        {
            yield return null;
        }

        Singleton<InputLayerInterface>.Instance.EnableAllLayers();

        if (giftLifeRequest.WasSuccess())
        {
            string playerName = SaveData.Instance.StatusModel.PlayerName;
            if (!string.IsNullOrEmpty(playerName))
            {
                // Keeps the text before the first space; a name with no space is used whole.
                int spaceIndex = playerName.IndexOf(' ');
                if (spaceIndex >= 0)
                {
                    playerName = playerName.Substring(0, spaceIndex);
                }

                string pushMessageText = LanguageProvider.Instance.GetNamedTextImmediate(m_pushMessage);
                pushMessageText = string.Format(pushMessageText, playerName);

                Dictionary<string, object> cloudParams = new Dictionary<string, object>();
                cloudParams.Add("pushMessage", pushMessageText);
                // The push is sent only when the player name is non-empty, but the analytics event
                // is logged after any successful request.
                cloudParams.Add("recipientFacebookIds", toFacebookIds);

                ParseCloudCallWaiter<object> pushCallWaiter = new ParseCloudCallWaiter<object>("sendLifePushNotification", cloudParams);
                while(!pushCallWaiter.IsDone())
                {
                    yield return null;
                }
            }

            AmplitudeAnalytics.Instance.SendLife(toFacebookIds);
        }

        // The non-null callback reports whether the app request succeeded, whatever happened to
        // the push.
        successCallback(giftLifeRequest.WasSuccess());
    }

    public IEnumerator AcceptAllLives()
    {
        // At most maxLives requests are handled per call. Example: with 8 received and a maximum
        // of 5, the first 5 in list order are tried.
        int maxLives = SaveData.Instance.StatusModel.GetMaxLives();
        // Iterates over a copy, because AcceptLife removes entries from LivesReceived during the
        // loop.
        var tempList = new List<FacebookAppRequest>(Singleton<LifeGiftingManager>.Instance.LivesReceived);

        for (int lifeIndex = 0; lifeIndex < tempList.Count; ++lifeIndex)
        {
            if (lifeIndex >= maxLives)
            {
                break;
            }

            var appRequest = tempList[lifeIndex];
            int attempts = 0;
            bool consumed = false;

            // Each request is tried up to three times until its deletion succeeds. After three
            // failures the loop moves on to the next request.
            while (!consumed && attempts < 3)
            {
                ++attempts;
                yield return StartCoroutine(AcceptLife(appRequest, (succ) => consumed = succ));
            }
        }

        if (OnRefresh != null)
        {
            OnRefresh();
        }
    }

    public IEnumerator AcceptLife(FacebookAppRequest lifeObject, Action<bool> callback)
    {
        bool didAccept = false;
        // Only requests still in the list are handled; any other request reports false. The life
        // is granted and the entry removed only after deletion succeeds, so a failed deletion
        // leaves the entry in place for a retry.
        if (LivesReceived.Contains(lifeObject))
        {
            yield return StartCoroutine(lifeObject.DeleteRequest((success) => didAccept = success));

            if (didAccept)
            {
                SaveData.Instance.StatusModel.GiveLives(1);
                LivesReceived.Remove(lifeObject);
            }
        }

        callback(didAccept);
    }

    void Start()
    {
        Singleton<FacebookAppRequestFetcher>.Instance.OnAppRequestsFetched += OnAppRequestRefresh;
    }

    void OnAppRequestRefresh(List<FacebookAppRequest> appRequests)
    {
        // The list is replaced on every fetch, so it reflects the latest fetch rather than local
        // removals.
        LivesReceived = new List<FacebookAppRequest>();
        foreach (FacebookAppRequest obj in appRequests)
        {
            if (string.Compare(obj.data, s_dataString) == 0)
            {
                bool unique = true;
                foreach (FacebookAppRequest otherObj in LivesReceived)
                {
                    // Later gifts from the same sender are dropped. Example: three gifts from A
                    // and one from B give two entries, the first gift from A and the one from B.
                    if (obj.from.id.CompareTo(otherObj.from.id) == 0)
                    {
                        unique = false;
                        break;
                    }
                }

                if (unique)
                {
                    LivesReceived.Add(obj);
                }
            }
        }

        if (OnRefresh != null)
        {
            OnRefresh();
        }
    }
}
