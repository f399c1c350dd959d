/*
 * Shows a friend-gate popup for a map lock condition supplied through the popup data: how many
 * friends are still needed, portraits of existing friends, and a countdown until the gate expires.
 * OnEnable reads the data, logs the view and calls Refresh, which fills the slots and body text
 * and then runs Update once so the timer is correct on the first frame. Update keeps the countdown
 * current and closes the popup once time runs out. Each button logs its choice to analytics before
 * dismissing or handing off.
 */
using System;
using ZalviZo;
using ZalviZo.Analytics;
using UnityEngine;

public class FriendGateDisplayPopup : MonoBehaviour
{
	public class FriendGateDisplayData : UIPopupData
	{
		public MapTemplateLockCondition m_lockCondition;
	}

	[SerializeField]
	private tk2dTextMesh m_timerDisplay;
	[SerializeField]
	private GameObject[] m_friendHierarchies;

	[SerializeField]
	private FacebookTextureQuadController[] m_friendQuads;

	[SerializeField]
	private tk2dTextMesh m_bodyText;
	[SerializeField]
	[NamedText]
	private string m_bodyNamedText;

	[SerializeField]
	private tk2dUIItem m_inviteFriendsButton;
	[SerializeField]
	private tk2dUIItem m_buyGemsButton;
	[SerializeField]
	private tk2dUIItem m_waitButton;


	private MapTemplateLockCondition m_lockCondition;

	// Use this for initialization
	void Start ()
	{
		m_inviteFriendsButton.OnClick += HandleClickInviteFriends;
		m_buyGemsButton.OnClick += HandleClickBuyGems;
		m_waitButton.OnClick += HandleClickWait;
	}

	public void OnEnable()
	{
		FriendGateDisplayData data = (FriendGateDisplayData)GetComponent<UIPopUp>().Data;
		// With null data the lock condition stays unset, so Update skips the timer entirely.
		if(data != null)
		{
			m_lockCondition = data.m_lockCondition;

			AmplitudeAnalytics.Instance.ShowFriendGate(m_lockCondition.m_atLevel, m_lockCondition.GetNumberOfFriendsToShow());
			Refresh();
		}
	}

	private void Refresh()
	{
		// Activates one slot per friend to show, capped at the array length; slots past that count
		// are left as they were.
		for (int i = 0; i < m_lockCondition.GetNumberOfFriendsToShow(); i++)
		{
			if (i < m_friendHierarchies.Length)
			{
				m_friendHierarchies[i].SetActive(true);
			}
			else
			{
				break;
			}
		}

		var friends = FriendData.Instance.GetAllFriends();
		int quadIndex = 0;
		int friendCount = 0;
		if(friends != null)
		{
			// Null entries are skipped without using up a quad, and the loop stops once every quad
			// is filled.
			foreach(var friend in friends)
			{
				if(quadIndex < m_friendQuads.Length)
				{
					if(friend != null)
					{
						m_friendQuads[quadIndex].SetUp(friend.FacebookId);
						quadIndex++;
					}
				}
				else
				{
					break;
				}
			}
			// Counts every entry in the list, including nulls and friends beyond the quad limit.
			friendCount = friends.Count;
		}

		// Example: a condition showing 5 friends with 2 friends present fills the template with 3.
		m_bodyText.text = string.Format(LanguageProvider.Instance.GetNamedTextImmediate(m_bodyNamedText), m_lockCondition.GetNumberOfFriendsToShow()-friendCount);

		Update();
	}

	// Update is called once per frame
	void Update ()
	{
		if (m_lockCondition != null)
		{
			TimeSpan timeSpan = m_lockCondition.GetTimeRemaining(SessionData.Instance.GetCurrentAreaSessionData().GetCurrentLevelSet());
			// if somehow the popup is up after the time has ran out, let's just close it
			if (timeSpan.TotalSeconds < 0)
			{
				// Dismissal is only requested here; the timer text is still written for this
				// frame.
				UIPopupManager.Instance.DismissCurrentPopup();
			}
			m_timerDisplay.text = TimeUtils.GetFormattedTimeStringForOffers(timeSpan, 48, true);
		}
	}

	private void HandleClickInviteFriends()
	{
		AmplitudeAnalytics.Instance.DismissFriendGate("InviteFriends");

		// Run on the inviter singleton so the coroutine outlives this popup when it is dismissed.
		FacebookFriendInviter.Instance.StartCoroutine(FacebookFriendInviter.Instance.DismissCurrentPopupAndInviteFriendsCoroutine(false, null));
	}

    private void HandleClickBuyGems()
	{
		AmplitudeAnalytics.Instance.DismissFriendGate("BuyGems");

		CurrencyManager.Instance.TryShowBuyHardCurrencyPopup();
		UIPopupManager.Instance.DismissCurrentPopup();
	}

	private void HandleClickWait()
	{
		AmplitudeAnalytics.Instance.DismissFriendGate("Wait");

		UIPopupManager.Instance.DismissCurrentPopup();
	}

	private void OnDestroy()
	{
		m_inviteFriendsButton.OnClick -= HandleClickInviteFriends;
		m_buyGemsButton.OnClick -= HandleClickBuyGems;
		m_waitButton.OnClick -= HandleClickWait;
	}
}
