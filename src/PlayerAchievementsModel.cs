/*
 * Keeps the player's achievement instances keyed by achievement id, plus a local timestamp of when
 * achievements were last checked, as a JSON-saved model. Only members marked JsonProperty are
 * saved, so the initialised flag always starts false after a load and only
 * SetAchievementDataFromServer sets it true. That method has to run before the lookup methods are
 * useful: it merges server instances into the dictionary, drops entries left without a definition
 * and refreshes the rest. The query methods index the dictionary directly, so they throw
 * KeyNotFoundException for an id it doesn't hold.
 */
using UnityEngine;
using System.Collections.Generic;
using Parse;
using ZalviZo;
using Newtonsoft.Json;
using System;

// If you change this class, increment the version number (see VersionNumber.cs)
[JsonObject(MemberSerialization.OptIn)]
public class PlayerAchievementsModel : ISaveableModel
{
	[JsonProperty]
	public Dictionary<string, AchievementInstance> AchievementsById;

	/// <summary>
	/// Local time from DateTime.Now; until UpdateDateAndTimeAchievementsLastChecked runs it is
	/// default(DateTime), which is DateTime.MinValue.
	/// </summary>
	[JsonProperty]
	private DateTime m_timeThatDateAndTimeAchievementsLastChecked;

	/// <summary>
	/// Not serialized, so it resets to false on every load.
	/// </summary>
	private bool m_initialised;

	public PlayerAchievementsModel()
	{
		this.AchievementsById = new Dictionary<string, AchievementInstance>();
		this.m_timeThatDateAndTimeAchievementsLastChecked = default(DateTime);
	}

	[JsonProperty]
	public int VersionNumberMajor { get; private set; }

	[JsonProperty]
	public int VersionNumberMinor { get; private set; }

	#region ISaveableModel methods and properties

	public void SetDefaultStartingData()
	{
	}

	public void OnPostLoad(bool fromLocal)
	{
	}

	public void UpdateLocalProperties()
	{
		this.VersionNumberMajor = Singleton<VersionNumber>.Instance.GetMajorVersion();
		this.VersionNumberMinor = Singleton<VersionNumber>.Instance.GetMinorVersion();
	}

	public bool Initialised 
	{
		get { return this.m_initialised; }
	}

	#endregion

	public void SetAchievementDataFromServer(List<AchievementInstance> achievementInstances)
	{
		// Listeners are cleared before any instance's UpdateStateAfterSaveDataInitialised runs
		// below, so those calls start from an empty listener set.
		Singleton<AchievementUpdater>.Instance.ClearAllListeners();

		foreach(AchievementInstance ai in achievementInstances)
		{
			if(this.AchievementsById.ContainsKey(ai.AchievementId))
			{
				// An id already held keeps its saved instance, with its progress and claim state,
				// and only takes the server's definition.
				this.AchievementsById[ai.AchievementId].SetAchievementDefinition(ai.GetAchievementDefinition());
			}
			else
			{
				this.AchievementsById.Add(ai.AchievementId, ai);
			}
		}

		// Now look for achievement ID's that we have locally that we know nothing about, and remove them.
		List<string> keysToRemove = new List<string>();
		// Entries are collected first and removed afterwards because a Dictionary can't be changed
		// while its Values are being enumerated.
		foreach(AchievementInstance ai in this.AchievementsById.Values)
		{
			if(ai.GetAchievementDefinition() == null)
			{
				keysToRemove.Add(ai.AchievementId);
			}
			else
			{
				ai.UpdateStateAfterSaveDataInitialised();
			}
		}

		foreach(string removeMe in keysToRemove)
		{
			this.AchievementsById.Remove(removeMe);
		}

		this.m_initialised = true;
	}

	public float GetAchievementProgress(string id)
	{
		return this.AchievementsById[id].GetPercentageComplete();
	}

	public bool GetIsAchievementComplete(string id)
	{
		return this.AchievementsById[id].IsComplete;
	}

	public bool PlayerHasUnclaimedRewards()
	{
		// Stops at the first complete, unclaimed achievement; NumUnclaimedRewards counts them all
		// instead.
		bool playerHasRewardsToClaim = false;
		foreach(AchievementInstance ai in this.AchievementsById.Values)
		{
			if(ai.IsComplete && !ai.HasPlayerClaimedReward)
			{
				playerHasRewardsToClaim = true;
				break;
			}
		}
		return playerHasRewardsToClaim;

	}

	public int NumUnclaimedRewards()
	{
		int numRewards = 0;
		foreach(AchievementInstance ai in this.AchievementsById.Values)
		{
			if(ai.IsComplete && !ai.HasPlayerClaimedReward)
			{
				numRewards++;
			}
		}
		return numRewards;
	}

	public bool GetHasPlayerClaimedRewardForAchievement(string achievementId)
	{
		return AchievementsById[achievementId].HasPlayerClaimedReward;
	}

	public void SetHasPlayerClaimedRewardForAchievement(string achievementId, bool state)
	{
		AchievementsById[achievementId].HasPlayerClaimedReward = state;
	}

	public DateTime GetTimeAchievementsLastChecked()
	{
		return this.m_timeThatDateAndTimeAchievementsLastChecked;
	}

	public void UpdateDateAndTimeAchievementsLastChecked()
	{
		this.m_timeThatDateAndTimeAchievementsLastChecked = DateTime.Now;
	}

	public void ResetAllAchievements()
	{
		// Every instance is reset before listeners are cleared and state is rebuilt, the same
		// clear-then-update order used when server data arrives.
		foreach(AchievementInstance ai in this.AchievementsById.Values)
		{
			ai.Reset();
		}

		Singleton<AchievementUpdater>.Instance.ClearAllListeners();

		foreach(AchievementInstance ai in this.AchievementsById.Values)
		{
			ai.UpdateStateAfterSaveDataInitialised();
		}
	}
}
