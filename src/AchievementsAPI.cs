/*
 * Owns the live achievement instances and the entry points the rest of the game calls for them.
 * SetUpFromJson rebuilds the list from definitions; a coroutine then waits for SaveData to
 * initialise before loading saved progress into the instances, subscribing to save resets and
 * setting Initialised. Completion is reported to analytics and to the banner queue. Claiming a
 * reward logs analytics, runs the reward coroutine, marks the claim in save data and saves up to
 * the server.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using ZalviZo;

public class AchievementsAPI : Singleton<AchievementsAPI>
{
	[SerializeField] private AchievementBannerManager m_achievementBannerManager;

	private List<AchievementInstance> m_achievementInstances = new List<AchievementInstance>();

	public bool Initialised{ get; private set; }

	// ---------------------------------------------------------------------------
	void Start()
	{
		// Keeps this object, along with its instance list and running coroutines, alive across
		// scene loads.
		DontDestroyOnLoad(this);
	}

	public void SetUpFromJson(List<AchievementDefinition> achievements)
	{
		// Clearing first means a repeated call replaces the instances rather than appending to
		// them.
		m_achievementInstances.Clear();

		foreach (AchievementDefinition ad in achievements)
		{
			AchievementInstance instance = AchievementInstanceFactory.CreateNewAchievementFromDefinition(ad);
			if (instance != null)
			{
				instance.SetAchievementDefinition(ad);
				m_achievementInstances.Add(instance);
			}
		}

		StartCoroutine(SetUp());
	}

	IEnumerator SetUp()
	{
		while(!Singleton<SaveData>.Instance.Initialised)
		{
			yield return null;
		}

		Singleton<SaveData>.Instance.AchievementsModel.SetAchievementDataFromServer(m_achievementInstances);

		Singleton<SaveData>.Instance.OnSaveDataReset += HandleSaveDataReset;

		Initialised = true;

	}

	/// <summary>
	/// Once initialised, a save reset reloads the same instances from the new save data.
	/// </summary>
	void HandleSaveDataReset()
	{
		if(Initialised)
		{
			Singleton<SaveData>.Instance.AchievementsModel.SetAchievementDataFromServer(m_achievementInstances);
		}
	}

	public void SynchroniseAchievements()
	{
		Singleton<GameCenterAPI>.Instance.TrySynchroniseAchievements();
	}

	public void HandleAchievementProgressUpdated(AchievementInstance achievement)
	{
	}

	public void ShowNativeAchievementUI()
	{
		Singleton<GameCenterAPI>.Instance.ShowGameCenterAchievements();
	}

	public void HandleAchievementComplete(AchievementInstance achievement)
	{
		Singleton<AmplitudeAnalytics>.Instance.CompleteAchievement(achievement.AchievementId);
		m_achievementBannerManager.AddBannerToQueue(achievement);
	}

	public void UpdateLocalProgressToReflectRemoteProgress(AchievementInstance achievementInstance, double newProgressPercentage)
	{
		achievementInstance.ForceUpdateProgressPercentage((float)newProgressPercentage);
	}

	public void ClaimRewardForAchievement(AchievementInstance achievement)
	{
		// At most one of the two amounts takes the reward value, depending on the reward's
		// currency type; a non-currency reward logs zero for both.
		int hardCurrency = 
			achievement.GetAchievementDefinition().m_reward.m_rewardType == PlayerRewardType.HardCurrency ? 
			achievement.GetAchievementDefinition().m_reward.GetRewardValue() : 0;

		int softCurrency = 
			achievement.GetAchievementDefinition().m_reward.m_rewardType == PlayerRewardType.SoftCurrency ? 
			achievement.GetAchievementDefinition().m_reward.GetRewardValue() : 0;

		Singleton<AmplitudeAnalytics>.Instance.ClaimAchievement(achievement.AchievementId, hardCurrency, softCurrency);

		// Runs on this singleton rather than on the row that triggered the claim, so the award
		// keeps running if that row is destroyed.
		StartCoroutine(achievement.GetAchievementDefinition().m_reward.AwardReward());

		Singleton<SaveData>.Instance.AchievementsModel.SetHasPlayerClaimedRewardForAchievement(achievement.AchievementId, true);

		Singleton<SaveData>.Instance.SaveModels(SaveData.SaveType.SyncUpToServer, false, null);
	}

	public IEnumerator ShowPendingAchievementBannersCoroutine()
	{
		yield return StartCoroutine(m_achievementBannerManager.ShowPendingAchievementBannersCoroutine());
	}
}
