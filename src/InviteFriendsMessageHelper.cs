/*
 * On click, starts the Facebook friend inviter's dismiss-and-invite coroutine on the inviter
 * itself, so the coroutine is tied to that object rather than this one. The handler is detached on
 * destroy.
 */
using UnityEngine;

public class InviteFriendsMessageHelper : MonoBehaviour
{
    [SerializeField]
    private tk2dUIItem m_uiItem;

    private void Start()
    {
        m_uiItem.OnClick += InviteFriends;
    }

    private void OnDestroy()
    {
        m_uiItem.OnClick -= InviteFriends;
    }

    private void InviteFriends()
    {
        ZalviZo.Singleton<FacebookFriendInviter>.Instance.StartCoroutine(
            ZalviZo.Singleton<FacebookFriendInviter>.Instance.DismissCurrentPopupAndInviteFriendsCoroutine(true, null)
            );
    }
}
