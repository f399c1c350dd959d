using System;
using System.Collections;
using UnityEngine;
using ZalviZo;

/// <summary>
/// Owns the game's flow between the start screen, the map, the pre-game popup, the round and its results.
/// Sits on the root of the Bootstrap scene, which it keeps across scene loads. Screens are switched by
/// name through UIScreenManager ("StartScreen", "MapScreen", "GameScreen").
/// </summary>
public class GameFlowCoordinator : Singleton<GameFlowCoordinator>
{
	private const string MAP_SCREEN = "MapScreen";
	private const string GAME_SCREEN = "GameScreen";

	[SerializeField]
	private GameBoard m_gameBoard;

	[SerializeField]
	private LastHurrah m_lastHurrah;

	/// <summary>
	/// Which prefab stands for each piece, space and effect on the board.
	/// </summary>
	[SerializeField]
	private AssetSelectionTable m_assetTable;

	[SerializeField]
	private GameObject m_preGamePopupPrefab;

	[SerializeField]
	private GameObject m_livesPopupPrefab;

	[SerializeField]
	private GameObject m_outOfMovesPopupPrefab;

	[SerializeField]
	private GameObject m_noValidMovesPopupPrefab;

	[SerializeField]
	private GameObject m_losePopupPrefab;

	[SerializeField]
	private GameObject m_settingsPopupPrefab;

	public event Action OnRoundBegin;
	public event Action OnRoundExit;
	public event Action OnRoundWinConditionsMet;
	public event Action OnShowAreaMapAfterLevel;

	private bool m_initialLoadComplete;
	private bool m_isFirstMapLoad = true;
	private bool m_loadingAlreadyVisitedArea;
	private bool m_roundRunning;
	private bool m_mainPartOfRoundOver;
	private bool m_showLevelCompleteSequence;

	private IEnumerator Start()
	{
		DontDestroyOnLoad(gameObject);

		while (!Configuration.Instance.Initialised || !SaveData.Instance.Initialised || !AssetVersionCatalogue.Instance.Initialised)
		{
			yield return null;
		}

		// The map of the area that the player's progress is in loads behind the start screen.
		AreaSessionData area = SessionData.Instance.GetCurrentAreaSessionData();
		area.SetAreaDefinitionIndex(AreaDataManager.Instance.GetAreaIndexForLevelSetProgress(area.GetCurrentLevelSet()));
		m_loadingAlreadyVisitedArea = true;
		Application.LoadLevel(area.GetCurrentlySelectedAreaDefinition().GetSceneName());
		m_initialLoadComplete = true;
		GameCenterAPI.Instance.Initialise();
	}

	/// <summary>
	/// What changed since the last save (settings, a lose popup's award, a continue used) is written to the
	/// device when the app goes to the background or quits, so the next start shows what the player saw.
	/// </summary>
	private void OnApplicationPause(bool paused)
	{
		if (paused && SaveData.Instance.Initialised)
		{
			SaveData.Instance.SaveModels(SaveData.SaveType.LocalOnly);
		}
	}

	private void OnApplicationQuit()
	{
		OnApplicationPause(true);
	}

	public bool IsInitialLoadComplete()
	{
		return m_initialLoadComplete;
	}

	public AssetSelectionTable GetAssetTable()
	{
		return m_assetTable;
	}

	#region Map

	public bool GetIsFirstMapLoad()
	{
		return m_isFirstMapLoad;
	}

	public void SetIsFirstMapLoad(bool isFirstMapLoad)
	{
		m_isFirstMapLoad = isFirstMapLoad;
	}

	/// <summary>
	/// The next area scene load goes to an area the player has seen, so its new-area sequence is not played.
	/// </summary>
	public void SetLoadingAlreadyVisitedArea()
	{
		m_loadingAlreadyVisitedArea = true;
	}

	/// <summary>
	/// True when the area just loaded was reached by completing the one before it for the first time.
	/// </summary>
	public bool ShouldShowNewAreaSequence()
	{
		return !m_loadingAlreadyVisitedArea;
	}

	public bool GetIsMapSequencePlaying()
	{
		return MapSequenceController.Instance != null && MapSequenceController.Instance.IsShowingSequence;
	}

