/*
 * Refills a dig-style board from below after each move. OnPostMove starts PushUpPieces, which
 * repeatedly shifts every column that has a fillable bottom space up by one and creates a new
 * piece in the freed bottom space. This repeats until RequireMoreRocks finds a dig-type piece in
 * the check row. The number of rows pushed accumulates as the depth reported by GetDepth.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Digger : MonoBehaviour
{
    [SerializeField]
    private PieceTypeReference m_digPieceTypeREF;
    /// <summary>
    /// Counts completed push-up passes. It only returns to zero through Reset.
    /// </summary>
    private int m_height = 0;

    public void Reset()
    {
        m_height = 0;
    }

    public int GetDepth()
    {
        return m_height;
    }

    /// <summary>
    /// Returns false only when the row at topHeight holds a piece whose type compares equal to
    /// m_digPieceTypeREF. The count of fillable bottom spaces never makes it false on its own, even
    /// when that count is zero.
    /// </summary>
    private bool RequireMoreRocks(GameBoard board)
    {
        int width = board.GetWidth();
        int height = board.GetHeight();

        int numNeeded = 0;
        int topHeight = 1;

        for (int x = 0; x < width; ++x)
        {
            for (int y = 0; y < height; ++y)
            {
                GameBoardSpace space = board.Get(x, y);
                if (space != null)
                {
                    if (space.IsFillableSpaceIfEmpty() && board.IsBottomSpace(space.GetX(), space.GetY()))
                    {
                        // Scanning x then y, the last fillable bottom space found sets topHeight
                        // to its row plus one. With none found, the check row stays at 1.
                        topHeight = space.GetY() + 1;
                        ++numNeeded;
                    }
                }
            }
        }

        
        for (int x = 0; x < width; ++x)
        {
            GameBoardSpace space = board.Get(x, topHeight);
            if (space != null)
            {
                ActivePiece ap = space.GetActivePiece();
                if (ap != null && ap.GetPieceType() == m_digPieceTypeREF)
                {
                    numNeeded = -1;
                }
            }
        }

        return numNeeded >= 0;
    }

    public IEnumerator PushUpPieces(GameBoard board, BoardTemplate.DropBiasSetup[] raiseBiases)
    {
        board.SetInteractive(false);
        // Interaction stays off for the whole loop, and each pass waits for the board to finish
        // before checking again.
        while (RequireMoreRocks(board))
        {
            int width = board.GetWidth();
            int height = board.GetHeight();

            for (int x = 0; x < width; ++x)
            {
                for (int y = 0; y < height; ++y)
                {
                    GameBoardSpace space = board.Get(x, y);
                    if (space != null)
                    {
                        if (space.IsFillableSpaceIfEmpty() && board.IsBottomSpace(space.GetX(), space.GetY()))
                        {
                            NudgeUp(space, board);

                            if (raiseBiases != null && raiseBiases.Length > 0)
                            {
                                // When raise biases are given, each new piece's type is drawn from
                                // them by weighted random choice. Otherwise the default dig piece
                                // type is used.
                                BoardTemplate.DropBiasSetup bias = (BoardTemplate.DropBiasSetup)BiasedRandom.GetRandomBiased(raiseBiases);
                                board.GetPieceCreator().CreatePiece(space, ((PieceTypeReference)bias.GetObject()).Get(), new Vector2(0f, -1f), false, false);
                            }
                            else
                            {
                                board.GetPieceCreator().CreatePiece(space, m_digPieceTypeREF.Get(), new Vector2(0f, -1f), false, false);
                            }
                            
                        }
                    }
                }
            }

            ++m_height;
            yield return StartCoroutine(board.WaitForFinished());
        }

        board.SetInteractive(true);
    }

    /// <summary>
    /// Moves a column's contents up one step. The path runs from space upward via GetFallFromSpace.
    /// The top item is cleared, then each lower item is swapped into the space above it. Example:
    /// path A, B, C: clear C, swap B with C, then A with B, leaving A empty for the new piece.
    /// </summary>
    void NudgeUp(GameBoardSpace space, GameBoard board)
    {
        List<GameBoardSpace> path = new List<GameBoardSpace>();
        GameBoardSpace current = space;

        while (current != null)
        {
            path.Add(current);
            current = board.GetFallFromSpace(current.GetX(), current.GetY(), true, true);
        }

        for (int i = path.Count - 1; i >= 0; --i)
        {
            if (i == path.Count - 1)
            {
                board.ClearSpaceInstant(path[i]);
            }
            else
            {
                board.Swap(path[i].GetX(), path[i].GetY(), path[i + 1].GetX(), path[i + 1].GetY(), true, false, true, true, true);
            }
        }
    }

    public void OnPostMove(GameBoard board)
    {
        StartCoroutine(PushUpPieces(board, board.GetDigBiases()));
    }
}
