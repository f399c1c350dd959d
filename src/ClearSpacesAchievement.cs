/*
 * Tracks cleared spaces in clear mode. Round and move targets replace the score with the level or
 * move count, while a cumulative target adds each move's count to the saved score.
 */
using ZalviZo;
using UnityEngine;

public class ClearSpacesAchievement : AchievementInstance
{
    protected override void UpdateProgress()
    {
        if(m_achievementDefinition.m_targetType == AchievementTargetTypes.InSingleRound)
        {
            m_progress.Score = Singleton<SessionData>.Instance.GetCurrentLevelSessionData().GetClearModeSpacesCleared();
        }
        else if(m_achievementDefinition.m_targetType == AchievementTargetTypes.Cumulative)
        {
            m_progress.Score += Singleton<SessionData>.Instance.GetCurrentLevelSessionData().GetClearModeSpacesClearedDuringCurrentMove();
        }
        else if(m_achievementDefinition.m_targetType == AchievementTargetTypes.InSingleMove)
        {
            m_progress.Score = Singleton<SessionData>.Instance.GetCurrentLevelSessionData().GetClearModeSpacesClearedDuringCurrentMove();
        }
    }
}
