using System.Collections.Generic;

/// <summary>
/// Counts how many pieces of each type the board has made this round, so balanced refills can
/// favour the types made least.
/// </summary>
public class BoardStats : ZalviZo.Singleton<BoardStats>
{
    private Dictionary<PieceType, int> m_created = new Dictionary<PieceType, int>();

    public void Reset()
    {
        m_created.Clear();
    }

    public void Add(PieceType pt)
    {
        int count;
        m_created.TryGetValue(pt, out count);
        m_created[pt] = count + 1;
    }

    public int GetNumOfType(PieceType pt)
    {
        int count;
        m_created.TryGetValue(pt, out count);
        return count;
    }
}