	/// <summary>
	/// Leaves the start screen for the map of the current area.
	/// </summary>
	public void TryShowMapScreen()
	{
		if (AreaMap.Instance == null)
		{
			DebugLog.LogError("[GameFlowCoordinator] No area map is loaded");
			return;
		}
		UIScreenManager.Instance.ShowScreen(MAP_SCREEN);
	}

	public void ShowSettings()
	{
		UIPopupManager.Instance.DisplayPopup(m_settingsPopupPrefab);
	}

	#endregion

	#region Before the round

	/// <summary>
	/// Makes the level the selected one and offers it: the pre-game popup, or the lives popup when the
	/// player has no life to play with.
	/// </summary>
	public void SelectLevel(LevelReference level, bool skipPreGamePopup = false)
	{
		SelectedLevel.Instance.Set(level);
		if (SaveData.Instance.StatusModel.GetLives() <= 0)
		{
			UIPopupManager.Instance.DisplayPopup(m_livesPopupPrefab);
		}
		else if (skipPreGamePopup)
		{
			BeginRound();
		}
		else
		{
			ReShowPreGamePopup();
		}
	}

	public void ReShowPreGamePopup()
	{
		UIPopupManager.Instance.DisplayPopup(m_preGamePopupPrefab);
	}

	#endregion

	#region The round

	public bool IsRoundRunning()
	{
		return m_roundRunning;
	}

	/// <summary>
	/// True once the round's result is decided (won, lost or out of moves), until play resumes or the
	/// round ends.
	/// </summary>
	public bool IsMainPartOfRoundOver()
	{
		return m_mainPartOfRoundOver;
	}

	/// <summary>
	/// Starts the selected level: its session, the game screen and the board.
	/// </summary>
	public void BeginRound()
	{
		SessionData.Instance.GetCurrentLevelSessionData().StartNewLevel(SelectedLevel.Instance.Get().GetBoard());
		m_roundRunning = true;
		m_mainPartOfRoundOver = false;
		UIScreenManager.Instance.ShowScreen(GAME_SCREEN);
		m_gameBoard.SetUpBoard();
		if (OnRoundBegin != null)
		{
			OnRoundBegin();
		}
	}

	/// <summary>
	/// The rules found the round lost: a bomb that went off ends it at once, running out of moves offers
	/// more while the continues table has a row left, and loses the level once each is used.
	/// </summary>
	public void LevelLost()
	{
		if (m_mainPartOfRoundOver)
		{
			return;
		}
		m_mainPartOfRoundOver = true;
		m_gameBoard.SetInteractive(false);
		if (SessionData.Instance.GetCurrentLevelSessionData().GetDidRoundEndBecauseBombExploded())
		{
			UIPopupManager.Instance.DisplayPopup(m_noValidMovesPopupPrefab);
		}
		else if (SessionData.Instance.GetCurrentLevelSessionData().GetNumberOfContinuesUsed() < Configuration.Current.MiscData.GetNumberOfContinuesAvailable())
		{
			ShowOutOfMovesPopup();
		}
		else
		{
			ShowLevelLostPopup();
		}
	}

	public void ShowOutOfMovesPopup()
	{
		UIPopupManager.Instance.DisplayPopup(m_outOfMovesPopupPrefab);
	}

	/// <summary>
	/// Extra moves were given: play goes on.
	/// </summary>
	public void ResumeRoundAfterOutOfMovesPopup()
	{
		m_mainPartOfRoundOver = false;
		m_gameBoard.SetInteractive(true);
		m_gameBoard.ShowHints();
	}

	/// <summary>
	/// The player gave up on the level: it counts as failed and a life is spent.
	/// </summary>
	public void ShowLevelLostPopup()
	{
		m_mainPartOfRoundOver = true;
		m_gameBoard.SetInteractive(false);
		if (SelectedLevel.Instance.Get().GetShouldTrack())
		{
			SaveData.Instance.ProgressModel.LevelFailed(SelectedLevel.Instance.Get());
		}
		PlayerStatusModel status = SaveData.Instance.StatusModel;
		status.Lives = Mathf.Max(0, status.Lives - 1);
		SaveData.Instance.SaveModels(SaveData.SaveType.SyncUpToServer);
		UIPopupManager.Instance.DisplayPopup(m_losePopupPrefab);
	}

