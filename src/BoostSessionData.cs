/*
 * Tracks the boosts used in one play attempt and turns a selected pre-game colour boost into
 * adjusted drop chances for the board's pieces. A boost is chosen with
 * SetPreGameBoostForCurrentAttempt. UpdatePieceBiases then reads the board template, gives the
 * boosted colour a larger share of 100 and splits what is left evenly among the other pieces.
 * GetIsPieceBenefittingFromBoost later rolls against that same boosted share. In-game swap and
 * remove uses are counted separately, split by whether each boost was recharged or purchased.
 */
using AssetReferenceSystem;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BoostSessionData
{
    private BoardTemplate m_boardTemplate;
    /// <summary>
    /// Rebuilt by UpdatePieceBiases with one key for each non-null drop piece type. A value is at
    /// most 1, because only one pre-game boost can be selected.
    /// </summary>
    private Dictionary<PieceType, int> m_numberOfPreGameBoostsUsedByPieceType = new Dictionary<PieceType, int>();
    private Dictionary<BoostType, int> m_ingameBoostsUsedByType = new Dictionary<BoostType, int>();
    /// <summary>
    /// Together with the purchased counts below, these split every in-game use recorded in
    /// m_ingameBoostsUsedByType.
    /// </summary>
    private Dictionary<BoostType, int> m_ingameBoostsUsedRecharged = new Dictionary<BoostType, int>();
    private Dictionary<BoostType, int> m_ingameBoostsUsedPurchased = new Dictionary<BoostType, int>();
    private BoardTemplate.DropBiasSetupInGame[] m_dropPiecesWithUpdatedBias;
    private PieceBiasBoostData m_selectedPreGameBoost;
    private int m_selectedPreGameBoostCostInBeans;
    private int m_selectedPreGameBoostCostInGems;

    /// <summary>
    /// The even share of 100 for each drop piece, taken from integer division, so 3 pieces give 33
    /// and 6 give 16.
    /// </summary>
    private float m_standardPieceBiasIfNoBoostsUsed;
    private HashSet<PieceType> m_pieceTypes = new HashSet<PieceType>();

    public void UpdatePieceBiases(BoardTemplate boardTemplate)
    {
        m_boardTemplate = boardTemplate;
        m_numberOfPreGameBoostsUsedByPieceType.Clear();

        var count = m_boardTemplate.m_dropPieces.Length;
        // Integer division, so an empty m_dropPieces array throws DivideByZeroException here.
        var defaultBiasPerPiece = 100 / count;
        m_standardPieceBiasIfNoBoostsUsed = defaultBiasPerPiece;

        // A new array on each call, so arrays returned earlier by GetPiecesWithUpdatedBias keep
        // their old values.
        m_dropPiecesWithUpdatedBias = new BoardTemplate.DropBiasSetupInGame[count];
        m_pieceTypes.Clear();

        for (int i = 0; i < count; i++)
        {
            var dropPiece = m_boardTemplate.m_dropPieces[i];
            var dropPieceInGame = new BoardTemplate.DropBiasSetupInGame();
            // Each drop piece's object must be a PieceTypeReference; otherwise the as-cast yields
            // null and Get() cannot be called on it.
            dropPieceInGame.m_pieceType = (dropPiece.GetObject() as PieceTypeReference).Get();
            dropPieceInGame.m_chanceBias = dropPiece.GetBiasAmount();
            m_dropPiecesWithUpdatedBias[i] = dropPieceInGame;

            m_pieceTypes.Add(dropPieceInGame.m_pieceType);
        }

        // Keys are only the non-null piece types. If two drop pieces share a type, Add throws.
        m_numberOfPreGameBoostsUsedByPieceType = new Dictionary<PieceType, int>();

        foreach (var piece in m_dropPiecesWithUpdatedBias)
        {
            if (piece.m_pieceType != null)
            {
                m_numberOfPreGameBoostsUsedByPieceType.Add(piece.m_pieceType, 0);
            }
        }

        if (m_selectedPreGameBoost != null)
        {
            // The selected boost's piece type must be one of the board's drop pieces; otherwise
            // this indexer throws KeyNotFoundException.
            m_numberOfPreGameBoostsUsedByPieceType[m_selectedPreGameBoost.GetPieceType()] += 1;
        }

        // Example with 5 pieces and a 50 percent red boost: the standard share is 20, red gets 30,
        // 70 is left, and each of the other 4 gets RoundToInt(17.5) = 18. The total can therefore
        // differ from 100.
        var pctToDistribute = 100f;
        var remainingPiecesArray = new List<BoardTemplate.DropBiasSetupInGame>();

        foreach (var piece in m_dropPiecesWithUpdatedBias)
        {
            // Only the boosted type passes this test. Every other piece waits in
            // remainingPiecesArray for an even split of what the boosted piece did not take.
            if (m_numberOfPreGameBoostsUsedByPieceType[piece.m_pieceType] > 0)
            {
                piece.m_chanceBias = Mathf.RoundToInt(GetUpdatedBoostBiasByPiece(piece.m_pieceType));
                pctToDistribute -= piece.m_chanceBias;
            }
            else
            {
                remainingPiecesArray.Add(piece);
            }
        }

        foreach (var piece in remainingPiecesArray)
        {
            // The same rounded value goes to every remaining piece, and Mathf.RoundToInt rounds .5
            // to the even integer.
            piece.m_chanceBias = Mathf.RoundToInt(pctToDistribute / remainingPiecesArray.Count);
        }
    }

    /// <summary>
    /// Returns the standard share, scaled up by the selected boost's percentage when that boost
    /// targets pieceType. For example, a standard 20 with a 50 percent boost gives 20 * (1 + 50 /
    /// 100) = 30.
    /// </summary>
    private float GetUpdatedBoostBiasByPiece(PieceType pieceType)
    {
        if (m_selectedPreGameBoost != null && m_selectedPreGameBoost.GetPieceType() == pieceType)
        {
            var pieceBias = m_standardPieceBiasIfNoBoostsUsed;
            // The percentage depends on the number of drop pieces and on how many pre-game boosts
            // this type has received, so UpdatePieceBiases must have filled the count dictionary
            // first.
            float maybePercentageBoost = m_selectedPreGameBoost.GetPercentageBoost(m_boardTemplate.m_dropPieces.Length, m_numberOfPreGameBoostsUsedByPieceType[pieceType]);
            var updatedPieceBias = pieceBias * (1 + (maybePercentageBoost / 100));

            return updatedPieceBias;
        }
        else
        {
            return m_standardPieceBiasIfNoBoostsUsed;
        }
    }

    /// <summary>
    /// Resets the pre-game selection and the overall in-game counts only. The recharged and
    /// purchased counts and the stored bean and gem costs are left as they were.
    /// </summary>
    public void ClearBoostData()
    {
        m_selectedPreGameBoost = null;
        m_ingameBoostsUsedByType.Clear();
        m_numberOfPreGameBoostsUsedByPieceType.Clear();
    }

    /// <summary>
    /// This overload leaves the bean and gem costs from any earlier selection unchanged.
    /// </summary>
    public void SetPreGameBoostForCurrentAttempt(PieceBiasBoostData selectedBoost)
    {
        ClearBoostData();
        m_selectedPreGameBoost = selectedBoost;
    }

    public void SetPreGameBoostForCurrentAttempt(PieceBiasBoostData selectedBoost, int costInBeans, int costInGems)
    {
        ClearBoostData();
        m_selectedPreGameBoost = selectedBoost;
        m_selectedPreGameBoostCostInBeans = costInBeans;
        m_selectedPreGameBoostCostInGems = costInGems;
    }

    public PieceBiasBoostData GetSelectedPreGameBoost()
    {
        return m_selectedPreGameBoost;
    }

    public int GetSelectedPreGameBoostCostInBeans()
    {
        return m_selectedPreGameBoostCostInBeans;
    }

    public int GetSelectedPreGameBoostCostInGems()
    {
        return m_selectedPreGameBoostCostInGems;
    }

    public BoardTemplate.DropBiasSetupInGame[] GetPiecesWithUpdatedBias()
    {
        return m_dropPiecesWithUpdatedBias;
    }

    public bool ContainsPiece (PieceType pt)
    {
        return m_pieceTypes.Contains(pt);
    }

    /// <summary>
    /// Rolls uniformly between 0 and the boosted share and succeeds when the roll lands above the
    /// standard share. With a standard 20 and a boosted 30, that is about a one in three chance.
    /// Types that are unknown or not boosted always give false.
    /// </summary>
    public bool GetIsPieceBenefittingFromBoost(PieceType pieceType)
    {
        bool result = false;
        if(m_numberOfPreGameBoostsUsedByPieceType.ContainsKey(pieceType))
        {
            int value = m_numberOfPreGameBoostsUsedByPieceType[pieceType];
            if(value > 0)
            {
                float randomPos = UnityEngine.Random.Range(0f, GetUpdatedBoostBiasByPiece(pieceType));
                if (randomPos > m_standardPieceBiasIfNoBoostsUsed)
                {
                    result = true;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Each call adds one to the overall count and to exactly one of the recharged or purchased
    /// counts.
    /// </summary>
    public void AddInGameBoostUsed(BoostType boost, bool wasRecharged)
    {
        if(!m_ingameBoostsUsedByType.ContainsKey(boost))
        {
            m_ingameBoostsUsedByType.Add(boost, 1);
        }
        else
        {
            m_ingameBoostsUsedByType[boost]++;
        }

        if (wasRecharged)
        {
            if (!m_ingameBoostsUsedRecharged.ContainsKey(boost))
            {
                m_ingameBoostsUsedRecharged.Add(boost, 1);
            }
            else
            {
                m_ingameBoostsUsedRecharged[boost]++;
            }
        }
        else
        {
            if (!m_ingameBoostsUsedPurchased.ContainsKey(boost))
            {
                m_ingameBoostsUsedPurchased.Add(boost, 1);
            }
            else
            {
                m_ingameBoostsUsedPurchased[boost]++;
            }
        }
    }

    /// <summary>
    /// Only swap and remove uses count here; a selected pre-game colour boost does not.
    /// </summary>
    public bool GetHasAnyInGameBoostBeenUsed()
    {
        return GetBoostsUsedByType(BoostType.SwapPieces) > 0 || GetBoostsUsedByType(BoostType.RemovePiece) > 0;
    }

    public int GetPurchasedBoostsUsedByType(BoostType boost)
    {
        if(m_ingameBoostsUsedPurchased.ContainsKey(boost))
        {
            return m_ingameBoostsUsedPurchased[boost];
        }
        else
        {
            return 0;
        }
    }

    public int GetRechargedBoostsUsedByType(BoostType boost)
    {
        if (m_ingameBoostsUsedRecharged.ContainsKey(boost))
        {
            return m_ingameBoostsUsedRecharged[boost];
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Swap and remove are counted from in-game uses. Any other type reports 1 if it is the
    /// selected pre-game boost's type and 0 otherwise.
    /// </summary>
    public int GetBoostsUsedByType(BoostType boost)
    {
        if (boost == BoostType.RemovePiece ||
            boost == BoostType.SwapPieces)
        {
            return m_ingameBoostsUsedByType.ContainsKey(boost) ? m_ingameBoostsUsedByType[boost] : 0;
        }
        else
        {
            if (m_selectedPreGameBoost != null && m_selectedPreGameBoost.BoostType == boost)
                return 1;
            else
                return 0;
        }
    }
}
