using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

using ZalviZo;

/// <summary>
/// Rewards the player per friend who joined, paying either gems or beans, never both.
/// </summary>
public class RewardForFriendsJoiningPopup : MonoBehaviour
{
	[SerializeField]
	private tk2dTextMesh m_counterField = null;

	[SerializeField]
	private GameObject m_beansHierarchy = null;

	[SerializeField]
	private GameObject m_gemsHierarchy = null;

	[SerializeField]
	private tk2dUIItem m_acceptButton = null;

	[SerializeField]
	private FacebookPortraitController m_fbPortraitControl = null;

	[SerializeField]
	private tk2dTextMesh m_headingTextMesh = null;

	[SerializeField]
	private tk2dTextMesh m_beansInfoTextMesh = null;

	[SerializeField]
	private tk2dTextMesh m_gemsInfoTextMesh = null;

	[NamedText]
	[SerializeField]
	private string m_rewardMessage_1;

	[NamedText]
	[SerializeField]
	private string m_rewardMessage_2;

	[SerializeField]
	[NamedText]
	private string m_rewardMessage_3;

	[SerializeField]
	[NamedText]
	private string m_beansMessage;

	[SerializeField]
	[NamedText]
	private string m_gemsMessage;

	private List<PlayerStatusModel> m_toRewardFor;
	private int m_gems = 0;
	private int m_beans = 0;

	void OnEnable()
	{
		m_acceptButton.OnClick += AcceptButtonClicked;
	}
    
	void OnDisable()
	{
		m_acceptButton.OnClick -= AcceptButtonClicked;
	}

	/// <summary>
	/// Returns the text before the first space, or the whole name when it has no space.
	/// </summary>
	private static string GetFirstName(string playerName)
	{
		int spaceIndex = playerName.IndexOf(' ');
		return spaceIndex >= 0 ? playerName.Substring(0, spaceIndex) : playerName;
	}

	/// <summary>
	/// The list is kept by reference and cleared on accept, so the caller's list is emptied too.
	/// </summary>
	public void SetUpWith(int beans, int gems, List<PlayerStatusModel> toRewardFor)
	{
		m_toRewardFor = toRewardFor;
		m_beans = beans;
		m_gems = gems;

		if (m_beansInfoTextMesh != null)
		{
			string text = LanguageProvider.Instance.GetNamedTextImmediate(m_beansMessage);
			m_beansInfoTextMesh.text = string.Format(text, beans);
		}

		if (m_gemsInfoTextMesh != null)
		{
			string text = LanguageProvider.Instance.GetNamedTextImmediate(m_gemsMessage);
			m_gemsInfoTextMesh.text = string.Format(text, gems);
		}

		// Gems win whenever gems is non-zero; beans are used only when gems is zero.
		if (gems != 0)
		{
			StatusBarDisplayer.Instance.Show(StatusBarDisplayer.ShowType.Gems);
			m_gemsHierarchy.SetActive(true);
			m_beansHierarchy.SetActive(false);

			// Shows the total, e.g. 10 per friend and 3 friends reads "30", with group separators.
			m_counterField.text = string.Format("{0:n0}", gems * toRewardFor.Count);
			m_counterField.Commit();
		}
		else
		{
			StatusBarDisplayer.Instance.Show(StatusBarDisplayer.ShowType.Beans);
			m_gemsHierarchy.SetActive(false);
			m_beansHierarchy.SetActive(true);

			m_counterField.text = string.Format("{0:n0}", beans * toRewardFor.Count);
			m_counterField.Commit();
		}

		// The heading picks a text by friend count; with an empty list no heading is set, and null
		// or empty names leave a blank name.
		int amount = toRewardFor.Count;
		if (amount == 1)
		{
			string text = LanguageProvider.Instance.GetNamedTextImmediate(m_rewardMessage_1);

            string firstName = string.Empty;

            if(!string.IsNullOrEmpty(toRewardFor[0].PlayerName))
            {
                firstName = GetFirstName(toRewardFor[0].PlayerName);
            }

			string message = string.Format(text, firstName);

			m_headingTextMesh.text = message;
		}
		else if (amount == 2)
		{
			string text = LanguageProvider.Instance.GetNamedTextImmediate(m_rewardMessage_2);

            string firstName_1 = string.Empty;

            if (!string.IsNullOrEmpty(toRewardFor[0].PlayerName))
            {
                firstName_1 = GetFirstName(toRewardFor[0].PlayerName);
            }

            string firstName_2 = string.Empty;

            if(!string.IsNullOrEmpty(toRewardFor[1].PlayerName))
            {
                firstName_2 = GetFirstName(toRewardFor[1].PlayerName);
            }

			string message = string.Format(text, firstName_1, firstName_2);

			m_headingTextMesh.text = message;
		}
		else if (amount >= 3)
		{
			string text = LanguageProvider.Instance.GetNamedTextImmediate(m_rewardMessage_3);

            string firstName = string.Empty;

            if(!string.IsNullOrEmpty(toRewardFor[0].PlayerName))
            {
                firstName = GetFirstName(toRewardFor[0].PlayerName);
            }

			// With three or more friends only the first is named and the rest are counted, e.g. 4
			// friends shows one name plus 3.
			string message = string.Format(text, firstName, toRewardFor.Count - 1);

			m_headingTextMesh.text = message;
		}

		string[] facebookIds = ((IEnumerable<PlayerStatusModel>)toRewardFor).Select(p => p.FacebookId).ToArray();
		m_fbPortraitControl.SetFriends(facebookIds);
	}

	/// <summary>
	/// The currency awarded must match the choice in SetUpWith, so it uses the same gems-non-zero
	/// test.
	/// </summary>
	private void AcceptButtonClicked()
	{
		if (m_gems != 0)
		{
			StatusBarDisplayer.Instance.Hide(StatusBarDisplayer.ShowType.Gems);
			CurrencyManager.Instance.AwardCurrency(PurchaseCurrency.HardCurrency, m_gems * m_toRewardFor.Count);
		}
		else
		{
			StatusBarDisplayer.Instance.Hide(StatusBarDisplayer.ShowType.Beans);
			CurrencyManager.Instance.AwardCurrency(PurchaseCurrency.SoftCurrency, m_beans * m_toRewardFor.Count);
		}

		List<string> rewardeeFacebookIds = new List<string>();
		foreach (PlayerStatusModel player in m_toRewardFor)
		{
			rewardeeFacebookIds.Add(player.FacebookId);

			// Each friend is marked as rewarded by ObjectId so they are not rewarded again; the
			// save at the end keeps this locally.
			SaveData.Instance.ProgressModel.MarkFriendAsRewardedFor(player.ObjectId);
		}

		// Both totals are reported, so the unused currency is still logged even though it was not
		// paid.
		AmplitudeAnalytics.Instance.AcceptedGemsForNewFacebookFriendsJoined(rewardeeFacebookIds, m_gems * m_toRewardFor.Count, m_beans * m_toRewardFor.Count);

		m_toRewardFor.Clear();

		UIPopupManager.Instance.DismissCurrentPopup();

		SaveData.Instance.SaveModels(SaveData.SaveType.LocalOnly);
	}
}
