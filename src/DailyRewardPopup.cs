/*
 * Grants the daily reward as soon as the popup starts: a configured base amount plus a bonus per
 * friend, shown in one of two layouts depending on whether the player has any friends. Start picks
 * the layout and caches that layout's text meshes and invite button into shared fields, which the
 * click handler and OnDestroy later read. It then credits the base reward and the bonus after
 * configurable delays, records the claim time, saves locally and logs analytics, with every input
 * layer disabled throughout. The invite button unsubscribes itself on its first click and starts a
 * coroutine that logs into Facebook if needed before handing off to the friend inviter.
 */
using Facebook;
using Facebook.Unity;
using ZalviZo;
using ZalviZo.Analytics;
using UnityEngine;

public class DailyRewardPopup : MonoBehaviour
{
	[SerializeField]
	private GameObject m_hasFriendsHierarchy;
	[SerializeField]
	private GameObject m_noFriendsHierarchy;
	[SerializeField]
	private tk2dTextMesh m_baseRewardText;
	[SerializeField]
	private tk2dTextMesh m_hasFriendsNumberOfFriendsText;
	[SerializeField]
	private tk2dTextMesh m_hasFriendsFriendBonusText;
	[SerializeField]
	private tk2dUIItem m_hasFriendsInviteFriendsButton;
	[SerializeField]
	private tk2dTextMesh m_noFriendsNumberOfFriendsText;
	[SerializeField]
	private tk2dTextMesh m_noFriendsFriendBonusText;
	[SerializeField]
	private tk2dUIItem m_noFriendsInviteFriendsButton;
	[SerializeField]
	private float m_delayBeforeCreditBaseReward;
	[SerializeField]
	private float m_delayBeforeCreditFriendBonus;

	/// <summary>
	/// These three are filled in Start from whichever layout is active, so the click handler and
	/// OnDestroy depend on Start having reached that point.
	/// </summary>
	private tk2dTextMesh m_numberOfFriendsText;
	private tk2dTextMesh m_friendBonusText;
	private tk2dUIItem m_inviteFriendsButton;

	private System.Collections.IEnumerator Start()
	{
		InputLayerInterface.Instance.DisableAllLayers();
		
		PurchaseCurrency rewardCurrency = Configuration.Current.MiscData.DailyRewardCurrency;
		int baseRewardAmount = Configuration.Current.MiscData.DailyRewardBaseAmount;
		int numFriends = FriendData.Instance.GetNumberOfFriends();
		// Example: 3 friends at 10 per friend gives a friendBonus of 30, and with a base of 50 the
		// totalReward sent to analytics is 80.
		int friendBonus = numFriends * Configuration.Current.MiscData.DailyRewardAmountPerFriend;
		int totalReward = baseRewardAmount + friendBonus;
		if (numFriends > 0)
		{
			m_noFriendsHierarchy.SetActive(false);
			m_hasFriendsHierarchy.SetActive(true);
			m_numberOfFriendsText = m_hasFriendsNumberOfFriendsText;
			m_friendBonusText = m_hasFriendsFriendBonusText;
			m_inviteFriendsButton = m_hasFriendsInviteFriendsButton;
		}
		else
		{
			m_hasFriendsHierarchy.SetActive(false);
			m_noFriendsHierarchy.SetActive(true);
			m_numberOfFriendsText = m_noFriendsNumberOfFriendsText;
			m_friendBonusText = m_noFriendsFriendBonusText;
			m_inviteFriendsButton = m_noFriendsInviteFriendsButton;
		}

		m_inviteFriendsButton.OnClick += HandleClickedConnectAndInviteFriends;
		m_baseRewardText.text = baseRewardAmount.ToString();
		m_numberOfFriendsText.text = numFriends.ToString();
		m_friendBonusText.text = friendBonus.ToString();

		// Input stays disabled across both waits, so the player can't interact before crediting
		// finishes.
		yield return new WaitForSeconds(m_delayBeforeCreditBaseReward);
		CurrencyManager.Instance.AwardCurrency(rewardCurrency, baseRewardAmount, m_baseRewardText.transform);
		// With no friends the bonus is zero, so the second wait and award are skipped.
		if (numFriends > 0)
		{
			yield return new WaitForSeconds(m_delayBeforeCreditFriendBonus);
			CurrencyManager.Instance.AwardCurrency(rewardCurrency, friendBonus, m_friendBonusText.transform);
		}
		// The claim time is stamped in UTC only after the awards, then saved locally before the
		// analytics event is sent.
		SaveData.Instance.ProgressModel.DailyRewardLastClaimedDate = System.DateTime.UtcNow;


		SaveData.Instance.SaveModels(SaveData.SaveType.LocalOnly, false, null);
		AmplitudeAnalytics.Instance.ReceivedDailyReward(rewardCurrency, totalReward);
		
		InputLayerInterface.Instance.EnableAllLayers();
	}

	void HandleClickedConnectAndInviteFriends()
	{
		// Unsubscribing first stops repeated taps from starting a second login-and-invite
		// coroutine; the removal in OnDestroy then has nothing left to remove.
		m_inviteFriendsButton.OnClick -= HandleClickedConnectAndInviteFriends;
		StartCoroutine(ConnectAndInvite());
	}

	System.Collections.IEnumerator ConnectAndInvite()
	{
		InputLayerInterface.Instance.DisableAllLayers();
		if (!FB.IsLoggedIn)
		{
			UserManager.Instance.DoFacebookLogIn();
			// Polls once per frame until the login request finishes, with input still disabled;
			// the inviter runs afterwards whether or not login succeeded.
			while (UserManager.Instance.IsBusy)
			{
				yield return null;
			}
		}
		InputLayerInterface.Instance.EnableAllLayers();
		// Started on the inviter singleton rather than on this component, so it keeps running
		// after this popup is dismissed and destroyed.
		FacebookFriendInviter.Instance.StartCoroutine(FacebookFriendInviter.Instance.DismissCurrentPopupAndInviteFriendsCoroutine(false, null));
	}

	void OnDestroy()
	{
		m_inviteFriendsButton.OnClick -= HandleClickedConnectAndInviteFriends;
	}
}
