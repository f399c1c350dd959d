/*
 * Score-target rules: after each move the level is won as soon as the session score reaches the
 * required score.
 */
using ZalviZo;

public class GameRuleScoreMoveLimit : GameRules
{
    public override void Reset()
    {
    }

    public override void OnDestroyPiece(ActivePiece pieceType)
    {
    }

    public override void OnBoardSetUpComplete(GameBoard board)
    {
    }

    public override void OnHarvest(Harvestable harvest, GameBoardSpace gbs, UnityEngine.Transform fromTransform)
    {
    }

    public override bool OnIsland(PieceType pieceType, int count, GameBoardSpace sourceSpace)
    {
        return false;
    }

    public override void OnPostMove(GameBoard board)
    {
        // Checked first, so reaching the score on the last move wins.
        if (Singleton<SessionData>.Instance.GetCurrentLevelSessionData().GetScore() >= m_ruleData.m_requiredScore)
        {
            Win();
        }
        else
        {
            // Loss is decided only when the move count equals the limit exactly and the score is
            // still short.
            if (Singleton<SessionData>.Instance.GetCurrentLevelSessionData().GetMoveCount() == m_ruleData.m_numberOfMoves)
            {
                if (Singleton<SessionData>.Instance.GetCurrentLevelSessionData().GetScore() >= m_ruleData.m_requiredScore)
                {
                    Win();
                }
                else
                {
                    Lose();
                }
            }
        }
    }
}
