/*
 * Dig-mode rules that, after each move, compare the digger's depth with the target depth from the
 * rule data.
 */
using ZalviZo;
using UnityEngine;

public class GameRuleDig : GameRules
{
    [SerializeField]
    private Digger m_digger;

    public override void OnDestroyPiece(ActivePiece pieceType)
    {
    }

    public override void OnBoardSetUpComplete(GameBoard board)
    {
    }

    public override void OnHarvest(Harvestable harvest, GameBoardSpace gbs, Transform fromTransform)
    {
    }

    public override bool OnIsland(PieceType pieceType, int count, GameBoardSpace sourceSpace)
    {
        return false;
    }

    public override void Reset()
    {
    }

    public override void OnPostMove(GameBoard board)
    {
        if (Singleton<SessionData>.Instance.GetCurrentLevelSessionData().GetMoveCount() >= m_ruleData.m_numberOfMoves)
        {
            if (this.m_digger.GetDepth() < m_ruleData.m_digTargetDepth)
            {
                Lose();
            }
            else
            {
                Win();
            }
        }
        else if (this.m_digger.GetDepth() >= m_ruleData.m_digTargetDepth)
        {
            Win();
        }
    }
}
