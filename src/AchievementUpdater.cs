/*
 * Relays game flow events to achievement instances through four events. On round exit it raises
 * OnRoundEnd, then runs the date and time checks, then synchronises through AchievementsAPI.
 * Round-win and post-move calls are forwarded as they are. ClearAllListeners drops every
 * subscriber at once.
 */
using System;
using ZalviZo;

public class AchievementUpdater : Singleton<AchievementUpdater>
{
	public event Action OnMoveEnd;
	public event Action OnRoundEnd;
	public event Action OnRoundWinConditionsMet;
	public event Action OnCheckTimeAchievements;

	// ---------------------------------------------------------------------------
	void Start()
	{
		Singleton<GameFlowCoordinator>.Instance.OnRoundExit += HandleRoundEnd;
		Singleton<GameFlowCoordinator>.Instance.OnRoundWinConditionsMet += HandleRoundWinConditionsMet;
		Singleton<DebugPanelMediator>.Instance.OnDebugSettingsChanged += HandleDebugSettingsUpdated;
	}

	public void HandleRoundEnd()
	{
		if(OnRoundEnd != null)
		{
			OnRoundEnd();
		}

		CheckDateAndTimeAchievements();

		Singleton<AchievementsAPI>.Instance.SynchroniseAchievements();
	}

	public void HandlePostMove()
	{
		if(OnMoveEnd != null)
		{
			OnMoveEnd();
		}
	}

	public void HandleRoundWinConditionsMet()
	{
		if(OnRoundWinConditionsMet != null)
		{
			OnRoundWinConditionsMet();
		}
	}

	/// <summary>
	/// A debug settings change re-runs every check except the round-win one, then records the
	/// time-check timestamp just as CheckDateAndTimeAchievements does.
	/// </summary>
	public void HandleDebugSettingsUpdated()
	{
		if(OnRoundEnd != null)
		{
			OnRoundEnd();
		}

		if(OnMoveEnd != null)
		{
			OnMoveEnd();
		}

		if(OnCheckTimeAchievements != null)
		{
			OnCheckTimeAchievements();
		}

		Singleton<SaveData>.Instance.AchievementsModel.UpdateDateAndTimeAchievementsLastChecked();
	}

	public void CheckDateAndTimeAchievements()
	{
		if(OnCheckTimeAchievements != null)
		{
			OnCheckTimeAchievements();
		}

		Singleton<SaveData>.Instance.AchievementsModel.UpdateDateAndTimeAchievementsLastChecked();
	}

	public void ClearAllListeners()
	{
		OnRoundEnd = null;
		OnMoveEnd = null;
		OnRoundWinConditionsMet = null;
		OnCheckTimeAchievements = null;
	}
}
