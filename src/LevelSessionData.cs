/*
 * Keeps the counters for one level attempt and, through a MoveSessionData, the same kinds of
 * counters for the current move alone. Most Add methods update both the level total and the move
 * total, and ClearCurrentMoveData resets only the move totals. Boost selection, costs and piece
 * biases live in a BoostSessionData, and the boost methods here only pass calls through to it.
 * StartNewLevel clears level and move data, applies the permanent extra-moves upgrade and stores
 * the board template that the board queries read. ResetDataOnLevelEnd also clears boost data. The
 * constructor subscribes to the round-win event, which freezes the count of moves played.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ZalviZo;

/// <summary>
/// Holds session data which is useful for following a level
/// </summary>
public class LevelSessionData
{

    /// <summary>
    /// Per-move counters, reset by ClearCurrentMoveData independently of the level totals kept in
    /// this class.
    /// </summary>
    private MoveSessionData m_currentMoveData = new MoveSessionData();
    /// <summary>
    /// Cleared only through ClearBoostData. StartNewLevel does not clear it, so a pre-game boost
    /// set before the level starts is still present during the level until ResetDataOnLevelEnd.
    /// </summary>
    private BoostSessionData m_boostSessionData = new BoostSessionData();
    /// <summary>
    /// Level score. ScorePoints passes both the new total and the amount just added to Set, and
    /// ClearLevelData sets it back to 0.
    /// </summary>
    private SmartCounter m_score = new SmartCounter();

    // Totalizer Data
    private BoardTemplate m_currentBoardTemplate;
    private bool m_noValidMovesAvailable;
    private bool m_bombExplodedDuringRound;
    /// <summary>
    /// Set only by the round-win handler and cleared by ClearLevelData. While true,
    /// GetNumberOfMovesPlayed returns the snapshot instead of the live count.
    /// </summary>
    private bool m_didPlayerWinRound;
    /// <summary>
    /// Starts from the hints setting at each clear, and SetHintsUsed can only turn it on, so once
    /// true it stays true until the next clear.
    /// </summary>
    private bool m_hintsUsedDuringLevel;
    /// <summary>
    /// Incremented by UseTurn and lowered by GiveExtraMoves, so it is turns taken minus extra moves
    /// granted and can go negative. Example: GiveExtraMoves(3) followed by two turns gives -1.
    /// </summary>
    private int m_triedMoves;
    /// <summary>
    /// Incremented only by UseTurn and never lowered by extra moves, so it counts the turns
    /// actually taken in the level.
    /// </summary>
    private int m_actualTriedMoves;
    private int m_extremeFeverMoves;
    private int m_clearModeSpacesCleared;
    private int m_clearModeSpacesToClear;
    private int m_numberOfInvalidMovesTried;
    private float m_totalCurrencyEarnedByMatching;
    /// <summary>
    /// Snapshot of m_triedMoves taken when the round is won. ClearLevelData does not reset it, but
    /// it resets the win flag, so an old snapshot is not returned.
    /// </summary>
    private int m_numberOfMovesPlayed;
    private int m_numberOfContinuesUsed;
    private int m_numberOfTimesInvitedFriendsForFreeContinue;
    /// <summary>
    /// Holds the caller's dictionary itself, not a copy. It is null after each clear until
    /// SetHarvestLeft is called.
    /// </summary>
    private Dictionary<String, int> m_harvestLeft;
    private List<SpecialCombination> m_specialMatchesAchieved = new List<SpecialCombination>();
    private Dictionary<PieceType, int> m_piecesCreatedByPieceType = new Dictionary<PieceType, int>();
    /// <summary>
    /// Live count per type, raised when a piece is created and lowered when it is cleared. The
    /// highest-count map below is updated from it.
    /// </summary>
    private Dictionary<PieceType, int> m_currentNumberOfPiecesOnBoardByPieceTypeName = new Dictionary<PieceType, int>();
    private Dictionary<PieceType, int> m_highestNumberOfPiecesOnBoardByPieceTypeName = new Dictionary<PieceType, int>();
    private Dictionary<PieceType, int> m_piecesClearedByPieceTypeName = new Dictionary<PieceType, int>();
    private Dictionary<PieceModification.ModificationType, int> m_piecesClearedByModification = new Dictionary<PieceModification.ModificationType, int>();
    private Dictionary<PieceType, int> m_combosAchievedByPieceTypeName = new Dictionary<PieceType, int>();
    /// <summary>
    /// Keyed by the countdown value the bomb showed when it was defused. Each value counts the
    /// bombs defused at that countdown.
    /// </summary>
    private Dictionary<int, int> m_bombsDefusedByTimeOnCountdown = new Dictionary<int, int>();
    private int m_trickCombos;
    private int m_treatCombos;
    /// <summary>
    /// Keyed by "&lt;reward type&gt;_&lt;quantity&gt;" strings that AddEventCombo builds.
    /// </summary>
    private Dictionary<string, int> m_eventComboRewards = new Dictionary<string, int>();

    public LevelSessionData()
    {
        // The subscription is made once per instance, so each constructed instance receives every
        // later round-win notification.
        GameFlowCoordinator.Instance.OnRoundWinConditionsMet += HandleRoundWinConditionsMet;
    }

    /// <summary>
    /// Freezes the move count at the moment of the win so that turns recorded afterwards do not
    /// change GetNumberOfMovesPlayed.
    /// </summary>
    private void HandleRoundWinConditionsMet()
    {
        m_numberOfMovesPlayed = m_triedMoves;
        m_didPlayerWinRound = true;
    }

    public void StartNewLevel(BoardTemplate boardTemplate)
    {
        // Clearing has to come before the extra moves: ClearLevelData sets m_triedMoves to 0,
        // which would discard any moves granted earlier.
        ClearLevelData();
        ClearCurrentMoveData();

        // Example: with PermanentExtraMovesOnStart at 5, the used-move count starts at -5, so five
        // extra turns can be taken before it reaches 0.
        if (SaveData.Instance.BoostModel.GetHasPurchasedPermanentUpgrade("extraMovesOnStart"))
        {
            GiveExtraMoves(Configuration.Current.MiscData.PermanentExtraMovesOnStart);
        }

        // Stored after ClearLevelData, which sets the template to null. The board-layout and
        // spawn-rule queries below read this field, so they need StartNewLevel to have run first.
        m_currentBoardTemplate = boardTemplate;
        // Recomputes boost piece biases for the new board without clearing the chosen boost.
        m_boostSessionData.UpdatePieceBiases(boardTemplate);

    }

    public void ResetDataOnLevelEnd()
    {
        // After this the board template is null, so the board queries would throw on
        // m_currentBoardTemplate until the next StartNewLevel.
        ClearLevelData();
        ClearBoostData();
        ClearCurrentMoveData();
    }

    /// <summary>
    /// The per-move data is not reset here.
    /// </summary>
    private void ClearLevelData()
    {
        m_currentBoardTemplate = null;

        m_piecesCreatedByPieceType.Clear();
        m_piecesClearedByPieceTypeName.Clear();
        m_piecesClearedByModification.Clear();
        m_specialMatchesAchieved.Clear();
        m_combosAchievedByPieceTypeName.Clear();
        m_bombsDefusedByTimeOnCountdown.Clear();

        m_currentNumberOfPiecesOnBoardByPieceTypeName.Clear();
        m_highestNumberOfPiecesOnBoardByPieceTypeName.Clear();

        m_noValidMovesAvailable = false;
        m_bombExplodedDuringRound = false;
        m_didPlayerWinRound = false;
        // Because the flag starts from the setting, with hints switched on it reads true for the
        // whole level whatever SetHintsUsed is given.
        m_hintsUsedDuringLevel = SaveData.Instance.SettingsModel.HintsOn;
        // Resets the score to 0, with the flag set to true, unlike ScorePoints which passes false.
        m_score.Set(0, 0, true, null, BoardEffects.EffectColor.None);
        m_triedMoves = 0;
        m_actualTriedMoves = 0;
        m_extremeFeverMoves = 0;

        m_clearModeSpacesCleared = 0;
        m_clearModeSpacesToClear = 0;

        m_numberOfContinuesUsed = 0;
        m_numberOfTimesInvitedFriendsForFreeContinue = 0;
        m_harvestLeft = null;
        m_numberOfInvalidMovesTried = 0;
        m_totalCurrencyEarnedByMatching = 0f;
        m_trickCombos = 0;
        m_treatCombos = 0;
        m_eventComboRewards.Clear();
    }

    /// <summary>
    /// Only the "ClearedPieceType" group is recognised, and any other group returns 0. If several
    /// piece types share the name, the value is not summed: the last one met in dictionary order
    /// wins.
    /// </summary>
    public int GetTotaliserValue(string lookUpGroup, string pieceIdentifier)
    {
        int totaliserValue = 0;

        switch (lookUpGroup)
        {
            case "ClearedPieceType":
                foreach (KeyValuePair<PieceType, int> pieceValues in m_piecesClearedByPieceTypeName)
                {
                    if (pieceValues.Key.name == pieceIdentifier)
                    {
                        totaliserValue = pieceValues.Value;
                    }
                }
                break;
        }

        return totaliserValue;
    }

    /// <summary>
    /// Resets only the per-move counters. Level totals, score and move counts are kept.
    /// </summary>
    public void ClearCurrentMoveData()
    {
        m_currentMoveData.Reset();
    }

    /// <summary>
    /// Adds to the score
    /// val: How much to add to the score
    /// fromTransform: (Optionally) will create a floating points effect from that position on screen
    /// </summary>
    /// <param name="val"></param>
    public void ScorePoints(int val, Transform fromTransform, BoardEffects.EffectColor color)
    {
        // The new total is the old total plus val. Example: with a score of 100 and val 30, Set
        // receives 130 and 30. The same amount is added to the current move's score.
        m_score.Set(m_score.Get() + val, val, false, fromTransform, color);
        m_currentMoveData.ScorePoints(val);
    }

    public int GetScore()
    {
        return m_score.Get();
    }

    public SmartCounter GetScoreCounter()
    {
        return m_score;
    }

    public int GetScoreDuringCurrentMove()
    {
        return m_currentMoveData.GetScore();
    }

    public int GetTotalSpacesToClear()
    {
        return m_clearModeSpacesToClear;
    }

    public void SetTotalSpacesToClear(int clearSpaces)
    {
        m_clearModeSpacesToClear = clearSpaces;
    }

    /// <summary>
    /// Adds to both the level total and the current move total.
    /// </summary>
    public void AddClearModeSpaceCleared(int numberOfSpacesCleared)
    {
        m_clearModeSpacesCleared += numberOfSpacesCleared;
        m_currentMoveData.AddClearModeSpaceCleared(numberOfSpacesCleared);
    }

    public int GetClearModeSpacesCleared()
    {
        return m_clearModeSpacesCleared;
    }

    public int GetClearModeSpacesClearedDuringCurrentMove()
    {
        return m_currentMoveData.GetClearModeSpacesCleared();
    }

    public void AddInvalidMoveTried()
    {
        m_numberOfInvalidMovesTried++;
    }

    public int GetInvalidMovesTried()
    {
        return m_numberOfInvalidMovesTried;
    }

    /// <summary>
    /// Updates three maps in order. The highest value is taken after the current count has been
    /// raised, so a new peak is recorded at once. Example: current 3 and highest 3, then a piece is
    /// created, giving 4 and 4. A clear then gives current 3, and highest stays 4.
    /// </summary>
    public void AddPieceCreated(ActivePiece piece)
    {
        PieceType type = piece.GetPieceType();
        if (!m_piecesCreatedByPieceType.ContainsKey(type))
        {
            m_piecesCreatedByPieceType.Add(type, 1);
        }
        else
        {
            m_piecesCreatedByPieceType[type]++;
        }

        if (!m_currentNumberOfPiecesOnBoardByPieceTypeName.ContainsKey(type))
        {
            m_currentNumberOfPiecesOnBoardByPieceTypeName.Add(type, 1);
        }
        else
        {
            m_currentNumberOfPiecesOnBoardByPieceTypeName[type]++;
        }

        if (!m_highestNumberOfPiecesOnBoardByPieceTypeName.ContainsKey(type))
        {
            m_highestNumberOfPiecesOnBoardByPieceTypeName.Add(type, m_currentNumberOfPiecesOnBoardByPieceTypeName[type]);
        }
        else
        {
            m_highestNumberOfPiecesOnBoardByPieceTypeName[type] = Mathf.Max(m_highestNumberOfPiecesOnBoardByPieceTypeName[type], m_currentNumberOfPiecesOnBoardByPieceTypeName[type]);
        }
    }

    /// <summary>
    /// Returns the live dictionary, not a copy, so the caller sees later updates and the map is
    /// emptied by the next level clear.
    /// </summary>
    public Dictionary<PieceType, int> GetAllPiecesCreatedDuringRound()
    {
        return m_piecesCreatedByPieceType;
    }

    /// <summary>
    /// Counts the clear by type and by modification, lowers the on-board count, records the clear
    /// for the move and accrues currency. The on-board count is lowered only for types that
    /// AddPieceCreated has already recorded.
    /// </summary>
    public void AddPieceCleared(ActivePiece piece)
    {
        PieceType type = piece.GetPieceType();

        if (!m_piecesClearedByPieceTypeName.ContainsKey(type))
        {
            m_piecesClearedByPieceTypeName.Add(type, 1);
        }
        else
        {
            m_piecesClearedByPieceTypeName[type]++;
        }

        if (m_currentNumberOfPiecesOnBoardByPieceTypeName.ContainsKey(type))
        {
            m_currentNumberOfPiecesOnBoardByPieceTypeName[type]--;
        }

        if (piece.GetModification() != null)
        {
            PieceModification.ModificationType modificationType = piece.GetModification().GetModificationType();
            if (!m_piecesClearedByModification.ContainsKey(modificationType))
            {
                m_piecesClearedByModification.Add(modificationType, 1);
            }
            else
            {
                m_piecesClearedByModification[modificationType]++;
            }
        }

        m_currentMoveData.AddPieceCleared(piece);

        // Each cleared piece earns the configured amount times the boost multiplier. The total is
        // kept as a float and rounded only when read, so fractional amounts add up instead of
        // being lost per piece.
        float currencyEarned = Configuration.Current.MiscData.CurrencyAmountEarntOnDestroyPiece * SaveData.Instance.BoostModel.GetCurrencyEarnedMultiplier();
        m_totalCurrencyEarnedByMatching += currencyEarned;
    }

    public int GetTotalPiecesClearedDuringLevel()
    {
        int totalPiecesCleared = 0;
        foreach (int number in m_piecesClearedByPieceTypeName.Values)
        {
            totalPiecesCleared += number;
        }
        return totalPiecesCleared;
    }

    /// <summary>
    /// Sums every piece type whose name matches the key. Modification names, compared as enum
    /// ToString text, are checked only when no piece type name matched, so a key that is both
    /// yields only the piece count.
    /// </summary>
    public int GetPiecesClearedByPieceTypeOrModificationName(String key)
    {
        int piecesClearedCount = 0;
        bool foundByPieceType = false;

        foreach (KeyValuePair<PieceType, int> piecesClearedByName in m_piecesClearedByPieceTypeName)
        {
            if (piecesClearedByName.Key.name.CompareTo(key) == 0)
            {
                piecesClearedCount += piecesClearedByName.Value;
                foundByPieceType = true;
            }
        }

        if (!foundByPieceType)
        {
            foreach (KeyValuePair<PieceModification.ModificationType, int> piecesClearedByModification in m_piecesClearedByModification)
            {
                if (piecesClearedByModification.Key.ToString().CompareTo(key) == 0)
                {
                    piecesClearedCount += piecesClearedByModification.Value;
                }
            }
        }

        return piecesClearedCount;
    }

    /// <summary>
    /// Sums the peaks of all piece types with this name, and returns 0 when none match.
    /// </summary>
    public int GetHighestNumberOfPiecesOnBoardByPieceTypeName(String key)
    {
        int highestAmountOnBoardCount = 0;
        foreach (KeyValuePair<PieceType, int> highestAmount in m_highestNumberOfPiecesOnBoardByPieceTypeName)
        {
            if (highestAmount.Key.name.CompareTo(key) == 0)
            {
                highestAmountOnBoardCount += highestAmount.Value;
            }
        }
        return highestAmountOnBoardCount;
    }

    public int GetTotalPiecesClearedDuringCurrentMove()
    {
        return m_currentMoveData.GetTotalPiecesCleared();
    }

    public int GetPiecesClearedDuringCurrentMoveByPieceTypeOrModificationName(String key)
    {
        return m_currentMoveData.GetPiecesClearedByPieceTypeOrModificationName(key);
    }

    public void AddSpecialMatch(SpecialCombination sc)
    {
        m_specialMatchesAchieved.Add(sc);
        m_currentMoveData.AddSpecialMatch(sc);
    }

    /// <summary>
    /// Counts the recorded special matches for which ContainsMatchOfTwoOfSameType returns true for
    /// this modification type.
    /// </summary>
    public int GetSpecialMatchesWhereBothAre(PieceModification.ModificationType modificationType)
    {
        return m_specialMatchesAchieved.Where(x => x.ContainsMatchOfTwoOfSameType(modificationType)).Count();
    }

    public int GetSpecialMatchesDuringCurrentMoveWhereBothAre(PieceModification.ModificationType modificationType)
    {
        return m_currentMoveData.GetSpecialMatchesWhereBothAre(modificationType);
    }

    public void ClearBoostData()
    {
        m_boostSessionData.ClearBoostData();
    }

    public void SetPreGameBoostForCurrentAttempt(PieceBiasBoostData selectedBoost)
    {
        m_boostSessionData.SetPreGameBoostForCurrentAttempt(selectedBoost);
    }

    /// <summary>
    /// Same as the overload above but also records the bean and gem cost, which the cost getters
    /// below return.
    /// </summary>
    public void SetPreGameBoostForCurrentAttempt(PieceBiasBoostData selectedBoost, int costInBeans, int costInGems)
    {
        m_boostSessionData.SetPreGameBoostForCurrentAttempt(selectedBoost, costInBeans, costInGems);
    }

    public PieceBiasBoostData GetSelectedPreGameBoost()
    {
        return m_boostSessionData.GetSelectedPreGameBoost();
    }

    public int GetSelectedPreGameBoostCostInBeans()
    {
        return m_boostSessionData.GetSelectedPreGameBoostCostInBeans();
    }

    public int GetSelectedPreGameBoostCostInGems()
    {
        return m_boostSessionData.GetSelectedPreGameBoostCostInGems();
    }

    public BoardTemplate.DropBiasSetupInGame[] GetPiecesWithUpdatedBias()
    {
        return m_boostSessionData.GetPiecesWithUpdatedBias();
    }

    public bool GetIsPieceInRegularDropListForLevel(PieceType pieceType)
    {
        return m_boostSessionData.ContainsPiece(pieceType);
    }

    /// <summary>
    /// Scans the starting layout of the current template and stops at the first space filled with
    /// this piece type. It needs StartNewLevel first.
    /// </summary>
    public bool GetIsPieceOnBoardAtStart(PieceType pieceType)
    {
        bool FoundPieceOnBoard = false;

        foreach (BoardTemplate.SetUpSpace ourspace in m_currentBoardTemplate.m_spaceLayout)
        {
            if (ourspace.m_filledWithPieceREF.Get() == pieceType)
            {
                FoundPieceOnBoard = true;
                break;
            }
        }

        return FoundPieceOnBoard;
    }

    /// <summary>
    /// Considers only spawn rules that have a behaviour reference, and then matches the rule's
    /// piece type. The loop stops at the first match.
    /// </summary>
    public bool GetDoesSpawnRuleExistForPiece(PieceType pieceType)
    {
        bool foundSpawnRule = false;
        foreach (BoardTemplate.SpawnRule spawnRule in m_currentBoardTemplate.m_spawnRules)
        {
            if (spawnRule.m_behaviourREF != null && spawnRule.m_pieceTypeREF.Get() == pieceType)
            {
                foundSpawnRule = true;
                break;
            }
        }
        return foundSpawnRule;
    }

    /// <summary>
    /// Same scan as GetIsPieceOnBoardAtStart, but it compares each space's behaviour modifier
    /// instead of its piece.
    /// </summary>
    public bool GetIsBehaviourModificationOnBoardAtStart(BehaviourModification behaviourModification)
    {
        bool FoundBehaviourModOnBoard = false;

        foreach (BoardTemplate.SetUpSpace ourspace in m_currentBoardTemplate.m_spaceLayout)
        {
            if (ourspace.m_behaviourModifierREF.Get() == behaviourModification)
            {
                FoundBehaviourModOnBoard = true;
                break;
            }
        }

        return FoundBehaviourModOnBoard;
    }

    public bool GetDoesSpawnRuleExistForBehaviourModification(BehaviourModification behaviourModification)
    {
        bool foundSpawnRule = false;
        foreach (BoardTemplate.SpawnRule spawnRule in m_currentBoardTemplate.m_spawnRules)
        {
            if (spawnRule.m_behaviourREF != null && spawnRule.m_behaviourREF.Get() == behaviourModification)
            {
                foundSpawnRule = true;
                break;
            }
        }
        return foundSpawnRule;
    }

    /// <summary>
    /// Returns the net count, which extra moves lower and which can be negative.
    /// </summary>
    public int GetMoveCount()
    {
        return m_triedMoves;
    }

    /// <summary>
    /// Counts every UseTurn in the level, without the extra-move deductions.
    /// </summary>
    public int GetActualMovesUsed()
    {
        return m_actualTriedMoves;
    }

    /// <summary>
    /// After a win, returns the count frozen at the win. Otherwise returns the live net count.
    /// </summary>
    public int GetNumberOfMovesPlayed()
    {
        if (m_didPlayerWinRound)
        {
            return m_numberOfMovesPlayed;
        }

        return m_triedMoves;
    }

    /// <summary>
    /// Raises both the net count and the count of turns actually taken.
    /// </summary>
    public void UseTurn()
    {
        m_triedMoves++;
        m_actualTriedMoves++;
    }

    /// <summary>
    /// Extra moves lower the used count instead of raising a limit. Example: with 10 moves used,
    /// GiveExtraMoves(5) leaves 5.
    /// </summary>
    public void GiveExtraMoves(int amt)
    {
        m_triedMoves -= amt;
    }

    public void AddExtremeMoves(int num)
    {
        m_extremeFeverMoves += num;
    }

    public int GetExtremeMoveCount()
    {
        return m_extremeFeverMoves;
    }

    public void UseExtremeMove()
    {
        m_extremeFeverMoves--;
    }

    public void AddTrickCombo()
    {
        m_trickCombos++;
    }

    public void AddTreatCombo()
    {
        m_treatCombos++;
    }

    public void AddContinueUsed()
    {
        m_numberOfContinuesUsed++;
    }

    public void InvitedFriendsForFreeContinue()
    {
        m_numberOfTimesInvitedFriendsForFreeContinue++;
    }

    public int GetNumberOfContinuesUsed()
    {
        return m_numberOfContinuesUsed;
    }

    public int GetNumberOfTimesInvitedFriendsForFreeContinue()
    {
        return m_numberOfTimesInvitedFriendsForFreeContinue;
    }

    public void AddBoostUsed(BoostType boost, bool wasRecharged)
    {
        m_boostSessionData.AddInGameBoostUsed(boost, wasRecharged);
    }

    public bool GetHasAnyInGameBoostBeenUsed()
    {
        return m_boostSessionData.GetHasAnyInGameBoostBeenUsed();
    }

    public int GetPurchasedBoostsUsedByType(BoostType boost)
    {
        return m_boostSessionData.GetPurchasedBoostsUsedByType(boost);
    }

    public int GetRechargedBoostsUsedByType(BoostType boost)
    {
        return m_boostSessionData.GetRechargedBoostsUsedByType(boost);
    }

    public int GetBoostsUsedByType(BoostType boost)
    {
        return m_boostSessionData.GetBoostsUsedByType(boost);
    }

    /// <summary>
    /// Counts the bomb under its countdown value in both the level totals and the current move.
    /// </summary>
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

        m_currentMoveData.AddBombDefused(countdownValue);
    }

    /// <summary>
    /// Sums across all countdown values.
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
    /// Returns 0 for a countdown value never recorded.
    /// </summary>
    public int GetBombsDefusedWithCountdownOf(int countdown)
    {
        return m_bombsDefusedByTimeOnCountdown.ContainsKey(countdown) ? m_bombsDefusedByTimeOnCountdown[countdown] : 0;
    }

    public int GetTotalBombsDefusedDuringCurrentMove()
    {
        return m_currentMoveData.GetTotalBombsDefused();
    }

    public int GetBombsDefusedWithCountdownOfDuringCurrentMove(int countdown)
    {
        return m_currentMoveData.GetBombsDefusedWithCountdownOf(countdown);
    }

    /// <summary>
    /// Stores the caller's dictionary by reference, so later edits by either side are shared.
    /// </summary>
    public void SetHarvestLeft(Dictionary<String, int> harvestTarget)
    {
        m_harvestLeft = harvestTarget;
    }

    public Dictionary<String, int> GetHarvestLeft()
    {
        return m_harvestLeft;
    }

    public void ComboAchieved(PieceType pieceType)
    {
        if (!m_combosAchievedByPieceTypeName.ContainsKey(pieceType))
        {
            m_combosAchievedByPieceTypeName.Add(pieceType, 1);
        }
        else
        {
            m_combosAchievedByPieceTypeName[pieceType]++;
        }
    }

    /// <summary>
    /// Returns the count of the first piece type whose name matches, unlike the name lookups above
    /// that sum across matches. Returns 0 when none match.
    /// </summary>
    public int GetCombosAchievedForPiece(String pieceTypeName)
    {
        foreach (KeyValuePair<PieceType, int> comboValues in m_combosAchievedByPieceTypeName)
        {
            if (comboValues.Key.name.CompareTo(pieceTypeName) == 0)
            {
                return comboValues.Value;
            }
        }
        return 0;
    }

    public bool GetIsPieceBenefittingFromBoost(PieceType pieceType)
    {
        return m_boostSessionData.GetIsPieceBenefittingFromBoost(pieceType);
    }

    public bool GetDidRoundEndBecauseNoValidMoves()
    {
        return m_noValidMovesAvailable;
    }

    public void SetDidRoundEndBecauseNoValidMoves(bool state)
    {
        m_noValidMovesAvailable = state;
    }

    public bool GetDidRoundEndBecauseBombExploded()
    {
        return m_bombExplodedDuringRound;
    }

    public void SetDidRoundEndBecauseBombExploded(bool state)
    {
        m_bombExplodedDuringRound = state;
    }

    public bool GetDidPlayerWinRound()
    {
        return m_didPlayerWinRound;
    }

    /// <summary>
    /// Passing false does nothing, so the flag can only be turned on between clears.
    /// </summary>
    public void SetHintsUsed(bool state)
    {
        if ( state )
        {
            m_hintsUsedDuringLevel = true;
        }
    }

    public bool GetWereHintsUsedDuringLevel()
    {
        return m_hintsUsedDuringLevel;
    }

    /// <summary>
    /// Rounds the accrued float to the nearest whole number, so 1.5 accrued becomes 2.
    /// </summary>
    public int GetCurrencyEarnedByDestroyingPieces()
    {
        return Mathf.RoundToInt(m_totalCurrencyEarnedByMatching);
    }

    public void AddEventCombo(SpecialComboReaction.ChanceResult rewardType, int quantity)
    {
        // Each distinct reward type and quantity pair gets its own counter. For example, the same
        // type with quantity 3 and quantity 5 gives two keys, ending in "_3" and "_5".
        string key = rewardType.ToString() + "_" + quantity.ToString();
        
        if (!m_eventComboRewards.ContainsKey(key))
        {
            // New keys start at 0 and then take the increment below, so the first occurrence
            // counts as 1.
            m_eventComboRewards.Add(key, 0);
        }
        m_eventComboRewards[key]++;
    }

    /// <summary>
    /// Returns the live dictionary, which ClearLevelData empties.
    /// </summary>
    public Dictionary<string, int> GetEventComboRewards()
    {
        return m_eventComboRewards;
    }
}
