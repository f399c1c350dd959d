/*
 * Clear-mode rules: after board setup it counts the spaces whose type still counts as uncleared.
 * After every move it recounts them, reports newly cleared spaces to the level's session data, and
 * decides win or loss. A win needs the count at zero within the move limit; otherwise reaching the
 * limit loses. Counts come only from scanning the board, so OnBoardSetUpComplete must run before
 * OnPostMove to seed the baseline.
 */
using ZalviZo;
using UnityEngine;
using WingroveAudio;


public class GameRuleClear : GameRules
{
    private int m_targetPiecesToClear;
    
    /// <summary>
    /// Latest count; TemporaryDecreaseNumberOfUnclearedPieces lowers it, but the next recount in
    /// OnPostMove overwrites that.
    /// </summary>
    private int m_currentNumberOfUnclearedPieces;
    
    /// <summary>
    /// Count after the previous move, used to work out how many spaces the last move cleared.
    /// </summary>
    private int m_previousNumberOfUnclearedPieces;

    public override void Reset()
    {
    }

    public override void OnBoardSetUpComplete(GameBoard board)
    {
        m_targetPiecesToClear = m_previousNumberOfUnclearedPieces = m_currentNumberOfUnclearedPieces = UpdateNumberOfUnclearedPieces(board);
        Singleton<SessionData>.Instance.GetCurrentLevelSessionData().SetTotalSpacesToClear(m_targetPiecesToClear);
    }

    public override void OnDestroyPiece(ActivePiece pieceType)
    {
    }

    public override void OnHarvest(Harvestable harvest, GameBoardSpace gbs, Transform fromTransform)
    {
    }

    public override bool OnIsland(PieceType pieceType, int count, GameBoardSpace sourceSpace)
    {
        return false;
    }

    public override void OnPostMove(GameBoard board)
    {
        m_currentNumberOfUnclearedPieces = UpdateNumberOfUnclearedPieces(board);

        if (m_currentNumberOfUnclearedPieces < m_previousNumberOfUnclearedPieces)
        {
            // Only decreases are reported: previous 12 and current 9 adds 3 cleared spaces; a rise
            // adds nothing but still resets the baseline below.
            Singleton<SessionData>.Instance.GetCurrentLevelSessionData().AddClearModeSpaceCleared(m_previousNumberOfUnclearedPieces - m_currentNumberOfUnclearedPieces);
        }

        m_previousNumberOfUnclearedPieces = m_currentNumberOfUnclearedPieces;
        
        bool isCleared = m_currentNumberOfUnclearedPieces <= 0;

        // Win is tested first, so clearing the board on the final allowed move wins rather than
        // loses.
        if (isCleared && Singleton<SessionData>.Instance.GetCurrentLevelSessionData().GetMoveCount() <= m_ruleData.m_numberOfMoves)
        {
            Win();
        }
        else if (Singleton<SessionData>.Instance.GetCurrentLevelSessionData().GetMoveCount() >= m_ruleData.m_numberOfMoves)
        {
            this.Lose();
        }
    }
    
    public int GetTargetPiecesToClear()
    {
        return m_targetPiecesToClear;
    }
    
    public int GetNumberOfUnclearedPieces()
    {
        return m_currentNumberOfUnclearedPieces;
    }
    
    public void TemporaryDecreaseNumberOfUnclearedPieces()
    {
        m_currentNumberOfUnclearedPieces--;
    }

    private int UpdateNumberOfUnclearedPieces(GameBoard board)
    {
        int width = board.GetWidth();
        int height = board.GetHeight();
        int unclearedPieces = 0;
        for (int i = 0; i < width; i++)
        {
            for (int j = 0; j < height; j++)
            {
                GameBoardSpace space = board.Get(i, j);
                if (space != null && space.GetSpaceType().CountsAsUncleared())
                {
                    unclearedPieces++;
                }
            }
        }
        return unclearedPieces;
    }
}
