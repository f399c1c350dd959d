using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Finds lines of matching pieces on the board: the matches to clear, the line through one space,
/// and a move that would make a match.
/// </summary>
public class SearchTools : MonoBehaviour
{
    [SerializeField]
    private GameBoard m_board;

    private const int c_minimumLine = 3;

    private List<GameBoardSpace> m_reusableLine = new List<GameBoardSpace>(16);
    private List<GameBoardSpace> m_reusableCheck = new List<GameBoardSpace>(16);

    /// <summary>
    /// Fills islands with every group of matching pieces that holds a line of three or more.
    /// Lines of one type that share a space are one island, so an L or T shape is cleared as one.
    /// </summary>
    public void EvaluateLinesFast(ref List<List<GameBoardSpace>> islands)
    {
        if (islands == null)
        {
            islands = new List<List<GameBoardSpace>>();
        }
        islands.Clear();

        int width = m_board.GetWidth();
        int height = m_board.GetHeight();
        Dictionary<GameBoardSpace, List<GameBoardSpace>> islandOfSpace = new Dictionary<GameBoardSpace, List<GameBoardSpace>>();

        for (int pass = 0; pass < 2; ++pass)
        {
            bool horizontal = pass == 0;
            int outer = horizontal ? height : width;
            int inner = horizontal ? width : height;
            for (int o = 0; o < outer; ++o)
            {
                int i = 0;
                while (i < inner)
                {
                    m_reusableLine.Clear();
                    int j = i;
                    while (j < inner)
                    {
                        GameBoardSpace space = horizontal ? m_board.Get(j, o) : m_board.Get(o, j);
                        if (!CanJoinLine(space, m_reusableLine))
                        {
                            break;
                        }
                        m_reusableLine.Add(space);
                        ++j;
                    }

                    if (m_reusableLine.Count >= c_minimumLine)
                    {
                        AddLine(m_reusableLine, islands, islandOfSpace);
                    }

                    // Each space starts a run of its own, so a wildcard ending one colour's run can
                    // still begin the next colour's; overlapping runs merge into one island.
                    ++i;
                }
            }
        }
    }

    /// <summary>
    /// The unbroken line of pieces matching the one at (x, y), the space itself included, along
    /// the chosen directions; empty when that space holds no matchable piece.
    /// </summary>
    public void GetIslandAt(int x, int y, bool horizontal, bool vertical, ref List<GameBoardSpace> island)
    {
        if (island == null)
        {
            island = new List<GameBoardSpace>();
        }
        island.Clear();

        GameBoardSpace start = m_board.Get(x, y);
        if (!IsMatchableSpace(start))
        {
            return;
        }
        island.Add(start);

        if (horizontal)
        {
            ExtendLine(x, y, 1, 0, island);
            ExtendLine(x, y, -1, 0, island);
        }
        if (vertical)
        {
            ExtendLine(x, y, 0, 1, island);
            ExtendLine(x, y, 0, -1, island);
        }
    }

    /// <summary>
    /// Looks for a player swap that the board would accept: one that lines up three or more, or
    /// that sets off special pieces. On success moveSpaces holds the two spaces to swap followed by
    /// the line they make.
    /// </summary>
    public bool FindMove(List<GameBoardSpace> moveSpaces)
    {
        moveSpaces.Clear();
        int width = m_board.GetWidth();
        int height = m_board.GetHeight();

        for (int x = 0; x < width; ++x)
        {
            for (int y = 0; y < height; ++y)
            {
                if (TryMove(x, y, x + 1, y, moveSpaces) || TryMove(x, y, x, y + 1, moveSpaces))
                {
                    return true;
                }
            }
        }
        return false;
    }

    private bool TryMove(int x1, int y1, int x2, int y2, List<GameBoardSpace> moveSpaces)
    {
        if (!m_board.CanSwapPieces(x1, y1, x2, y2))
        {
            return false;
        }

        GameBoardSpace a = m_board.Get(x1, y1);
        GameBoardSpace b = m_board.Get(x2, y2);
        ActivePiece pieceA = a.GetActivePiece();
        ActivePiece pieceB = b.GetActivePiece();

        if (m_board.IsSpecialSwap(pieceA, pieceB))
        {
            moveSpaces.Add(a);
            moveSpaces.Add(b);
            return true;
        }

        // The pieces trade places in the data only, for the check, and are put straight back.
        a.SetActivePiece(pieceB);
        b.SetActivePiece(pieceA);

        bool found = AddLongLine(x1, y1, moveSpaces) | AddLongLine(x2, y2, moveSpaces);

        a.SetActivePiece(pieceA);
        b.SetActivePiece(pieceB);

        if (found)
        {
            moveSpaces.Insert(0, b);
            moveSpaces.Insert(0, a);
        }
        return found;
    }

    private bool AddLongLine(int x, int y, List<GameBoardSpace> moveSpaces)
    {
        bool found = false;
        GetIslandAt(x, y, true, false, ref m_reusableCheck);
        if (m_reusableCheck.Count >= c_minimumLine)
        {
            moveSpaces.AddRange(m_reusableCheck);
            found = true;
        }
        GetIslandAt(x, y, false, true, ref m_reusableCheck);
        if (m_reusableCheck.Count >= c_minimumLine)
        {
            moveSpaces.AddRange(m_reusableCheck);
            found = true;
        }
        return found;
    }

    private void ExtendLine(int x, int y, int dx, int dy, List<GameBoardSpace> island)
    {
        int cx = x + dx;
        int cy = y + dy;
        while (true)
        {
            GameBoardSpace next = m_board.Get(cx, cy);
            if (!CanJoinLine(next, island))
            {
                return;
            }
            island.Add(next);
            cx += dx;
            cy += dy;
        }
    }

    /// <summary>
    /// A piece joins a line only if it matches every piece already in it both ways, so a wildcard
    /// between two different colours ends the line instead of joining them.
    /// </summary>
    private bool CanJoinLine(GameBoardSpace space, List<GameBoardSpace> line)
    {
        if (!IsMatchableSpace(space))
        {
            return false;
        }

        PieceType type = space.GetPieceType();
        foreach (GameBoardSpace member in line)
        {
            PieceType memberType = member.GetPieceType();
            if (!type.Matches(memberType) || !memberType.Matches(type))
            {
                return false;
            }
        }
        return true;
    }

    private bool IsMatchableSpace(GameBoardSpace space)
    {
        return space != null && space.GetActivePiece() != null && space.GetActivePiece().IsMatchable();
    }

    /// <summary>
    /// Merges the line into the island of any space it shares, joining two islands when the line
    /// links them.
    /// </summary>
    private void AddLine(List<GameBoardSpace> line, List<List<GameBoardSpace>> islands, Dictionary<GameBoardSpace, List<GameBoardSpace>> islandOfSpace)
    {
        List<GameBoardSpace> target = null;
        foreach (GameBoardSpace space in line)
        {
            List<GameBoardSpace> existing;
            if (islandOfSpace.TryGetValue(space, out existing) && existing != target)
            {
                if (target == null)
                {
                    target = existing;
                }
                else
                {
                    foreach (GameBoardSpace moved in existing)
                    {
                        target.Add(moved);
                        islandOfSpace[moved] = target;
                    }
                    islands.Remove(existing);
                }
            }
        }

        if (target == null)
        {
            target = new List<GameBoardSpace>();
            islands.Add(target);
        }

        foreach (GameBoardSpace space in line)
        {
            if (!islandOfSpace.ContainsKey(space))
            {
                target.Add(space);
                islandOfSpace[space] = target;
            }
        }
    }
}
