/*
 * Banks extra daily-challenge moves found during play and hands them to the server. TryFindMove
 * rolls against a per-move chance list from configuration and raises the saved banked count on
 * success. ReconcileMoves sends that count to the "reconcileMovesFound" cloud function and clears
 * it once the server confirms. m_hasUnlocked is read from the unlock handler at start and on
 * resume, so the first call after the feature unlocks mid-session grants one move without a roll.
 */
using UnityEngine;
using System.Collections;
using System;
using ZalviZo;
using Random = UnityEngine.Random;
using System.Collections.Generic;
using Parse;

public class FindTeamMoveHandler : Singleton<FindTeamMoveHandler> {
	#region Serialized Members
	[SerializeField]
	private GameObject m_teamMoveFoundPopup;

	[SerializeField]
	private GameObject m_facebookConnectPopupPrefab;
	#endregion

	#region Private Members
	private bool m_hasUnlocked;
	private MessageData m_teamNotificationData;
	#endregion

	#region Properties
	/// <summary>
	/// The chance list holds one entry per move that can be found, so its length caps the moves
	/// found.
	/// </summary>
	public int MaximumNumberOfMoves {
		get {
			return Configuration.Current.MiscData.DailyChallengeFindMoveChances.Count;
		}
	}

	public DateTime? m_lastDateFound {
		get {
			return null;
		}
		set {

		}
	}
	#endregion

	#region Members
	//Deterministic
	public int GetNumberOfMovesBanked() {
		return SaveData.Instance.StatusModel.BankedMoves;
	}

	public bool TryFindMove(){
		SelectedLevel level = SelectedLevel.Instance;
		if (level.Get () == null) {
			return false;
		}

		if (!BuildConfig.Instance.GetIsTeamplayEnabled()) {
			return false;
		}

		if (m_hasUnlocked) {
			// Counts banked moves plus moves already found on the server and uses that count to
			// index the chance list. With chances [1, 0.5, 0.25], 1 banked and 0 remote, the
			// threshold is 0.5, so a roll of 0.4 finds a move and a roll of 0.6 does not.
			int movesFound = GetNumberOfMovesBanked() + (RemoteData.Instance.Model != null ? RemoteData.Instance.Model.MultiplayerMovesFound : 0);
			if (movesFound < MaximumNumberOfMoves) {
				//Prob Check
				float randValue = Random.Range (0f, 1f);

				float probabilityThreshold = 0f;

				// Authenticated players need a verified connection. Players who are not
				// authenticated need either no last-found time or enough hours since it. Otherwise
				// the threshold stays 0.
				bool loggedInOnline = ParseStateManager.Instance.IsAuthenticated && 
									  InternetReachabilityVerifier.Instance.status==InternetReachabilityVerifier.Status.NetVerified;
				bool offlineWithCooldown =  !ParseStateManager.Instance.IsAuthenticated && (!m_lastDateFound.HasValue || 
											((DateTime.Now - m_lastDateFound.Value).TotalHours >= Configuration.Current.MiscData.HoursBetweenFindingMovesWhenLoggedOut));

				//Prob. Thresholds
				if (loggedInOnline || offlineWithCooldown) {
					probabilityThreshold = Configuration.Current.MiscData.DailyChallengeFindMoveChances[movesFound];
				}

				if (randValue <= probabilityThreshold) {
					//Record Time, if success
					m_lastDateFound = DateTime.Now;

					//Bank the move found
					this.BankMove();

					return true;
				}
			}
		} else if (TeamplayUnlockHandler.Instance.HasUnlockedFeature(TeamplayUnlockHandler.Feature.DailyChallengeMoves)) {
			//Record Date when unlocked
			m_lastDateFound = DateTime.Now;

			m_hasUnlocked = true;

			//Bank the move
			this.BankMove();

			//Return Success
			return true;
		}

		return false;
	}

	public void ReconcileMoves(Action<bool> successCallback = null) { 
		StartCoroutine(ReconcileMovesEnumerator(successCallback));
	}
		
	public IEnumerator TryShowDailyMovePopup() {
		if (this.GetNumberOfMovesBanked () > 0) {
			bool dismissedPopup = false;

			UIPopupData data = new UIPopupData ();
			data.PopupDismissedCallback = (UIPopUp popup) => {
				//Signal
				dismissedPopup = true;
			};

			//Show the popup
			UIPopupManager.Instance.AddPopupToFrontOfQueue (m_teamMoveFoundPopup, data);

			//Wait for this to be dismissed
			while (!dismissedPopup) {
				yield return null;
			}
		}
	}
	#endregion

	#region Helpers
	public void ClearBankedMoves() {
		SaveData.Instance.StatusModel.BankedMoves = 0;
	}

	private void BankMove() {
		SaveData.Instance.StatusModel.BankedMoves++;

	}
	#endregion

	#region Coroutines
	/// <summary>
	/// Does nothing, and never calls back, when no moves are banked. Success needs no error, a
	/// result dictionary and a "result" entry holding a bool. The callback runs before the banked
	/// count is cleared and remote data refreshed.
	/// </summary>
	private IEnumerator ReconcileMovesEnumerator(Action<bool> successCallback = null) {
		int bankedMoveCount = GetNumberOfMovesBanked ();

		if (bankedMoveCount > 0) {
			//Required Params
			Dictionary<string, object> cloudParams = new Dictionary<string, object> ();
			cloudParams.Add("bankedMoves", bankedMoveCount);

			//Cloud Call
			ParseCloudCallWaiter<Dictionary<string, object>> callWaiter =
				new ParseCloudCallWaiter<Dictionary<string, object>> ("reconcileMovesFound", cloudParams);
			while (!callWaiter.IsDone()) {
				yield return null;
			}

			//Parse Result
			bool success = false;
			if (!callWaiter.IsError() && callWaiter.GetResult() != null) {
				object resultObj = null;
				if (callWaiter.GetResult().TryGetValue("result", out resultObj)) {
					success = (bool)resultObj;
				}
			}

			//Callback to Caller
			if (successCallback != null) {
				successCallback(success);
			}

            //Move from Banked to Actual, if success
            if (success) {
				this.ClearBankedMoves();

				//Refresh Remote Model
				yield return StartCoroutine(RemoteData.Instance.Refresh());
			}
		}
	}
	#endregion

	#region Monobehaviour

	/// <summary>
	/// Waits for save data to finish initialising before reading the unlock state;
	/// OnApplicationPause repeats this on resume.
	/// </summary>
	private IEnumerator Start() {
		while (!SaveData.Instance.Initialised) {
			yield return null;
		}

		m_hasUnlocked = TeamplayUnlockHandler.Instance.HasUnlockedFeature(TeamplayUnlockHandler.Feature.DailyChallengeMoves);
	}

	private IEnumerator OnApplicationPause(bool paused) {
		if (!paused) {
			while (!SaveData.Instance.Initialised) {
				yield return null;
			}

			//On Application focus
			m_hasUnlocked = TeamplayUnlockHandler.Instance.HasUnlockedFeature(TeamplayUnlockHandler.Feature.DailyChallengeMoves);
		}
	}
	#endregion
}
