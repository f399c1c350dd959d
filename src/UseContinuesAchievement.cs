using System;
using ZalviZo;
using UnityEngine;
using Newtonsoft.Json;

[JsonObject(MemberSerialization.OptIn)]
public class UseContinuesAchievement : AchievementInstance
{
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
            // Adds the round's continues; this is called on each move end, as set up by the base
            // registration.
            m_progress.Score += Singleton<SessionData>.Instance.GetCurrentLevelSessionData().GetNumberOfContinuesUsed();
        }
    }
}
