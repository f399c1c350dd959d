using System;
using System.Collections.Generic;
using ZalviZo;
using UnityEngine;

/// <summary>
/// Adds the boosts used in a round, summed over the boost types in the definition, once at each
/// round end, whatever the target type.
/// </summary>
public class UseBoostsAchievement : AchievementInstance
{
    protected override void ParseAdditionalData()
    {
        base.ParseAdditionalData();
        m_boostTypes = new List<BoostType>();
        foreach(string boostName in m_achievementDefinition.m_boostNames)
        {
            // Names are parsed without regard to case; an unknown name makes Enum.Parse throw.
            m_boostTypes.Add((BoostType)Enum.Parse(typeof(BoostType), boostName, true));
        }
    }
    
    protected override void UpdateProgress()
    {
        // A boost type listed twice has its uses added twice.
        foreach(BoostType boostType in m_boostTypes)
        {
            m_progress.Score += Singleton<SessionData>.Instance.GetCurrentLevelSessionData().GetBoostsUsedByType(boostType);
        }
    }

    protected override void RegisterForUpdates()
    {
        Singleton<AchievementUpdater>.Instance.OnRoundEnd += UpdateAndCheckProgress;
    }
    
    protected override void DeregisterForUpdates()
    {
        Singleton<AchievementUpdater>.Instance.OnRoundEnd -= UpdateAndCheckProgress;
    }
    
    protected List<BoostType> m_boostTypes;
}
