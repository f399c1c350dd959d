/*
 * Shows a popup telling the player they overtook one or more friends, and on tap posts an overtake
 * story to Facebook for each of them. SetUp must run before the tap, because it stores the friend
 * list that PostToFacebook walks; it picks one of three localized templates by friend count and
 * passes the friends' Facebook IDs to the portrait controller. PostToFacebook creates one request
 * per friend, polls every frame until all report done, then logs analytics and dismisses the
 * popup.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using ZalviZo;
using ZalviZo.Analytics;
using UnityEngine;

public class FriendOvertakePopup : MonoBehaviour
{
	[NamedText]
	[SerializeField]
	private string m_overtakeMessage_1;
	[NamedText]
	[SerializeField]
	private string m_overtakeMessage_2;
	[SerializeField]
	[NamedText]
	private string m_overtakeMessage_3;
	
	/// <summary>
	/// The popup component
	/// </summary>
	[SerializeField]
	private UIPopUp m_popup;

	/// <summary>
	/// The ui item.
	/// </summary>
	[SerializeField]
	private tk2dUIItem m_uiItem;

	[SerializeField]
	private tk2dTextMesh m_overtakeMessageTextMesh;
	
	[SerializeField]
	private FacebookPortraitController m_fbPortraitControl;

	private List <PlayerStatusModel> m_friendModels;

	/// <summary>
	/// Keeps the text before the first space, so "Ann Lee" gives "Ann"; a name without a space
	/// comes back whole, and a leading space gives an empty string.
	/// </summary>
	private static string GetFirstName(string playerName)
	{
		int spaceIndex = playerName.IndexOf(' ');
		return spaceIndex < 0 ? playerName : playerName.Substring(0, spaceIndex);
	}

	/// <summary>
	/// An empty list matches none of the branches below and leaves the message text unchanged; null
	/// or empty names format as empty strings.
	/// </summary>
	public void SetUp(List <PlayerStatusModel> friendModels)
	{
		m_friendModels = friendModels;

		// set overtake message
		if(friendModels.Count == 1)
		{
			string displayMessage = LanguageProvider.Instance.GetNamedTextImmediate(m_overtakeMessage_1);
			string firstFriendFirstName = string.Empty;
			if(!string.IsNullOrEmpty(friendModels[0].PlayerName))
			{
				firstFriendFirstName = GetFirstName(friendModels[0].PlayerName);
			}
			string replacedMessage = string.Format(displayMessage, firstFriendFirstName);
			m_overtakeMessageTextMesh.text = replacedMessage;
		}
		else if(friendModels.Count == 2)
		{
			string displayMessage = LanguageProvider.Instance.GetNamedTextImmediate(m_overtakeMessage_2);
			string firstFriendFirstName = string.Empty;
			if(!string.IsNullOrEmpty(friendModels[0].PlayerName))
			{
				firstFriendFirstName = GetFirstName(friendModels[0].PlayerName);
			}
			string secondFriendFirstName = string.Empty;
			if(!string.IsNullOrEmpty(friendModels[1].PlayerName))
			{
				secondFriendFirstName = GetFirstName(friendModels[1].PlayerName);
			}
			string replacedMessage = string.Format(displayMessage, firstFriendFirstName, secondFriendFirstName);
			m_overtakeMessageTextMesh.text = replacedMessage;
		}
		else if(friendModels.Count >= 3)
		{
			// For three or more only the first friend is named and the rest are counted: four
			// friends fill the template with the first name and 3.
			string displayMessage = LanguageProvider.Instance.GetNamedTextImmediate(m_overtakeMessage_3);
			string firstFriendFirstName = string.Empty;
			if(!string.IsNullOrEmpty(friendModels[0].PlayerName))
			{
				firstFriendFirstName = GetFirstName(friendModels[0].PlayerName);
			}
			string replacedMessage = string.Format(displayMessage, firstFriendFirstName, (friendModels.Count - 1));
			m_overtakeMessageTextMesh.text = replacedMessage;
		}

		// set portraits
		string[] friendFbIds = friendModels.Select(p => p.FacebookId).ToArray();
		m_fbPortraitControl.SetFriends(friendFbIds);
	}

	// Use this for initialization
	void Start ()
	{
		// Each tap starts a new posting coroutine.
		m_uiItem.OnClick += () => StartCoroutine(this.PostToFacebook());
	}
	
	private IEnumerator PostToFacebook()
	{
		// post to friends' activity stream
		List <FacebookAPIWaiter> allStories = new List<FacebookAPIWaiter>();	
				
		for(int i = 0; i < m_friendModels.Count; i++)
		{
			PlayerStatusModel friend = m_friendModels[i];
			// The friend's Facebook ID goes into the profile parameter; all requests are created
			// before any waiting starts.
			FacebookAPIWaiter overtakeStory = new FacebookAPIWaiter("me/potionpop:overtake?profile="+friend.FacebookId, HttpMethod.POST, true);
			allStories.Add(overtakeStory);
		}
		
		// Each frame checks every waiter rather than stopping at the first unfinished one; with an
		// empty friend list allDone is true at once and the loop exits immediately.
		while(true)
		{
			bool allDone = true;
			foreach(FacebookAPIWaiter apiWaiter in allStories)
			{
				allDone &= apiWaiter.IsDone();
			}
			if(allDone)
			{
				break;
			}
			else
			{
				yield return null;
			}
		}
		AmplitudeAnalytics.Instance.ShareOvertakeFriends(m_friendModels);
		m_popup.DismissPopup();
	}
}
