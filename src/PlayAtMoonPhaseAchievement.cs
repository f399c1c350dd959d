/*
 * Adds one to the score for each new calendar day, from the session start up to now, on which the
 * moon phase matches the definition.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using ZalviZo;
using Newtonsoft.Json;

[JsonObject(MemberSerialization.OptIn)]
public class PlayAtMoonPhaseAchievement : AchievementInstance
{
    protected override void UpdateProgress()
    {
        DateTime timeLastChecked = Singleton<SaveData>.Instance.AchievementsModel.GetTimeAchievementsLastChecked();
        DateTime timeCurrentSessionStarted = Singleton<SessionData>.Instance.GetPlayerSessionData().GetTimeCurrentSessionStarted();

        List<DateTime> daysSinceLastCheck = new List<DateTime>();
        // Steps a day at a time, keeping the session start's time of day, and stops once a step
        // passes the current time.
        for(DateTime date = timeCurrentSessionStarted; date <= DateTime.Now; date = date.AddDays(1.0))
        {
            // Days on or before the last check date are skipped, so no day is counted twice across
            // checks.
            if(date.Date > timeLastChecked.Date)
            {
                daysSinceLastCheck.Add(date);
            }
        }

        foreach(DateTime date in daysSinceLastCheck)
        {
            if(TimeUtils.GetMoonPhaseForDate(date) == m_achievementDefinition.m_moonPhase)
            {
                // Player played during the required moon phase
                m_progress.Score++;
            }
        }
    }
}
