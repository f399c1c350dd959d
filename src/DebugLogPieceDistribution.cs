/*
 * Writes an end-of-round log of how many pieces of each type were created in the current level,
 * naming the board. For piece types that also have a drop bias, it logs the target bias next to
 * the actual share of all pieces created.
 */
using System.Linq;
using UnityEngine;

public class DebugLogPieceDistribution : ZalviZo.Singleton<DebugLogPieceDistribution>
{
    // inspector
    public bool LogPieceColoursAtEndOfRound = false;


    // internal
    private void Start()
    {
    }

    private void HandleRoundExit()
    {
        LevelSessionData currentLevelSessionData = ZalviZo.Singleton<SessionData>.Instance.GetCurrentLevelSessionData();

        BoardTemplate.DropBiasSetupInGame[] pieceDistributionArr = currentLevelSessionData.GetPiecesWithUpdatedBias();

        System.Collections.Generic.Dictionary<PieceType, int> piecesCreated = currentLevelSessionData.GetAllPiecesCreatedDuringRound();
        int totalPieces = 0;

        foreach (int val in piecesCreated.Values)
        {
            totalPieces += val;
        }

        DebugLog.Log("***** Pieces created during round " + ZalviZo.Singleton<SelectedLevel>.Instance.Get().GetBoard().name + " *****");

        foreach (var kvp in piecesCreated)
        {
            DebugLog.Log(kvp.Key.name + " : " + kvp.Value);

            // Types missing from the bias array get only their count; if a type appears more than
            // once, the first entry's bias is shown.
            if (pieceDistributionArr.Count(x => x.m_pieceType == kvp.Key) > 0)
            {
                DebugLog.Log("Target % for piece: " + pieceDistributionArr.Where(x => x.m_pieceType == kvp.Key).First().m_chanceBias);
                // Share is this type's count over the round total as a whole percentage, e.g. 30
                // of 120 pieces gives 25.
                DebugLog.Log("Actual % for piece during this round: " + Mathf.RoundToInt((float)kvp.Value / (float)totalPieces * 100));
            }
        }
    }
}