	/// <summary>
	/// The win conditions are met: the remaining moves go into the last hurrah, then the result is saved
	/// and the map shows the level's new state.
	/// </summary>
	public IEnumerator LevelWonCoroutine()
	{
		if (m_mainPartOfRoundOver)
		{
			yield break;
		}
		m_mainPartOfRoundOver = true;
		m_gameBoard.SetInteractive(false);
		m_gameBoard.StopHints();
		if (OnRoundWinConditionsMet != null)
		{
			OnRoundWinConditionsMet();
		}

		yield return StartCoroutine(m_gameBoard.WaitForFinished());
		yield return StartCoroutine(m_lastHurrah.DoLastHurrah());

		LevelReference level = SelectedLevel.Instance.Get();
		int score = SessionData.Instance.GetCurrentLevelSessionData().GetScore();
		CompleteLevel(level, score, SelectedLevel.Instance.GetStarsAchievedForScore(score));
		CurrencyManager.Instance.AwardCurrencyEarnedOnLevelEnd(true, transform);
		SaveData.Instance.SaveModels(SaveData.SaveType.SyncUpToServer);

		BackToAreaMapFromGame(level, true);
	}

	/// <summary>
	/// The player bought a skip: the level counts as completed with the lowest result.
	/// </summary>
	public IEnumerator LevelSkippedCoroutine()
	{
		m_mainPartOfRoundOver = true;
		m_gameBoard.SetInteractive(false);
		yield return StartCoroutine(m_gameBoard.WaitForFinished());

		LevelReference level = SelectedLevel.Instance.Get();
		CompleteLevel(level, 0, 1);
		SaveData.Instance.SaveModels(SaveData.SaveType.SyncUpToServer);

		BackToAreaMapFromGame(level);
	}

	/// <summary>
	/// A team gather round has used its moves or collected every tier: play stops once the board settles.
	/// </summary>
	public IEnumerator MultiplayerMatchOver()
	{
		m_mainPartOfRoundOver = true;
		m_gameBoard.SetInteractive(false);
		m_gameBoard.StopHints();
		yield return StartCoroutine(m_gameBoard.WaitForFinished());
		SaveData.Instance.SaveModels(SaveData.SaveType.SyncUpToServer);
	}

	private void CompleteLevel(LevelReference level, int score, int stars)
	{
		bool firstCompletion = !SaveData.Instance.ProgressModel.GetIsLevelComplete(level);
		SaveData.Instance.ProgressModel.LevelCompleted(level, score, stars);
		// The main level set's progress is the status model's current level; other sets count their
		// completed levels.
		if (firstCompletion && string.IsNullOrEmpty(level.GetLevelSet()) && level.GetIndex() == SaveData.Instance.StatusModel.CurrentLevel)
		{
			SaveData.Instance.StatusModel.CurrentLevel++;
		}
		m_showLevelCompleteSequence = firstCompletion;
		if (firstCompletion && level.GetShouldTrack() && string.IsNullOrEmpty(level.GetLevelSet()))
		{
			SendLevelMilestone(level.GetIndex() + 1);
		}
	}

	/// <summary>
	/// The attribution milestones of the main level set; AttributionManager sends each once per install.
	/// </summary>
	private static void SendLevelMilestone(int levelNumber)
	{
		switch (levelNumber)
		{
			case 1: AttributionManager.Instance.DoAttribution(AttributionManager.AttributionEvent.AppFirstLevelComplete); break;
			case 10: AttributionManager.Instance.DoAttribution(AttributionManager.AttributionEvent.AppTenthLevelComplete); break;
			case 25: AttributionManager.Instance.DoAttribution(AttributionManager.AttributionEvent.CompleteLevel25); break;
			case 35: AttributionManager.Instance.DoAttribution(AttributionManager.AttributionEvent.CompleteLevel35); break;
			case 50: AttributionManager.Instance.DoAttribution(AttributionManager.AttributionEvent.CompleteLevel50); break;
			case 100: AttributionManager.Instance.DoAttribution(AttributionManager.AttributionEvent.CompleteLevel100); break;
			case 150: AttributionManager.Instance.DoAttribution(AttributionManager.AttributionEvent.CompleteLevel150); break;
		}
	}

