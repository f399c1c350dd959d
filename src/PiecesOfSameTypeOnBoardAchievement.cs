/*
 * Sets the score to the level's highest count of pieces of one type on the board, using the first
 * piece type name in the definition.
 */
using ZalviZo;
using UnityEngine;

public class PiecesOfSameTypeOnBoardAchievement : AchievementInstance
{
    private string m_pieceTypeName;
    
    protected override void ParseAdditionalData()
    {
        base.ParseAdditionalData();
        m_pieceTypeName = m_achievementDefinition.m_pieceTypeNames[0];
    }

    protected override void UpdateProgress()
    {
        // The score is overwritten, not added to, whatever the target type.
        m_progress.Score = Singleton<SessionData>.Instance.GetCurrentLevelSessionData().GetHighestNumberOfPiecesOnBoardByPieceTypeName(m_pieceTypeName);
    }
}
