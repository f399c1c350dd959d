/*
 * Endless-mode rules: every hook does nothing, OnIsland reports no match, and no method here calls
 * Win or Lose.
 */
using ZalviZo;
using WingroveAudio;

public class GameRuleEndless : GameRules
{
    public override void Reset()
    {
    }

    public override void OnBoardSetUpComplete(GameBoard board)
    {
    }

    public override void OnDestroyPiece(ActivePiece pieceType)
    {
    }

    public override void OnPostMove(GameBoard board)
    {
    }

    public override void OnHarvest(Harvestable harvest, GameBoardSpace gbs, UnityEngine.Transform fromTransform)
    {
    }

    public override bool OnIsland(PieceType pieceType, int count, GameBoardSpace sourceSpace)
    {
        return false;
    }
}
