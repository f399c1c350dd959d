/*
 * Opens the team hub from a coroutine. It first checks that the hub is unlocked, and if the player
 * is not authenticated it shows the Facebook connect popup and waits for it to close. Then, if
 * TeamManager is online, it waits until remote data, TeamManager and the profile updater are all
 * idle. A team member then gets the team screen, and anyone else gets the team selection popup.
 * When the checks end with the error flag set, a localised teamplay-unavailable popup is queued
 * instead.
 */
using UnityEngine;
using System.Collections;
using ZalviZo;

public class ShowTeamScreenController : Singleton<ShowTeamScreenController> {
	[SerializeField] private GameObject m_selectTeamPopup;
	[SerializeField] private GameObject m_teamScreenPopup;
	[SerializeField] private GameObject m_facebookConnectPopup;
	
	[SerializeField] [NamedText] private string m_connectToFacebookText;
	/// <summary>
	/// These three keys are looked up through LanguageProvider only when the unavailable popup is
	/// built.
	/// </summary>
	[SerializeField] [NamedText] private string m_teamplayUnavailableTitle;
	[SerializeField] [NamedText] private string m_teamplayUnavailableBody;
	[SerializeField] [NamedText] private string m_teamplayUnavailableButton;
	
	// ===========================================================
	// ===========================================================
	public void TryOpenAsync() {
		// Fire-and-forget entry point for callers that are not coroutines, so the caller cannot
		// tell which popup, if any, was shown.
		StartCoroutine(TryOpen());
	}

	// ===========================================================
	// ===========================================================
	public IEnumerator TryOpen() {
		// Starts true, so a locked hub falls straight through to the unavailable popup.
		bool error = true;
		
		if (TeamplayUnlockHandler.Instance.HasUnlockedFeature(TeamplayUnlockHandler.Feature.TeamplayHub)) {
			bool loginWasDismissed = false;

			// Player must be logged in.
			if (!ParseStateManager.Instance.IsAuthenticated) {
				var data = new UIPopupData();
				data.PopupStartCallback = popup => {
					popup.GetComponent<ConnectToFacebookPopup>().Setup(m_connectToFacebookText);
				};
				data.PopupDismissedCallback = popup => {
					loginWasDismissed = true;
				};
				
				UIPopupManager.Instance.DisplayPopup(m_facebookConnectPopup, data);
				
				while (!loginWasDismissed) {
					yield return null;
				}
				
				// Cleared once the login popup closes. If the player is still offline after that,
				// no popup is shown at all. A player who was already authenticated but is offline
				// gets the unavailable popup instead.
				error = false;
			}
			
			// Player must be online, and have a team before anything can happen.
			if (TeamManager.Instance.IsOnline) {
				// Block until data sync is done.
				while (RemoteData.Instance.IsBusy 
				       || TeamManager.Instance.IsBusy
				       || TeamUpdateProfileController.Instance.IsBusy) {
					yield return null;
				}

				// Being online but having no remote model after the sync wait counts as an error.
				error = RemoteData.Instance.Model == null;

				if (!error && TeamManager.Instance.IsMemberOfTeam) {
					UIPopupManager.Instance.DisplayPopup(m_teamScreenPopup);
				} else if (!error) {
					UIPopupManager.Instance.DisplayPopup(m_selectTeamPopup);
				}
			}
		}

		if (error) {
			var title = Singleton<LanguageProvider>.Instance.GetNamedTextImmediate(m_teamplayUnavailableTitle);
			var body = Singleton<LanguageProvider>.Instance.GetNamedTextImmediate(m_teamplayUnavailableBody);
			var button = Singleton<LanguageProvider>.Instance.GetNamedTextImmediate(m_teamplayUnavailableButton);
			Singleton<CommonUtils>.Instance.ShowGenericPopupNext(title, body, button, null);
		}
	}
}
