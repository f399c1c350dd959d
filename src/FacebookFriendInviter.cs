/*
 * Runs two friend-invite routes. When logged in to Facebook it queues the in-game
 * invitable-friends popup and waits for that popup's outcome. When not logged in it can fall back
 * to the Facebook mobile app-invite dialog. The popup reports back by calling the two public
 * Handle methods, which raise events that the waiting coroutine listens to only while it waits.
 * Every route that completes calls the optional completion callback with whether an invite was
 * attempted or succeeded. Callers must start the public coroutine with StartCoroutine, because it
 * starts nested coroutines on this component.
 */
using System;
using System.Collections;
using Facebook.Unity;
using ZalviZo;
using UnityEngine;

public class FacebookFriendInviter : Singleton<FacebookFriendInviter>
{
    [SerializeField]
    GameObject m_invitableFriendsPopupPrefab;

    [NamedText]
    [SerializeField]
    string m_appRequestTitle;

    [NamedText]
    [SerializeField]
    string m_appRequestMessage;

    [SerializeField]
    [NamedText]
    string m_confirmInvitedSingleFriendTitleText;

    [SerializeField]
    [NamedText]
    string m_confirmInvitedSingleFriendBodyText;

    [NamedText]
    [SerializeField]
    string m_confirmInvitedMultipleFriendsTitleText;

    [NamedText]
    [SerializeField]
    string m_confirmInvitedMultipleFriendsBodyText;

    [NamedText]
    [SerializeField]
    string m_confirmInvitedButtonText;

    [SerializeField]
    GameObject m_acknowledgeInvitedFriendsPopup;

    /// <summary>
    /// Only the Handle methods below raise these events, and the invitable-friends coroutine
    /// attaches temporary listeners to them.
    /// </summary>
    public event Action OnPlayerAttemptToInviteFriendsFromInvitableFriendsPopup;
    public event Action OnPlayerDismissInvitableFriendsPopupWithoutInvitingFriends;

    public void HandlePlayerAttemptToInviteFriendsFromInvitableFriendsPopup()
    {
        if (OnPlayerAttemptToInviteFriendsFromInvitableFriendsPopup != null)
        {
            OnPlayerAttemptToInviteFriendsFromInvitableFriendsPopup();
        }
    }

    public void HandlePlayerDismissInvitableFriendsPopupWithoutInvitingFriends()
    {
        if (OnPlayerDismissInvitableFriendsPopupWithoutInvitingFriends != null)
        {
            OnPlayerDismissInvitableFriendsPopupWithoutInvitingFriends();
        }
    }

    /// <summary>
    /// Picks the route in order. Logged in goes to the invitable-friends popup, whose coroutine
    /// dismisses the current popup itself. Not logged in with the fallback allowed dismisses the
    /// current popup and then shows the app invite. Otherwise it dismisses the current popup and
    /// reports false.
    /// </summary>
    public IEnumerator DismissCurrentPopupAndInviteFriendsCoroutine(bool fallBackToAppInviteIfNotLoggedIn, Action<bool> onCompleteCallback = null)
    {
        if (FacebookManager.Instance.IsLoggedInToFacebook())
        {
            yield return StartCoroutine(DismissCurrentPopupAndInviteFriendsUsingInvitableFriendsCoroutine(onCompleteCallback));
            yield break;
        }

        if (fallBackToAppInviteIfNotLoggedIn)
        {
            UIPopupManager.Instance.DismissCurrentPopup();
            yield return StartCoroutine(InviteFriendsUsingAppInviteCoroutine(onCompleteCallback));
            yield break;
        }

        UIPopupManager.Instance.DismissCurrentPopup();

        if (onCompleteCallback != null)
        {
            onCompleteCallback(false);
        }
    }

    IEnumerator DismissCurrentPopupAndInviteFriendsUsingInvitableFriendsCoroutine(Action<bool> onCompleteCallback)
    {
        bool attemptedToInviteFriends = false;
        bool dismissedWithoutInvitingFriends = false;

        // The flags are locals captured by these lambdas, so the event handlers can end the wait
        // loop below.
        Action handleAttemptedToInviteFriends = () => { attemptedToInviteFriends = true; };
        Action handleDismissedWithoutInvitingFriends = () => { dismissedWithoutInvitingFriends = true; };

        OnPlayerAttemptToInviteFriendsFromInvitableFriendsPopup += handleAttemptedToInviteFriends;
        OnPlayerDismissInvitableFriendsPopupWithoutInvitingFriends += handleDismissedWithoutInvitingFriends;

        // The new popup is queued at the front before the current popup is dismissed, so it is
        // already queued when the dismissal happens.
        UIPopupManager.Instance.AddPopupToFrontOfQueue(m_invitableFriendsPopupPrefab);
        UIPopupManager.Instance.DismissCurrentPopup();

        // Polls once per frame with no timeout. If neither event fires, the coroutine never
        // finishes and its handlers stay subscribed.
        while (!attemptedToInviteFriends && !dismissedWithoutInvitingFriends)
        {
            yield return null;
        }

        // The handlers are unsubscribed so that later uses of the popup do not set these captured
        // flags. The callback gets true whenever an invite was attempted, even if a dismissal was
        // also reported.
        OnPlayerAttemptToInviteFriendsFromInvitableFriendsPopup -= handleAttemptedToInviteFriends;
        OnPlayerDismissInvitableFriendsPopupWithoutInvitingFriends -= handleDismissedWithoutInvitingFriends;

        if (onCompleteCallback != null)
        {
            onCompleteCallback(attemptedToInviteFriends);
        }
    }

    IEnumerator InviteFriendsUsingAppInviteCoroutine(Action<bool> onCompleteCallback = null)
    {
        string title = LanguageProvider.Instance.GetNamedTextImmediate(m_appRequestTitle);
        string text = LanguageProvider.Instance.GetNamedTextImmediate(m_appRequestMessage);

        bool finished = false;
        bool success = false;

        Facebook.Unity.FB.Mobile.AppInvite(
            new System.Uri("https://fb.me/YOUR_APP_LINK_ID"),
            new System.Uri("https://gameserver.example/facebookapp/potionpopCommon/images/FacebookAppInviteImage01.jpg"),
            (IAppInviteResult result) =>
            {
                // Success needs both an empty error and a result that was not cancelled. Finished
                // is set in every case, so the wait loop below always ends once the dialog reports
                // back.
                if (string.IsNullOrEmpty(result.Error) && !result.Cancelled)
                {
                    success = true;
                }
                finished = true;
            });

        while (!finished)
        {
            yield return null;
        }

        if (success)
        {
            AmplitudeAnalytics.Instance.InviteFriendsAppInvite();
            AttributionManager.Instance.DoAttribution(AttributionManager.AttributionEvent.InvitedFriends);

            // The acknowledgement always uses the multiple-friends texts. They are copied into
            // locals that the start callback captures and passes to the popup when it starts.
            string popupTitleText = m_confirmInvitedMultipleFriendsTitleText;
            string popupBodyText = m_confirmInvitedMultipleFriendsBodyText;

            UIPopupData popupData = new UIPopupData();
            popupData.PopupStartCallback = (popup) =>
            {
                popup.GetComponent<AcknowledgeInvitedFriendsPopup>().SetUp(popupTitleText, popupBodyText);
            };

            UIPopupManager.Instance.AddPopupToFrontOfQueue(m_acknowledgeInvitedFriendsPopup, popupData);
        }

        // Reports false on an error or a cancel, and true only after the acknowledgement popup has
        // been queued.
        if (onCompleteCallback != null)
        {
            onCompleteCallback(success);
        }
    }
}
