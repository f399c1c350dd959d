/*
 * Tracks dig depth from the game interface. Round and move targets replace the score with the
 * current depth.
 */
using ZalviZo;
using UnityEngine;

public class DigAchievement : AchievementInstance
{
    protected override void UpdateProgress()
    {
        if(m_achievementDefinition.m_targetType == AchievementTargetTypes.InSingleRound)
        {
            m_progress.Score = Singleton<GUIGameInterface>.Instance.GetDigDepth();
        }
        else if(m_achievementDefinition.m_targetType == AchievementTargetTypes.Cumulative)
        {
            // Each move end adds the whole current depth reported by GetDigDepth to the saved
            // score.
            m_progress.Score += Singleton<GUIGameInterface>.Instance.GetDigDepth();
        }
        else if(m_achievementDefinition.m_targetType == AchievementTargetTypes.InSingleMove)
        {
            m_progress.Score = Singleton<GUIGameInterface>.Instance.GetDigDepth();
        }
    }
}
