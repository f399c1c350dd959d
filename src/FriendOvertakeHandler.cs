/*
 * After a level is completed, finds friends whose current level equals the completed level's
 * index, shows a popup listing them, and pushes a notification to them through a cloud call.
 * OnNewLevelComplete is the entry point. The push coroutine runs alongside it while the entry
 * point waits for the popup to be dismissed.
 */
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using ZalviZo;
using UnityEngine;

public class FriendOvertakeHandler : Singleton<FriendOvertakeHandler>
{
    [SerializeField]
    GameObject m_overtakenFriendsPopup;

    [NamedText]
    [SerializeField]
    string m_pushNotificationNamedText;

    /// <summary>
    /// Only levels with an empty level set are handled, and only when the build's Android app store
    /// is not the excluded value.
    /// </summary>
    public IEnumerator OnNewLevelComplete(LevelReference levelCompleted)
    {
        if (string.IsNullOrEmpty(levelCompleted.GetLevelSet()) && BuildConfig.Instance.GetAndroidAppStore() != BuildConfig.AndroidAppStore.Amazon)
        {
            List<PlayerStatusModel> allFriends = FriendData.Instance.GetAllFriends();

            // Needs a Facebook login, a non-null friend list, and a completed index exactly one
            // below the player's current level. Example: with CurrentLevel 12, completing index 11
            // qualifies, but replaying index 5 does not.
            if (FacebookManager.Instance.IsLoggedInToFacebook() && levelCompleted.GetIndex() == SaveData.Instance.StatusModel.CurrentLevel - 1 && allFriends != null)
            {
                List<PlayerStatusModel> overtakenFriends = new List<PlayerStatusModel>();

                int lastLevel = levelCompleted.GetIndex();
                foreach (PlayerStatusModel playerData in allFriends)
                {
                    int friendLevel = playerData.CurrentLevel;

                    // Example: a friend whose CurrentLevel is 11 matches a completed index of 11.
                    if (lastLevel == friendLevel)
                    {
                        // Overtaken them
                        overtakenFriends.Add(playerData);
                    }
                }

                if (overtakenFriends.Count > 0)
                {
                    // This is not yielded, so the push runs in parallel with the popup.
                    StartCoroutine(SendPushNotification(overtakenFriends));

                    // The caller of OnNewLevelComplete resumes only after the popup is dismissed.
                    yield return StartCoroutine(HandleOvertakes(overtakenFriends));
                }
            }
        }

        yield return null;
    }

    /// <summary>
    /// The popup gets the list in its start callback, and its dismissed callback sets the flag that
    /// ends the per-frame wait.
    /// </summary>
    IEnumerator HandleOvertakes(List<PlayerStatusModel> overtakenFriends)
    {
        bool dismissedPopup = false;

        UIPopupData data = new UIPopupData();
        data.PopupStartCallback =
            (popup) =>
            {
                FriendOvertakePopup popupController = popup.GetComponent<FriendOvertakePopup>();
                popupController.SetUp(overtakenFriends);
            };

        data.PopupDismissedCallback =
            (popup) =>
            {
                dismissedPopup = true;
            };

        UIPopupManager.Instance.DisplayPopup(m_overtakenFriendsPopup, data);

        while (!dismissedPopup)
        {
            yield return null;
        }
    }

    IEnumerator SendPushNotification(List<PlayerStatusModel> overtakenFriends)
    {
        // The first name is the text before the first space. A name that starts with a space
        // yields an empty first word, and then no push is sent.
        string firstName = null;
        if (!string.IsNullOrEmpty(SaveData.Instance.StatusModel.PlayerName))
        {
            string[] splitName = SaveData.Instance.StatusModel.PlayerName.Split(' ');

            // Split always returns at least one element, so this check always passes.
            if (splitName.Length > 0)
            {
                firstName = splitName[0];
            }
        }

        // Sends only if the localised key exists and a first name was found. The named text is a
        // format string whose {0} receives the first name.
        if (LanguageProvider.Instance.NamedTextKeyExists(m_pushNotificationNamedText) && !string.IsNullOrEmpty(firstName))
        {
            string namedText = LanguageProvider.Instance.GetNamedTextImmediate(m_pushNotificationNamedText);

            List<string> facebookIds = new List<string>();
            foreach (PlayerStatusModel psm in overtakenFriends)
            {
                facebookIds.Add(psm.FacebookId);
            }

            Dictionary<string, object> cloudParams = new Dictionary<string, object>();
            cloudParams.Add("recipientFacebookIds", facebookIds);
            cloudParams.Add("pushMessage", string.Format(namedText, firstName));

            // The cloud call's result is not checked; the coroutine only waits for the call to
            // finish.
            ParseCloudCallWaiter<bool> callWaiter = new ParseCloudCallWaiter<bool>("sendLifePushNotification", cloudParams);
            while (!callWaiter.IsDone())
            {
                yield return null;
            }
        }
    }
}
