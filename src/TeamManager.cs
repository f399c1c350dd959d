/*
 * Holds the player's current team and runs the server calls that change it. Joining, auto-joining,
 * creating, leaving and refreshing are coroutines that each call a Parse cloud function, wait for
 * it to finish and update the stored team. Most of them then raise TeamDidRefreshEvent. All of
 * them share the IsBusy flag, so only one runs at a time, and a call made while offline or busy
 * ends at once with no effect. Joining and creating first show the avatar selection popup and only
 * contact the server after a successful choice, then reopen the team screen.
 */
using System.Collections.Generic;
using System;
using System.Collections;
using System.Text;
using Parse;
using UnityEngine;
using ZalviZo;

public class TeamManager : Singleton<TeamManager> {
	/// Event invoked when we refresh our team.
	public event Action TeamDidRefreshEvent;
	
	/// <summary>
	/// Prefab that ChooseAvatar shows before joining or creating a team.
	/// </summary>
	[SerializeField] private GameObject m_avatarSelectPopup;
	
	/// <summary>
	/// Null whenever the player has no team; IsMemberOfTeam, TeamName and TeamMembers all derive
	/// from it.
	/// </summary>
	private TeamModel m_currentTeam = null;
	
	// =======================================================================================================================
	// Properties
	// =======================================================================================================================
	public bool IsOnline {
		get {
			// Every condition must hold, evaluated left to right with short-circuiting. This means
			// the beta flag on the current Parse user is read only after the Parse login check
			// passes. Remote data that is still busy also counts as offline.
			return InternetReachabilityVerifier.Instance.status == InternetReachabilityVerifier.Status.NetVerified &&
				SaveData.Instance.Initialised && 
			       BuildConfig.Instance.GetIsTeamplayEnabled() &&
			       ParseStateManager.Instance.IsLoggedInToParse && 
			       RemoteData.Instance.Model != null &&
			       !RemoteData.Instance.IsBusy &&
			       UserIsAuthorisedForBeta();
		}
	}
	
	/// <summary>
	/// Set for the whole run of each team coroutine. The team screen reads it to wait, and team
	/// choices read it to disable input.
	/// </summary>
	public bool IsBusy {
		get; private set;
	}
	
	public bool IsMemberOfTeam {
		get {
			return m_currentTeam != null;
		}
	}
	
	public string TeamName {
		get {
			return IsMemberOfTeam ? m_currentTeam.TeamName : string.Empty;
		}
	}

	public TeamModel CurrentTeam {
		get { return m_currentTeam; }
	}
	
	/// <summary>
	/// Returns null, not an empty list, when there is no team; TeamMemberStatusSpawner checks for
	/// that.
	/// </summary>
	public List<ParseUser> TeamMembers {
		get {
		    return m_currentTeam != null ? m_currentTeam.AllTeamMembersList : null;
		}
	}

	// =======================================================================================================================
	// =======================================================================================================================
	public int GetMovesFoundByPlayer(PlayerRemoteModel prm) {
		// Returns 0 when there is no team to look the player up in.
		if (m_currentTeam != null) {
			return m_currentTeam.GetMovesFoundByPlayer(prm);
		}
		return 0;
	}
	
	// =======================================================================================================================
	// =======================================================================================================================
	public bool UserIsAuthorisedForBeta() {
		bool result = false;
		// False when the current user has no multiplayerBeta value; otherwise the stored value.
		return ParseUser.CurrentUser.TryGetValue<bool>("multiplayerBeta", out result) && result;
	}
	
	// =======================================================================================================================
	// Lets the player choose an avatar, then asks the server to join the given team.
	// =======================================================================================================================
	public void JoinNewTeamAsync(string teamId) {
		StartCoroutine(JoinNewTeam(teamId));
	}
	
	public IEnumerator JoinNewTeam(string teamId) {
		// When offline or already busy, the coroutine ends at once, with no avatar popup and no
		// event.
		if (IsOnline && !IsBusy) {
			IsBusy = true;

			bool didSucceed = false;
			// Runs the avatar popup to completion first; the server is only asked to join after an
			// avatar was chosen successfully.
			yield return StartCoroutine(ChooseAvatar((success) => {
				didSucceed = success;
			}));

			if (didSucceed) {
				Dictionary<string, object> cloudParams = new Dictionary<string, object>();
				cloudParams.Add("teamId", teamId);
			
				ParseCloudCallWaiter<TeamModel> callWaiter = new ParseCloudCallWaiter<TeamModel>("joinTeam", cloudParams);
				while (!callWaiter.IsDone()) {
					yield return null;
				}
				
				// Whatever the call returns replaces the current team.
				m_currentTeam = callWaiter.GetResult();
				
				if (TeamDidRefreshEvent != null) {
					TeamDidRefreshEvent();
				}
				
				// Started while IsBusy is still true, so if the team screen reaches its sync wait
				// loop, it holds there until IsBusy is cleared below. Only then does it pick which
				// popup to show.
				ShowTeamScreenController.Instance.TryOpenAsync();
			} else {
				DebugLog.LogError("[TeamManager] Could not set Avatar - Did not join team.");
			}
			IsBusy = false;
		}
	}

