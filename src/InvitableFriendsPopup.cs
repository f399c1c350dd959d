/*
 * Builds a searchable, selectable list of Facebook friends who can be invited, then sends app
 * requests to the chosen ones. Start wires the search box and buttons and starts RefreshFriends.
 * RefreshFriends blocks all input layers while a Graph request for up to m_numberOfFriendsLimit
 * friends runs, then adds one list item per friend that has both an id and a name. Filtering,
 * select-all and sending all work over the shared m_invitableFriends list. OnDestroy tells
 * FacebookFriendInviter whether an invite was attempted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ZalviZo;
using UnityEngine;

/// <summary>
/// Contains initialisation for the invitable friends popup. Is found on a prefab in the world.
/// </summary>
public class InvitableFriendsPopup : MonoBehaviour
{
	[SerializeField]
	private GameObject m_invitableFriendPrefab;

	[SerializeField]
	private UIPopUp m_popup;

	[SerializeField]
	private tk2dUIScrollableArea m_scrollArea;

	[SerializeField]
	private tk2dUITextInput m_textInput;

	[SerializeField]
	private GameObject m_loadingSpinner;

	[SerializeField]
	private Transform m_contentTransform;

	[SerializeField]
	private GameObject m_selectAllTick;

	[SerializeField]
	private tk2dUIItem m_selectAllItem;

	[SerializeField]
	private tk2dUIItem m_sendInviteButton;

	[SerializeField]
	private tk2dUIItem m_dismissButton;

	[SerializeField]
	private tk2dUIItem m_clearSelection;

	/// <summary>
	/// Appended to the Graph query as its limit parameter.
	/// </summary>
	[SerializeField]
	private int m_numberOfFriendsLimit;

	[SerializeField, NamedText]
	private string m_message;

	[SerializeField, NamedText]
	private string m_emptyTextSearchBar;

	/// <summary>
	/// Mirrors the select-all tick. OnFriendToggle clears it when any item is deselected, but
	/// selecting every item by hand never sets it.
	/// </summary>
	private bool m_selectAll;
	private List<InvitableFriendItem> m_invitableFriends;

	/// <summary>
	/// Set only after an app request has been made for at least one selected friend. It chooses
	/// which FacebookFriendInviter handler OnDestroy calls.
	/// </summary>
	private bool m_didAttemptToInviteFriends;

	private void Start()
	{
		m_selectAllTick.SetActive(false);
		m_textInput.OnTextChange += HandleTextChange;
		m_textInput.SetEmptyDisplayText(Singleton<LanguageProvider>.Instance.GetNamedTextImmediate(m_emptyTextSearchBar));
		m_clearSelection.OnClick += ClearFilter;
		m_selectAllItem.OnClick += ToggleSelectAll;
		m_sendInviteButton.OnClick += HandleSendInvitesClicked;
		StartCoroutine(RefreshFriends());

		Singleton<AmplitudeAnalytics>.Instance.ShowInviteFriendsPrompt();
	}

	private IEnumerator RefreshFriends()
	{
		m_loadingSpinner.SetActive(true);
		m_contentTransform.gameObject.SetActive(false);
		// Input stays off for the whole wait and is turned back on before the result is checked,
		// so it is restored on both success and failure.
		Singleton<InputLayerInterface>.Instance.DisableAllLayers();
		m_invitableFriends = new List<InvitableFriendItem>();

		FacebookAPIWaiter apiWaiter = new FacebookAPIWaiter("me/invitable_friends?limit=" + m_numberOfFriendsLimit, Facebook.Unity.HttpMethod.GET, true);
		while (!apiWaiter.IsDone())
		{
			yield return null;
		}

		Singleton<InputLayerInterface>.Instance.EnableAllLayers();
		if (apiWaiter.WasSuccess())
		{
			IDictionary<string, object> data = apiWaiter.GetGraphResponse().ResultDictionary;
			object friendData;
			// "data" must be a non-empty list. A missing, null or empty list dismisses the popup,
			// the same as a failed request.
			if (data.TryGetValue("data", out friendData) && friendData != null && ((List<object>)friendData).Count > 0)
			{
				List<object> friendObjectList = (List<object>)friendData;
				for (int friendIndex = 0; friendIndex < friendObjectList.Count; friendIndex++)
				{
					Dictionary<string, object> friend = (Dictionary<string, object>)friendObjectList[friendIndex];
					// The url stays empty when the picture entry or its keys are missing, or when
					// the picture is a silhouette.
					string url = string.Empty;
					if (friend.ContainsKey("picture"))
					{
						Dictionary<string, object> profilePicture = (Dictionary<string, object>)friend["picture"];
						if (profilePicture.ContainsKey("data"))
						{
							Dictionary<string, object> profilePictureData = (Dictionary<string, object>)profilePicture["data"];
							if (profilePictureData.ContainsKey("is_silhouette") && profilePictureData.ContainsKey("url"))
							{
								bool silhouette = (bool)profilePictureData["is_silhouette"];
								if (!silhouette)
								{
									url = (string)profilePictureData["url"];
								}
							}
						}
					}

					object invite_token;
					object friendName;
					// Friends without a non-empty id or name are skipped. The id becomes the
					// item's invite token.
					if (friend.TryGetValue("id", out invite_token) && !string.IsNullOrEmpty((string)invite_token) &&
						friend.TryGetValue("name", out friendName) && !string.IsNullOrEmpty((string)friendName))
					{
						GameObject newFriend = (GameObject)GameObject.Instantiate(m_invitableFriendPrefab);
						Transform t = newFriend.GetComponent<Transform>();
						// Parenting under the content transform lets its LayoutController position
						// the item.
						t.parent = m_contentTransform;

						InvitableFriendItem ifi = newFriend.GetComponent<InvitableFriendItem>();
						ifi.Setup(friendName.ToString(), invite_token.ToString(), url, OnFriendToggle);
						StartCoroutine(ifi.DownloadProfilePicture());
						m_invitableFriends.Add(ifi);
					}
				}

				m_loadingSpinner.SetActive(false);
				m_contentTransform.gameObject.SetActive(true);
				// Layout and scroll length are computed once, after every item has been added.
				m_contentTransform.GetComponent<LayoutController>().RepositionChildren();
				m_scrollArea.ContentLength = m_scrollArea.MeasureContentLength();
			}
			else
			{
				m_popup.DismissPopup();
			}
		}
		else
		{
			m_popup.DismissPopup();
		}
	}

	private void HandleTextChange(tk2dUITextInput input)
	{
		FilterList(input.Text);
	}

	private void FilterList(string byName)
	{
		Debug.Log("FilterList: " + byName);

		int count = 0;
		foreach (InvitableFriendItem a in m_invitableFriends)
		{
			// string.Contains is ordinal and case-sensitive: "An" matches "Anna" but not "anna".
			// An empty filter shows every item.
			bool shouldBeActive = string.IsNullOrEmpty(byName) || a.Name.Contains(byName);
			a.gameObject.SetActive(shouldBeActive);
			count = shouldBeActive ? count + 1 : count;
		}

		m_contentTransform.GetComponent<LayoutController>().RepositionChildren();
		// When nothing matches, the scroll length is set to 0 instead of measured.
		m_scrollArea.ContentLength = (count > 0) ? m_scrollArea.MeasureContentLength() : 0;
	}

	private void ClearFilter()
	{
		m_textInput.Text = string.Empty;

		// Every item is reactivated here directly, and the layout and scroll length are rebuilt.
		foreach (InvitableFriendItem a in m_invitableFriends)
		{
			a.gameObject.SetActive(true);
		}

		m_contentTransform.GetComponent<LayoutController>().RepositionChildren();
		m_scrollArea.ContentLength = m_scrollArea.MeasureContentLength();
	}

	private void ToggleSelectAll()
	{
		m_selectAll = !m_selectAll;
		m_selectAllTick.SetActive(m_selectAll);
		foreach (InvitableFriendItem a in m_invitableFriends)
		{
			// ToggleSelected flips state, so only items that differ from the new select-all value
			// are toggled. Turning select-all on when 2 of 5 items are selected toggles the other
			// 3.
			if ((m_selectAll && !a.Selected) || (!m_selectAll && a.Selected))
			{
				a.ToggleSelected();
			}
		}
	}

	/// <summary>
	/// Callback given to each item in Setup. Deselecting one item while select-all is on clears the
	/// tick without changing the other items.
	/// </summary>
	private void OnFriendToggle(InvitableFriendItem item)
	{
		item.ToggleSelected();

		if (m_selectAll && !item.Selected)
		{
			m_selectAll = false;
			m_selectAllTick.SetActive(m_selectAll);
		}
	}

	private void HandleSendInvitesClicked()
	{
		StartCoroutine(SendInvites());
	}

	private IEnumerator SendInvites()
	{
		List<string> invitedFriends = new List<string>();
		foreach (InvitableFriendItem ifi in m_invitableFriends)
		{
			if (ifi.Selected)
			{
				invitedFriends.Add(ifi.InviteToken);
			}
		}

		// With nothing selected the click does nothing and the popup stays open.
		if (invitedFriends.Count > 0)
		{
			string message = Singleton<LanguageProvider>.Instance.GetNamedTextImmediate(m_message);
			FacebookAppRequestWaiter appRequest = new FacebookAppRequestWaiter(invitedFriends.ToArray(), message);
			while (!appRequest.IsDone())
			{
				yield return null;
			}

			// A cancelled request is not logged as an error. Analytics, the attempt flag and
			// dismissal follow whether the request succeeded, failed or was cancelled.
			if (!string.IsNullOrEmpty(appRequest.GetError()) && !appRequest.WasCancelled())
			{
				DebugLog.LogError("[InvitableFriendsPopup] AppRequest Error: " + appRequest.GetError());
			}

			// Invite tokens are sent to analytics as one comma-separated string.
			Singleton<AmplitudeAnalytics>.Instance.InviteFriends(string.Join(",", invitedFriends.ToArray()));
			m_didAttemptToInviteFriends = true;
			m_popup.DismissPopup();
		}

	}

	private void OnDestroy()
	{
		if (m_didAttemptToInviteFriends)
		{
			Singleton<FacebookFriendInviter>.Instance.HandlePlayerAttemptToInviteFriendsFromInvitableFriendsPopup();
		}
		else
		{
			Singleton<FacebookFriendInviter>.Instance.HandlePlayerDismissInvitableFriendsPopupWithoutInvitingFriends();
		}

		m_clearSelection.OnClick -= ClearFilter;
		m_selectAllItem.OnClick -= ToggleSelectAll;
		m_sendInviteButton.OnClick -= HandleSendInvitesClicked;
	}
}
