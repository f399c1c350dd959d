/*
 * Shuffles the movable pieces among their own spaces. It collects eligible pieces and their spaces
 * in pairs, then gives each space a piece drawn at random without replacement. The result is a
 * random permutation in which every collected piece lands in exactly one collected space.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Parse;

public class PanicShuffler : MonoBehaviour
{
    [SerializeField]
    private GameBoard m_board;

    public void PanicShuffle(bool allowSpecialsToMove)
    {
        WingroveAudio.WingroveRoot.Instance.PostEvent("SHUFFLE");
        List<ActivePiece> availablePieces = new List<ActivePiece>();
        List<GameBoardSpace> availableSpaces = new List<GameBoardSpace>();

        GameBoardSpace[,] spaces = m_board.GetSpaces();

        foreach (GameBoardSpace gbs in spaces)
        {
            if (gbs.IsFilled() && gbs.GetActivePiece().GetBehaviourModification() == null && gbs.GetActivePiece().IsMatchable() && gbs.GetActivePiece().IsSwappable() && !gbs.GetPieceType().IsSemiInvincible() && !gbs.GetPieceType().IsInvincible() && !gbs.GetActivePiece().IsShuffleLocked())
            {
                // Pieces carrying a special stay in place unless allowSpecialsToMove is set.
                if (allowSpecialsToMove || gbs.GetPieceModification() == null)
                {
                    availablePieces.Add(gbs.GetActivePiece());
                    availableSpaces.Add(gbs);
                }
            }
        }

        // The two lists have equal length, so the draw never runs out. Each removal shrinks the
        // random range by one.
        foreach (GameBoardSpace gbs in availableSpaces)
        {
            int index = UnityEngine.Random.Range(0, availablePieces.Count);
            gbs.SetActivePiece(availablePieces[index]);
            availablePieces[index].SetTargetSpace(gbs, false, false);
            availablePieces.RemoveAt(index);
        }
    }
}
