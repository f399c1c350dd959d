/*
 * Hooks a tk2d button so each click runs the friend-invite flow as a coroutine, and logs the
 * invite prompt to analytics when the button starts.
 */
using System.Collections;

using UnityEngine;

using ZalviZo;

public class InviteFriendsButton : MonoBehaviour
{
	[SerializeField]
	private tk2dUIItem m_sendInviteButton = null;
	
	private void Start()
	{
		m_sendInviteButton.OnClick += () => StartCoroutine(SendInvites());

		AmplitudeAnalytics.Instance.ShowInviteFriendsPrompt();
	}

	private IEnumerator SendInvites()
	{
		yield return StartCoroutine(FacebookFriendInviter.Instance.DismissCurrentPopupAndInviteFriendsCoroutine(true));
	}
}
