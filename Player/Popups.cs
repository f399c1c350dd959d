using System;
using UnityEngine;
using ZalviZo;

namespace Player
{
    /// <summary>The popup prefabs: each a root with the popup's components, kept out of the scene until shown.</summary>
    public static class Popups
    {
        /// <summary>A popup prefab whose root holds UIPopUp (unless the popup's own class is one) and the popup's component.</summary>
        public static GameObject Make(Type popup, Action<GameObject> build = null)
        {
            Type[] components = typeof(UIPopUp).IsAssignableFrom(popup) ? new[] { popup } : new[] { typeof(UIPopUp), popup };
            return SceneKit.Prefab(popup.Name, build, components);
        }

        /// <summary>A button with its label.</summary>
        public static tk2dUIItem Button(Transform parent, string name, string label)
        {
            tk2dUIItem button = SceneKit.Add<tk2dUIItem>(parent, name);
            SceneKit.Add<tk2dTextMesh>(button.transform, "Label").text = label;
            return button;
        }

        /// <summary>Today's reward, with the bonus for friends (or the offer to connect and invite them); collect closes it.</summary>
        public static GameObject DailyReward()
        {
            return Make(typeof(DailyRewardPopup), go =>
            {
                Transform t = go.transform;
                SceneKit.Add<tk2dTextMesh>(t, "Title").text = "Daily Reward";
                Transform hasFriends = SceneKit.Add(t, "HasFriends").transform;
                Transform noFriends = SceneKit.Add(t, "NoFriends").transform;
                go.GetComponent<DailyRewardPopup>().Set("m_hasFriendsHierarchy", hasFriends.gameObject).Set("m_noFriendsHierarchy", noFriends.gameObject)
                    .Set("m_baseRewardText", SceneKit.Add<tk2dTextMesh>(t, "BaseReward"))
                    .Set("m_hasFriendsNumberOfFriendsText", SceneKit.Add<tk2dTextMesh>(hasFriends, "NumberOfFriends"))
                    .Set("m_hasFriendsFriendBonusText", SceneKit.Add<tk2dTextMesh>(hasFriends, "FriendBonus"))
                    .Set("m_hasFriendsInviteFriendsButton", Button(hasFriends, "InviteFriendsButton", "Invite Friends"))
                    .Set("m_noFriendsNumberOfFriendsText", SceneKit.Add<tk2dTextMesh>(noFriends, "NumberOfFriends"))
                    .Set("m_noFriendsFriendBonusText", SceneKit.Add<tk2dTextMesh>(noFriends, "FriendBonus"))
                    .Set("m_noFriendsInviteFriendsButton", Button(noFriends, "ConnectButton", "Connect"))
                    .Set("m_delayBeforeCreditBaseReward", 0.5f).Set("m_delayBeforeCreditFriendBonus", 0.5f);
                go.GetComponent<UIPopUp>().Set("m_dismissButtons", new[] { Button(t, "CollectButton", "Collect") });
            });
        }

        /// <summary>The generic message: a title and body with one OK button, or confirm and cancel.</summary>
        public static GameObject Message()
        {
            return Make(typeof(MessagePopup), go =>
            {
                Transform t = go.transform;
                Transform layout1 = SceneKit.Add(t, "OneButton").transform;
                Transform layout2 = SceneKit.Add(t, "TwoButtons").transform;
                tk2dUIItem ok = Button(layout1, "OkButton", "");
                tk2dUIItem confirm = Button(layout2, "ConfirmButton", "");
                tk2dUIItem cancel = Button(layout2, "CancelButton", "");
                go.GetComponent<MessagePopup>().Set("m_titleTextMesh", SceneKit.Add<tk2dTextMesh>(t, "Title"))
                    .Set("m_bodyTextMesh", SceneKit.Add<tk2dTextMesh>(t, "Body")).Set("m_layout1", layout1.gameObject).Set("m_layout2", layout2.gameObject)
                    .Set("m_okButton1", ok).Set("m_okButton1TextMesh", ok.GetComponentInChildren<tk2dTextMesh>())
                    .Set("m_okButton2", confirm).Set("m_okButton2TextMesh", confirm.GetComponentInChildren<tk2dTextMesh>())
                    .Set("m_cancelButton", cancel).Set("m_cancelButtonTextMesh", cancel.GetComponentInChildren<tk2dTextMesh>());
                go.GetComponent<UIPopUp>().Set("m_dismissButtons", new[] { ok });
            });
        }
    }
}