	// =======================================================================================================================
	// =======================================================================================================================
	public IEnumerator AutoJoinNewTeam() {
		if (IsOnline && !IsBusy) {
			IsBusy = true;

			// Lets the server pick the team, without the avatar popup and without opening the team
			// screen afterwards.
			ParseCloudCallWaiter<TeamModel> callWaiter = new ParseCloudCallWaiter<TeamModel>("autoJoinTeam");
			while (!callWaiter.IsDone()) {
				yield return null;
			}
			
			m_currentTeam = callWaiter.GetResult();
			
			if (TeamDidRefreshEvent != null) {
				TeamDidRefreshEvent();
			}

			IsBusy = false;
		}
	}
	
	// =======================================================================================================================
	// =======================================================================================================================
	public void CreateNewTeamAsync() {
		StartCoroutine(CreateNewTeam());
	}
	
	public IEnumerator CreateNewTeam() {
		if (IsOnline && !IsBusy) {
			IsBusy = true;

			bool didSucceed = false;
			yield return StartCoroutine(ChooseAvatar((success) => {
				didSucceed = success;
			}));

			if (didSucceed) {
				ParseCloudCallWaiter<TeamModel> callWaiter = new ParseCloudCallWaiter<TeamModel>("createTeam");

				while (!callWaiter.IsDone()) {
					yield return null;
				}
				
				m_currentTeam = callWaiter.GetResult();
				
				if (TeamDidRefreshEvent != null) {
					TeamDidRefreshEvent();
				}

				ShowTeamScreenController.Instance.TryOpenAsync();
			} else {
				DebugLog.LogError("[TeamManager] Could not set Avatar - Did not join team.");
			}
			IsBusy = false;
		}
	}

	// =======================================================================================================================
	// =======================================================================================================================
	public IEnumerator LeaveTeam() {
		if (IsOnline && !IsBusy) {
			IsBusy = true;

			ParseCloudCallWaiter<object> callWaiter = new ParseCloudCallWaiter<object>("leaveTeam");
			
			while (!callWaiter.IsDone()) {
				yield return null;
			}
			if (!callWaiter.IsError()) {
				// The result is cast to bool. The team is cleared only when the call did not error
				// and returned true; otherwise the current team is kept.
				if ((bool)callWaiter.GetResult()) {
					m_currentTeam = null;
				}
			}
			IsBusy = false;
		}
	}
	
	// =======================================================================================================================
	// =======================================================================================================================
	public IEnumerator RefreshTeam() {
		if (IsOnline && !IsBusy) {
			IsBusy = true;
			
			ParseCloudCallWaiter<TeamModel> callWaiter = new ParseCloudCallWaiter<TeamModel>("getTeam");
			while (!callWaiter.IsDone()) {
				yield return null;
			}
			m_currentTeam = callWaiter.GetResult();
			
			// The refresh log is built and written only in the editor.
			if (Application.isEditor) {
				var debugSb = new StringBuilder();
				debugSb.AppendLine("[TeamManager] RefreshTeam()");

				if (m_currentTeam == null) {
					debugSb.AppendLine("[TeamManager] Not a Member of a Team!");
				} else {
					debugSb.AppendLine("[TeamManager] Current Team: " + m_currentTeam);
				}

				DebugLog.Log(debugSb.ToString());
			}
			
			if (TeamDidRefreshEvent != null) {
				TeamDidRefreshEvent();
			}

			IsBusy = false;
		}
	}
	
	// =======================================================================================================================
	// =======================================================================================================================
	private IEnumerator ChooseAvatar(Action<bool> successCallback) {
		bool didSucceeed = false;
		bool chosen = false;
		var data = new UIPopupData();
		
		// The popup hands over its success callback when it starts. The loop below then polls each
		// frame until that callback has fired.
		data.PopupStartCallback = popup => {
			popup.GetComponent<AvatarSelectionController>().SetSuccessCallback((success) => {
				chosen = true;
				didSucceeed = success;
			});
		};
		
		UIPopupManager.Instance.DisplayPopup(m_avatarSelectPopup, data);
		
		while (!chosen) {
			yield return null;
		}
		
		// Passes the popup's outcome to the caller, which JoinNewTeam and CreateNewTeam capture in
		// a local before deciding whether to call the server.
		successCallback(didSucceeed);
	}
	
	// =======================================================================================================================
	// =======================================================================================================================
	private void Start() {
		// Registers TeamModel with Parse so objects of its class are created as TeamModel
		// instances.
		ParseObject.RegisterSubclass<TeamModel>();
	}
}
