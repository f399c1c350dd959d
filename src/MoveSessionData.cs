/*
 * Counts what happens during a single move: points, clear-mode spaces, special matches, cleared
 * pieces by type name and modification name, and bombs defused by countdown. Callers feed it
 * alongside their level totals, and Reset empties every counter for the next move. Cleared pieces
 * are keyed by name strings, so piece types that share a name share one counter and lookups are
 * direct dictionary reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MoveSessionData
{

    /// <summary>
    /// Sum of the values passed to ScorePoints since the last Reset.
    /// </summary>
    private int m_pointsScored;
    private int m_clearModeSpacesCleared;
    private List<SpecialCombination> m_specialMatchesAchieved = new List<SpecialCombination>();
    /// <summary>
    /// Keyed by PieceType.name, so types with the same name share one counter.
    /// </summary>
    private Dictionary<string, int> m_piecesClearedByPieceTypeName = new Dictionary<string, int>();
    /// <summary>
    /// Keyed by the modification enum's ToString text, so lookups can use the same string as the
    /// piece-name map.
    /// </summary>
    private Dictionary<string, int> m_piecesClearedByModification = new Dictionary<string, int>();
    /// <summary>
    /// Keyed by the countdown value at defuse time, with the number of bombs defused at that value.
    /// </summary>
    private Dictionary<int, int> m_bombsDefusedByTimeOnCountdown = new Dictionary<int, int>();

    /// <summary>
    /// Empties every per-move counter. Nothing here holds data across moves.
    /// </summary>
    public void Reset()
    {
        m_pointsScored = 0;
        m_clearModeSpacesCleared = 0;
        m_piecesClearedByPieceTypeName.Clear();
        m_piecesClearedByModification.Clear();
        m_specialMatchesAchieved.Clear();
        m_bombsDefusedByTimeOnCountdown.Clear();
    }

    public void ScorePoints(int val)
    {
        m_pointsScored += val;
    }

    public int GetScore()
    {
        return m_pointsScored;
    }

    /// <summary>
    /// Records the piece under its type name and, if it has a modification, under the
    /// modification's name. On-board counts and currency are not tracked here.
    /// </summary>
    public void AddPieceCleared(ActivePiece piece)
    {
        PieceType type = piece.GetPieceType();

        if (!m_piecesClearedByPieceTypeName.ContainsKey(type.name))
        {
            m_piecesClearedByPieceTypeName.Add(type.name, 1);
        }
        else
        {
            m_piecesClearedByPieceTypeName[type.name]++;
        }

        if (piece.GetModification() != null)
        {
            String modificationType = piece.GetModification().GetModificationType().ToString();
            if (!m_piecesClearedByModification.ContainsKey(modificationType))
            {
                m_piecesClearedByModification.Add(modificationType, 1);
            }
            else
            {
                m_piecesClearedByModification[modificationType]++;
            }
        }
    }

    public void AddClearModeSpaceCleared(int numberOfSpacesCleared)
    {
        m_clearModeSpacesCleared += numberOfSpacesCleared;
    }

    public int GetClearModeSpacesCleared()
    {
        return m_clearModeSpacesCleared;
    }

    public void AddSpecialMatch(SpecialCombination sc)
    {
        m_specialMatchesAchieved.Add(sc);
    }

    public int GetSpecialMatchesWhereBothAre(PieceModification.ModificationType modificationType)
    {
        return m_specialMatchesAchieved.Where(x => x.ContainsMatchOfTwoOfSameType(modificationType)).Count();
    }

    /// <summary>
    /// Sums all type-name counters. Modification counts are not added, so a modified piece is
    /// counted only once.
    /// </summary>
    public int GetTotalPiecesCleared()
    {
        int totalPiecesCleared = 0;
        foreach (int number in m_piecesClearedByPieceTypeName.Values)
        {
            totalPiecesCleared += number;
        }
        return totalPiecesCleared;
    }

    /// <summary>
    /// The piece type name wins: the modification map is read only when no piece type has that
    /// name, so a key present in both returns only the piece count. An unknown key gives 0.
    /// </summary>
    public int GetPiecesClearedByPieceTypeOrModificationName(String key)
    {
        int piecesClearedCount = 0;

        if (m_piecesClearedByPieceTypeName.ContainsKey(key))
        {
            piecesClearedCount += m_piecesClearedByPieceTypeName[key];
        }
        else if (m_piecesClearedByModification.ContainsKey(key))
        {
            piecesClearedCount += m_piecesClearedByModification[key];
        }

        return piecesClearedCount;
    }

    public void AddBombDefused(int countdownValue)
    {
        if (!m_bombsDefusedByTimeOnCountdown.ContainsKey(countdownValue))
        {
            m_bombsDefusedByTimeOnCountdown.Add(countdownValue, 1);
        }
        else
        {
            m_bombsDefusedByTimeOnCountdown[countdownValue]++;
        }
    }

    /// <summary>
    /// Sums across all countdown values recorded in this move.
    /// </summary>
    public int GetTotalBombsDefused()
    {
        int totalBombsDefused = 0;
        foreach (int number in m_bombsDefusedByTimeOnCountdown.Values)
        {
            totalBombsDefused += number;
        }
        return totalBombsDefused;
    }

    /// <summary>
    /// Returns 0 for a countdown value not seen in this move.
    /// </summary>
    public int GetBombsDefusedWithCountdownOf(int countdown)
    {
        return m_bombsDefusedByTimeOnCountdown.ContainsKey(countdown) ? m_bombsDefusedByTimeOnCountdown[countdown] : 0;
    }
}
