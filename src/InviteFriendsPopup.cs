/*
 * Shows an invite prompt, logs it to analytics on Start, and on click runs FacebookFriendInviter's
 * dismiss-and-invite coroutine. That coroutine is started on the inviter itself, so it keeps
 * running after this popup is destroyed.
 */
using ZalviZo;

using UnityEngine;

public class InviteFriendsPopup : MonoBehaviour
{
	[SerializeField]
	private UIPopUp m_popup;

	[SerializeField]
	private tk2dUIItem m_sendInviteButton;

	private void Start()
	{
		m_sendInviteButton.OnClick += HandleClick;

		Singleton<AmplitudeAnalytics>.Instance.ShowInviteFriendsPrompt();
	}

	private void HandleClick()
	{
		Singleton<FacebookFriendInviter>.Instance.StartCoroutine(Singleton<FacebookFriendInviter>.Instance.DismissCurrentPopupAndInviteFriendsCoroutine(true));
	}

	private void OnDestroy()
	{
		m_sendInviteButton.OnClick -= HandleClick;
	}
}
