/*
 * Counts cleared pieces from session data. It counts either every piece or only the piece-type or
 * modification names chosen by the definition, and it follows the base class's round, move and
 * cumulative rules.
 */
using UnityEngine;
using ZalviZo;
using System.Collections.Generic;
using Newtonsoft.Json;

[JsonObject(MemberSerialization.OptIn)]
public class ClearPiecesAchievement : AchievementInstance
{
    private const string m_specifyPieceTypeKey = "specifyPieceTypes";
    private const string m_pieceTypeKey = "pieceTypes";
    
    private bool m_countAllPieces;
    private List<string> m_pieceNames = new List<string>();
    
    protected override void ParseAdditionalData()
    {
        base.ParseAdditionalData();
        // Piece types take precedence over modifications. If neither condition is set, every
        // cleared piece counts.
        if(m_achievementDefinition.m_hasPieceTypesCondition)
        {
            // This holds the definition's own list object, not a copy.
            m_pieceNames = m_achievementDefinition.m_pieceTypeNames;
        }
        else if(m_achievementDefinition.m_hasPieceModificationCondition)
        {
            m_pieceNames = m_achievementDefinition.m_modifcationTypeNames;
        }
        else
        {
            m_countAllPieces = true;
        }
    }
    
    protected override void UpdateProgress()
    {
        if(m_achievementDefinition.m_targetType == AchievementTargetTypes.InSingleRound)
        {
            // Zeroing first makes the loop below sum only this level's counts; for example, names
            // Red and Blue with 3 and 2 cleared give 5.
            m_progress.Score = 0;
            if(m_countAllPieces)
            {
                m_progress.Score = Singleton<SessionData>.Instance.GetCurrentLevelSessionData().GetTotalPiecesClearedDuringLevel();
            }
            else
            {
                foreach(string pieceName in m_pieceNames)
                {
                    m_progress.Score += Singleton<SessionData>.Instance.GetCurrentLevelSessionData().GetPiecesClearedByPieceTypeOrModificationName(pieceName);
                }
            }
        }
        else if(m_achievementDefinition.m_targetType == AchievementTargetTypes.InSingleMove)
        {
            // This is the same reset-then-sum as for rounds, but it uses only the counts from the
            // current move.
            m_progress.Score = 0;
            if(m_countAllPieces)
            {
                m_progress.Score = Singleton<SessionData>.Instance.GetCurrentLevelSessionData().GetTotalPiecesClearedDuringCurrentMove();
            }
            else
            {
                foreach(string pieceName in m_pieceNames)
                {
                    m_progress.Score += Singleton<SessionData>.Instance.GetCurrentLevelSessionData().GetPiecesClearedDuringCurrentMoveByPieceTypeOrModificationName(pieceName);
                }
            }
        }
        else if(m_achievementDefinition.m_targetType == AchievementTargetTypes.Cumulative)
        {
            // With no reset here, each move's counts add to the saved total; for example, a score
            // of 10 with 5 cleared this move becomes 15.
            if(m_countAllPieces)
            {
                m_progress.Score += Singleton<SessionData>.Instance.GetCurrentLevelSessionData().GetTotalPiecesClearedDuringCurrentMove();
            }
            else
            {
                foreach(string pieceName in m_pieceNames)
                {
                    m_progress.Score += Singleton<SessionData>.Instance.GetCurrentLevelSessionData().GetPiecesClearedDuringCurrentMoveByPieceTypeOrModificationName(pieceName);
                }
            }
        }
    }
}
