using UnityEngine;
using System.Collections;
using ZalviZo;

public class ShowDailyChallengeScreenController : Singleton<ShowDailyChallengeScreenController> {

	[SerializeField]
	private GameObject m_preTeamGamePopup;

	[SerializeField][NamedText]
	private string m_dailyChallengeUnavailableTitle;

	[SerializeField][NamedText]
	private string m_dailyChallengeUnavailableBody;

	[SerializeField][NamedText]
	private string m_dailyChallengeUnavailableButton;

	//Members
	public void TryOpenAsync() {
		StartCoroutine (TryOpen ());
	}

	/// <summary>
	/// Shows the unavailable popup when the feature is locked, or when the player is authenticated
	/// but offline or without remote data. Unauthenticated players pass without any check, and
	/// a player who passes sees today's challenge.
	/// </summary>
	public IEnumerator TryOpen() {
		bool error = true; 

		if (Singleton<TeamplayUnlockHandler>.Instance.HasUnlockedFeature(TeamplayUnlockHandler.Feature.DailyChallenge)) {
			//Confirm whether we can open Daily Challenge
			if (ParseStateManager.Instance.IsAuthenticated) {
				if (InternetReachabilityVerifier.Instance.status == InternetReachabilityVerifier.Status.NetVerified) {
					//Wait until we're no longer busy
					while ((RemoteData.Instance.IsBusy && RemoteData.Instance.Model == null) || RemoteData.Instance.IsBusy || TeamManager.Instance.IsBusy) {
						yield return null;
					}

					error = (RemoteData.Instance.Model == null);
				} else {
					error = true;
				}
			} else {
				error = false;
			}
		}

		//Display notification
		if (error) {
			string title = Singleton<LanguageProvider>.Instance.GetNamedTextImmediate(m_dailyChallengeUnavailableTitle);
			string body = Singleton<LanguageProvider>.Instance.GetNamedTextImmediate(m_dailyChallengeUnavailableBody);
			string button = Singleton<LanguageProvider>.Instance.GetNamedTextImmediate(m_dailyChallengeUnavailableButton);
			Singleton<CommonUtils>.Instance.ShowGenericPopupNext(title, body, button, null);
		} else {
			UIPopupManager.Instance.DisplayPopup(m_preTeamGamePopup);
		}
	}
}
