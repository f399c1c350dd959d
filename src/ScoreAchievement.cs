/*
 * Tracks score from session data. Round and cumulative targets count only won rounds, while a
 * single-move target takes the current move's score whether or not the round is won.
 */
using ZalviZo;
using UnityEngine;
using Newtonsoft.Json;

[JsonObject(MemberSerialization.OptIn)]
public class ScoreAchievement : AchievementInstance
{
    protected override void UpdateProgress()
    {
        if(m_achievementDefinition.m_targetType == AchievementTargetTypes.InSingleRound)
        {
            // On a lost round the score is left unchanged here, and the base class then clears it
            // for round targets.
            if(Singleton<SessionData>.Instance.GetCurrentLevelSessionData().GetDidPlayerWinRound())
            {
                m_progress.Score = Singleton<SessionData>.Instance.GetCurrentLevelSessionData().GetScore();
            }
        }
        else if(m_achievementDefinition.m_targetType == AchievementTargetTypes.Cumulative)
        {
            if(Singleton<SessionData>.Instance.GetCurrentLevelSessionData().GetDidPlayerWinRound())
            {
                // Each won round's whole score is added to the running total.
                m_progress.Score += Singleton<SessionData>.Instance.GetCurrentLevelSessionData().GetScore();
            }
        }
        else if(m_achievementDefinition.m_targetType == AchievementTargetTypes.InSingleMove)
        {
            m_progress.Score = Singleton<SessionData>.Instance.GetCurrentLevelSessionData().GetScoreDuringCurrentMove();
        }
    }
}
