using System;
using ZalviZo;
using UnityEngine;
using Newtonsoft.Json;

[JsonObject(MemberSerialization.OptIn)]
public class UseContinuesAchievement : AchievementInstance
{
    private int m_countedContinues;

    protected override void ParseAdditionalData()
    {
        base.ParseAdditionalData();

        // Continues are per round, so a single-move target is rejected when the definition is set.
        if(m_achievementDefinition.m_targetType == AchievementTargetTypes.InSingleMove)
        {
            throw new Exception("UseContinuesAchievement - InSingleMove is not a valid target type for this achievement");
        }
    }

    protected override void UpdateProgress()
    {
        if(m_achievementDefinition.m_targetType == AchievementTargetTypes.InSingleRound)
        {
            m_progress.Score = Singleton<SessionData>.Instance.GetCurrentLevelSessionData().GetNumberOfContinuesUsed();
        }
        else if(m_achievementDefinition.m_targetType == AchievementTargetTypes.Cumulative)
        {
            // Adds the round's continues not yet counted; this is called on each move end, as set up by the base
            // registration.
            int used = Singleton<SessionData>.Instance.GetCurrentLevelSessionData().GetNumberOfContinuesUsed();
            // Fewer continues than counted means a new round, which starts counting from none.
            if(used < m_countedContinues)
            {
                m_countedContinues = 0;
            }
            m_progress.Score += used - m_countedContinues;
            m_countedContinues = used;
        }
    }
}
