/*
 * Rewards the player for friends not yet rewarded, using bean and gem amounts from app
 * configuration, by showing a popup and waiting until it is dismissed. This code records nothing
 * itself: the popup receives the amounts and the list of friends.
 */
using System.Collections;
using System.Collections.Generic;
using ZalviZo;
using UnityEngine;

public class GiveRewardForFriends : MonoBehaviour
{
    [SerializeField]
    GameObject m_prefabToDisplay;

    public IEnumerator DoShowRewardPopup()
    {
        // A missing configuration value becomes 0. The popup appears only if at least one amount
        // is positive and friend data exists.
        int? numBeansToGive = AppConfiguration.Instance.GetConfigurationInteger("FRIENDS_REWARD_BEANS");
        int? numGemsToGive = AppConfiguration.Instance.GetConfigurationInteger("FRIENDS_REWARD_GEMS");

        int numBeansToGiveV = numBeansToGive.HasValue ? numBeansToGive.Value : 0;
        int numGemsToGiveV = numGemsToGive.HasValue ? numGemsToGive.Value : 0;

        if ((numBeansToGiveV > 0 || numGemsToGiveV > 0) && FriendData.Instance.HasData)
        {
            var allFriends = FriendData.Instance.GetAllFriends();
            List<PlayerStatusModel> toRewardFor = new List<PlayerStatusModel>();
            // Friends are filtered by ObjectId against saved progress. Example: of three friends
            // with one already rewarded, two are passed to the popup.
            foreach (PlayerStatusModel psm in  allFriends)
            {
                if (!SaveData.Instance.ProgressModel.HasBeenRewardedForFriend(psm.ObjectId))
                {
                    toRewardFor.Add(psm);
                }
            }

            if (toRewardFor.Count > 0)
            {
                bool dismissedPopup = false;
                UIPopupData showData = new UIPopupData();
                showData.PopupStartCallback = (shownPopup) =>
                {
                    shownPopup.GetComponent<RewardForFriendsJoiningPopup>().SetUpWith(numBeansToGiveV, numGemsToGiveV, toRewardFor);
                };
                showData.PopupDismissedCallback = (shownPopup) =>
                {
                    dismissedPopup = true;
                };

                UIPopupManager.Instance.DisplayPopup(m_prefabToDisplay, showData);

                // Waits one frame at a time for the dismissal. If no friend needs a reward, the
                // coroutine ends at once without a popup.
                while (!dismissedPopup)
                {
                    yield return null;
                }
            }
        }
    }
}
