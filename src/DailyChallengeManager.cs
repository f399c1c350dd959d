/*
 * Picks the daily multiplayer board and tracks move counts and whether today's board was played.
 * The board index comes from the current team when the player is in one, otherwise from a locally
 * saved offline index that advances on each new day while the player is not logged in to Parse.
 * The index wraps over the current level set, which starts as the built-in set and is swapped for
 * a downloaded copy when the asset arrives. Move totals add a board's base move count to the moves
 * contributed by the player and team.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Parse;
using ZalviZo;

public class DailyChallengeManager : ZalviZo.Singleton<DailyChallengeManager> {

	// Serialized Members
	[SerializeField]
	private MapTemplate m_builtInMultiplayerLevels;

	//Private Members
	private MapTemplate m_currentMultiplayerLevels;

	//Members
	public int GetTodaysBoardIndex() {
		if (TeamManager.Instance.IsMemberOfTeam) {
			return TeamManager.Instance.CurrentTeam.BoardIndex;
		}

		return SaveData.Instance.SettingsModel.OfflineDailyBoardIndex;
	}

	public BoardTemplate GetTodaysLevel() {
		// The index wraps with modulo: index 7 over 5 levels gives board 2, and tomorrow's board
		// is 3. The set must hold at least one level, or the modulo throws.
		int todaysIndex = this.GetTodaysBoardIndex() % m_currentMultiplayerLevels.TotalNumberOfLevels ();
		BoardTemplate board = m_currentMultiplayerLevels.GetBoardForLevelIndex(todaysIndex);
		return board;
	}

	public BoardTemplate GetTomorrowsLevel() {
		int tomorrowsIndex = (this.GetTodaysBoardIndex() + 1) % m_currentMultiplayerLevels.TotalNumberOfLevels ();
		BoardTemplate board = m_currentMultiplayerLevels.GetBoardForLevelIndex(tomorrowsIndex);
		return board;
	}

	public int GetTodaysTotalMoveCount() {
		return this.GetTodaysLevel().m_ruleData.m_numberOfMoves + this.GetTodaysMoveCountContributed();
	}

	public int GetTomorrowsTotalMoveCount() {
		return this.GetTomorrowsLevel().m_ruleData.m_numberOfMoves + this.GetTomorrowsMoveCountContributed();
	}

	/// <summary>
	/// Team members get the team's contribution for today, logged-in players outside a team get
	/// their own extra moves, and anyone else gets 0.
	/// </summary>
	public int GetTodaysMoveCountContributed() {
		if (TeamManager.Instance.IsMemberOfTeam) {
			return TeamManager.Instance.CurrentTeam.GetMovesContributedForToday();
		} else if (ParseStateManager.Instance.IsLoggedInToParse) {
			return RemoteData.Instance.Model.ExtraDailyChallengeMoves;
		}

		return 0;
	}

	/// <summary>
	/// Sums the player's found moves with every team member's, skipping members without a readable
	/// "remoteModel". For example, 2 of the player's own plus members with 1 and 3 gives 6. A
	/// player not logged in gets 0.
	/// </summary>
	public int GetTomorrowsMoveCountContributed() {
		int tomorrowsMoveCount = 0;

		if (ParseStateManager.Instance.IsLoggedInToParse) {
			tomorrowsMoveCount = RemoteData.Instance.Model.MultiplayerMovesFound;

			if (TeamManager.Instance.IsMemberOfTeam && TeamManager.Instance.TeamMembers != null) {
				foreach (ParseUser user in TeamManager.Instance.TeamMembers) {
					PlayerRemoteModel remoteModel = null;
					if (user.TryGetValue<PlayerRemoteModel>("remoteModel", out remoteModel)) {
						tomorrowsMoveCount += remoteModel.MultiplayerMovesFound;
					}
				}
			}
		}

		return tomorrowsMoveCount;
	}

	/// <summary>
	/// Compares UTC calendar dates, so the day rolls over at UTC midnight. The unlimited-plays
	/// setting always reports the board as unplayed.
	/// </summary>
	public bool GetTodaysLevelWasPlayed() {
		if (SaveData.Instance.SettingsModel.UnlimitedDailyChallengePlays) {
			return false;
		}

		if (ParseStateManager.Instance.IsAuthenticated) {
			return RemoteData.Instance.Model.MultiplayerLevelLastPlayed != null &&
				(RemoteData.Instance.Model.MultiplayerLevelLastPlayed.Value.Date == DateTime.UtcNow.Date);
		}

		return SaveData.Instance.SettingsModel.MultiplayerLevelLastPlayed != null &&
			(SaveData.Instance.SettingsModel.MultiplayerLevelLastPlayed.Value.Date == DateTime.UtcNow.Date);
	}

    public IEnumerator SetTodaysLevelWasPlayed() {
		// Authenticated players record the play through the cloud call, then refresh remote data
		// so GetTodaysLevelWasPlayed sees the new date. Other players store the time locally and
		// save.
		if (ParseStateManager.Instance.IsAuthenticated) {
			ZalviZo.ParseCloudCallWaiter<Dictionary<string, object>> callWaiter =
				new ZalviZo.ParseCloudCallWaiter<Dictionary<string, object>>("playedMultiplayer");
			while (!callWaiter.IsDone()) {
				yield return null;
			}			

			yield return StartCoroutine(RemoteData.Instance.Refresh());
		} else {
			SaveData.Instance.SettingsModel.MultiplayerLevelLastPlayed = DateTime.UtcNow;
			SaveData.Instance.SaveModels(SaveData.SaveType.SyncUpToServer, false);
		}

		yield break;
	}
		
	// Awake
	private void Awake() {
		NewSessionDetector.Instance.OnNewDaySessionStart += OnNewDayLaunched;

		//Default to Builtin
		m_currentMultiplayerLevels = m_builtInMultiplayerLevels;

		//Check for asset
		ZalviZo.Singleton<AssetVersionCatalogue>.Instance.RegisterForAsset("MultiplayerAssets", GotMultiplayerAssetData, UnloadMultiplayerAssetData);
	}

	//Downloadable Asset Swaps
	private bool GotMultiplayerAssetData(DownloadableAsset da) {
		// Looks up the bundle copy by the built-in asset's name. Anything that is not a
		// MapTemplate returns false and keeps the current set.
		UnityEngine.Object loadedObject = ZalviZo.Singleton<AssetVersionCatalogue>.Instance.LoadFromAssetBundles (m_builtInMultiplayerLevels.name);

		if (loadedObject is MapTemplate) {
			m_currentMultiplayerLevels = (MapTemplate)loadedObject;

			//Return success
			return true;
		}

		return false;
	}

	private bool UnloadMultiplayerAssetData(DownloadableAsset da) {
		m_currentMultiplayerLevels = m_builtInMultiplayerLevels;

		//Return success
		return true;
	}

	private void OnNewDayLaunched() {
		if(!ParseStateManager.Instance.IsLoggedInToParse) {
			SaveData.Instance.SettingsModel.OfflineDailyBoardIndex++;
		}
	}
}
