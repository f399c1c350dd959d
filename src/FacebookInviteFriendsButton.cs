/*
 * Wires a tk2d button to start the friend invite flow with no app-invite fallback, logs an
 * analytics prompt event when the button starts, and removes the click handler on destroy.
 */
using ZalviZo;
using UnityEngine;

public class FacebookInviteFriendsButton : MonoBehaviour
{
    [SerializeField]
    tk2dUIItem m_inviteButton;

    void Start()
    {
        m_inviteButton.OnClick += HandleClick;

        AmplitudeAnalytics.Instance.ShowInviteFriendsPrompt();
    }

    void HandleClick()
    {
        // The coroutine runs on the inviter rather than on this button, so the flow keeps running
        // even if the button is destroyed along with its popup.
        Singleton<FacebookFriendInviter>.Instance.StartCoroutine(Singleton<FacebookFriendInviter>.Instance.DismissCurrentPopupAndInviteFriendsCoroutine(false));
    }

    void OnDestroy()
    {
        m_inviteButton.OnClick -= HandleClick;
    }
}
