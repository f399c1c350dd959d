using System;
using ZalviZo;
using UnityEngine;

/// <summary>
/// Adds one to the score for each round whose win conditions are met on the definition's day of the
/// week, by local time.
/// </summary>
public class WinLevelsOnDayOfWeek : AchievementInstance
{
    protected override void UpdateProgress()
    {
        if(DateTime.Now.DayOfWeek == m_achievementDefinition.m_dayOfWeek)
        {
            // The day is read when the event fires, not when the round started.
            m_progress.Score++;
        }
    }
    
    protected override void RegisterForUpdates()
    {
        Singleton<AchievementUpdater>.Instance.OnRoundWinConditionsMet += UpdateAndCheckProgress;
    }
    
    protected override void DeregisterForUpdates()
    {
        Singleton<AchievementUpdater>.Instance.OnRoundWinConditionsMet -= UpdateAndCheckProgress;
    }

}
