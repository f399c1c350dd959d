using System;
using ZalviZo;
using UnityEngine;

/// <summary>
/// Counts special matches in which both pieces carry one modification type, taken from the
/// definition.
/// </summary>
public class MatchSpecialPiecesAchievement : AchievementInstance
{
    protected PieceModification.ModificationType m_modificationType;
    
    protected override void ParseAdditionalData()
    {
        base.ParseAdditionalData();
        // Only the first modification name is used. Enum.Parse is case-sensitive here and throws
        // on an unknown name, and an empty list throws on the index.
        m_modificationType = (PieceModification.ModificationType)Enum.Parse(typeof(PieceModification.ModificationType), m_achievementDefinition.m_modifcationTypeNames[0]);
    }

    protected override void UpdateProgress()
    {
        if(m_achievementDefinition.m_targetType == AchievementTargetTypes.InSingleRound)
        {
            // Round and move targets replace the score, while cumulative adds the current move's
            // matches each time.
            m_progress.Score = Singleton<SessionData>.Instance.GetCurrentLevelSessionData().GetSpecialMatchesWhereBothAre(m_modificationType);
        }
        else if(m_achievementDefinition.m_targetType == AchievementTargetTypes.Cumulative)
        {
            m_progress.Score += Singleton<SessionData>.Instance.GetCurrentLevelSessionData().GetSpecialMatchesDuringCurrentMoveWhereBothAre(m_modificationType);
        }
        else if(m_achievementDefinition.m_targetType == AchievementTargetTypes.InSingleMove)
        {
            m_progress.Score = Singleton<SessionData>.Instance.GetCurrentLevelSessionData().GetSpecialMatchesDuringCurrentMoveWhereBothAre(m_modificationType);
        }
    }
}
