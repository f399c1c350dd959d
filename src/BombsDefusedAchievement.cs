/*
 * Counts defused bombs from the current level's session data. A single-round target replaces the
 * score with the level total. A single-move target replaces it with the current move's count. A
 * cumulative target adds the current move's count on each move end. When the definition has a
 * moves-remaining condition, only bombs defused with a countdown of m_movesRemainingValue are
 * counted.
 */
using System;
using ZalviZo;
using UnityEngine;

public class BombsDefusedAchievement : AchievementInstance
{
    protected override void UpdateProgress()
    {
        if(m_achievementDefinition.m_targetType == AchievementTargetTypes.InSingleRound)
        {
            // The score is zeroed before the branch so that every path starts from a fresh
            // per-round value.
            m_progress.Score = 0;
            if(m_achievementDefinition.m_hasMovesRemainingCondition)
            {
                m_progress.Score = Singleton<SessionData>.Instance.GetCurrentLevelSessionData().GetBombsDefusedWithCountdownOf(m_achievementDefinition.m_movesRemainingValue);
            }
            else
            {
                m_progress.Score = Singleton<SessionData>.Instance.GetCurrentLevelSessionData().GetTotalBombsDefused();
            }
        }
        else if(m_achievementDefinition.m_targetType == AchievementTargetTypes.InSingleMove)
        {
            m_progress.Score = 0;
            if(m_achievementDefinition.m_hasMovesRemainingCondition)
            {
                m_progress.Score = Singleton<SessionData>.Instance.GetCurrentLevelSessionData().GetBombsDefusedWithCountdownOfDuringCurrentMove(m_achievementDefinition.m_movesRemainingValue);
            }
            else
            {
                m_progress.Score = Singleton<SessionData>.Instance.GetCurrentLevelSessionData().GetTotalBombsDefusedDuringCurrentMove();
            }
        }
        else if(m_achievementDefinition.m_targetType == AchievementTargetTypes.Cumulative)
        {
            if(m_achievementDefinition.m_hasMovesRemainingCondition)
            {
                // This adds to the saved score instead of replacing it, since cumulative progress
                // persists across rounds.
                m_progress.Score += Singleton<SessionData>.Instance.GetCurrentLevelSessionData().GetBombsDefusedWithCountdownOfDuringCurrentMove(m_achievementDefinition.m_movesRemainingValue);
            }
            else
            {
                m_progress.Score += Singleton<SessionData>.Instance.GetCurrentLevelSessionData().GetTotalBombsDefusedDuringCurrentMove();
            }
        }
    }

    public override string GetDescription()
    {
        string description = LanguageProvider.Instance.GetNamedTextImmediate(m_achievementDefinition.m_description);
        // Both conditions must hold: a moves-remaining rule and a {1} slot. Then {0} takes the
        // target and {1} the moves-remaining value, both as plain ToString, so the target has no
        // group separators here.
        if(m_achievementDefinition.m_hasMovesRemainingCondition && description.IndexOf("{1}") != -1)
        {
            return string.Format(description, m_progress.Target.ToString(), m_achievementDefinition.m_movesRemainingValue.ToString());
        }
        else
        {
            return base.GetDescription();
        }
    }

}