	/// <summary>
	/// Leaves the round without a result (nothing was spent yet): back to the map.
	/// </summary>
	public void QuitCurrentRound()
	{
		m_showLevelCompleteSequence = false;
		BackToAreaMapFromGame(SelectedLevel.Instance.Get());
	}

	/// <summary>
	/// Ends the round and goes back to the map, from where the same level is offered again.
	/// </summary>
	public void PrepareToRetryCurrentLevel()
	{
		QuitCurrentRound();
	}

	private void EndRound()
	{
		if (!m_roundRunning)
		{
			return;
		}
		m_gameBoard.TearDown();
		m_roundRunning = false;
		m_mainPartOfRoundOver = false;
		// The round's listeners (achievements, analytics) read its session data, so it is cleared after them.
		if (OnRoundExit != null)
		{
			OnRoundExit();
		}
		SessionData.Instance.GetCurrentLevelSessionData().ResetDataOnLevelEnd();
	}

	/// <summary>
	/// Ends the round and shows the map with what the level changed: a newly completed level unlocks the
	/// next, the last level of an area leads on to the next area, the last of all ends the game.
	/// </summary>
	public void BackToAreaMapFromGame(LevelReference level, bool levelWon = false)
	{
		bool levelCompleteSequence = m_showLevelCompleteSequence;
		m_showLevelCompleteSequence = false;
		EndRound();
		UIScreenManager.Instance.ShowScreen(MAP_SCREEN);
		if (OnShowAreaMapAfterLevel != null)
		{
			OnShowAreaMapAfterLevel();
		}
		StartCoroutine(ShowMapAfterLevel(level, levelCompleteSequence, levelWon));
	}

	private IEnumerator ShowMapAfterLevel(LevelReference level, bool levelCompleteSequence, bool levelWon)
	{
		if (!levelCompleteSequence)
		{
			yield return StartCoroutine(AreaMap.Instance.ReturnToMapAfterAlreadyCompletedLevel());
		}
		else if (AreaDataManager.Instance.GetIsFinalLevelInLevelSet(level))
		{
			yield return StartCoroutine(AreaMap.Instance.PlayGameCompleteSequence(level, null));
		}
		else if (AreaDataManager.Instance.GetHasCompletedAreaForTheFirstTime(level))
		{
			yield return StartCoroutine(AreaMap.Instance.PlayAreaCompleteSequence());
			yield return StartCoroutine(LoadNextArea());
		}
		else
		{
			yield return StartCoroutine(MapSequenceController.Instance.DoLevelCompleteSequence());
		}
		// Back on the map: a team play feature that the progress opened is introduced, then the banners of
		// achievements completed as the round ended show, then friends a first completion overtook.
		yield return StartCoroutine(TeamplayUnlockHandler.Instance.TryShowTeamPlayTutorial(level));
		yield return StartCoroutine(AchievementsAPI.Instance.ShowPendingAchievementBannersCoroutine());
		if (levelCompleteSequence)
		{
			yield return StartCoroutine(FriendOvertakeHandler.Instance.OnNewLevelComplete(level));
		}
		// After a win the review prompt is tried; its own conditions decide whether it shows.
		if (levelWon)
		{
			AskForReview.Instance.TryShowReviewPopup();
		}
	}

	/// <summary>
	/// Moves on to the area after the current one, where the new-area sequence plays.
	/// </summary>
	private IEnumerator LoadNextArea()
	{
		AreaSessionData area = SessionData.Instance.GetCurrentAreaSessionData();
		area.SetAreaDefinitionIndex(area.GetAreaDefinitionIndex() + 1);
		m_loadingAlreadyVisitedArea = false;
		SceneTransitionManager.Instance.LoadScene(area.GetCurrentlySelectedAreaDefinition().GetSceneName());
		while (SceneTransitionManager.Instance.IsShowing())
		{
			yield return null;
		}
		yield return StartCoroutine(MapSequenceController.Instance.DoMapIntroSequence());
		m_loadingAlreadyVisitedArea = true;
	}

	#endregion
}
