/*
 * Adds one to the score each time the time-check event fires while the target time of day lies
 * between the session start and now, as judged by TimeUtils.IsTimeBetweenTwoTimes. It listens only
 * to OnCheckTimeAchievements.
 */
using ZalviZo;
using System;
using UnityEngine;
using Newtonsoft.Json;

[JsonObject(MemberSerialization.OptIn)]
public class PlayAtTimeAchievement : AchievementInstance
{
    private TimeSpan m_timeToCheck;
    
    protected override void ParseAdditionalData()
    {
        base.ParseAdditionalData();
        // Seconds are fixed at 0, so the target is an hour and minute from the definition.
        m_timeToCheck = new TimeSpan(m_achievementDefinition.m_timeOfDayHours, m_achievementDefinition.m_timeOfDayMinutes, 0);
    }

    protected override void UpdateProgress()
    {
        DateTime timeCurrentSessionStarted = Singleton<SessionData>.Instance.GetPlayerSessionData().GetTimeCurrentSessionStarted();
        DateTime timeBeingCheckedVersusAchievement = DateTime.Now;
        
        // Only the times of day are compared; the dates of the session start and now are ignored.
        bool isTimeInRange = TimeUtils.IsTimeBetweenTwoTimes(m_timeToCheck, timeCurrentSessionStarted.TimeOfDay, timeBeingCheckedVersusAchievement.TimeOfDay);
        if(isTimeInRange)
        {
            m_progress.Score++;
        }
    }

    protected override void RegisterForUpdates()
    {
        Singleton<AchievementUpdater>.Instance.OnCheckTimeAchievements += UpdateAndCheckProgress;
    }

    protected override void DeregisterForUpdates()
    {
        Singleton<AchievementUpdater>.Instance.OnCheckTimeAchievements -= UpdateAndCheckProgress;
    }
}
