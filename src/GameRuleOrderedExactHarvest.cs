/*
 * Ordered harvest rules: the rule data's harvest targets must be completed one at a time in order,
 * each by a single island of enough pieces. m_currentProgress indexes the next target. OnIsland
 * advances it by at most one per call and marks that target's counter. OnPostMove wins when all
 * targets are done within the move limit, or loses at the limit.
 */
using System.Collections.Generic;
using ZalviZo;
using WingroveAudio;
public class GameRuleOrderedExactHarvest : GameRules
{
    private int m_currentProgress;
    
    /// <summary>
    /// Created only in Reset, so Reset must run before GetCounterFor is used.
    /// </summary>
    private List<SmartCounter> m_counters;

    public override void Reset()
    {
        this.m_currentProgress = 0;
        this.m_counters = new List<SmartCounter>();
    }

    public override void OnBoardSetUpComplete(GameBoard board)
    {
    }

    public override void OnDestroyPiece(ActivePiece piece)
    {
    }

    public override void OnHarvest(Harvestable harvest, GameBoardSpace gbs, UnityEngine.Transform fromTransform)
    {
    }

    public override bool OnIsland(PieceType islandType, int count, GameBoardSpace sourceSpace)
    {
        bool foundMatch = false;
        if (!Singleton<GameFlowCoordinator>.Instance.IsMainPartOfRoundOver() && this.m_currentProgress < this.m_ruleData.m_harvestTargets.Length)
        {
            // Only the current target is checked; later targets can't be completed early.
            GameRules.RuleData.HarvestTarget harvestTarget = this.m_ruleData.m_harvestTargets[this.m_currentProgress];
            bool containsType = false;
            bool containsEmpty = false;
            HarvestableReference[] harvestableREFs = harvestTarget.m_harvestableREFs;
            for (int i = 0; i < harvestableREFs.Length; i++)
            {
                HarvestableReference harvestableReference = harvestableREFs[i];
                // A null or empty reference makes this target accept any piece type.
                if (harvestableReference == null || harvestableReference.Get() == null)
                {
                    containsEmpty = true;
                }
                else
                {
                    if (harvestableReference != null && harvestableReference.Get() == islandType)
                    {
                        containsType = true;
                    }
                }
            }
            // Example: a target needing 4 with references [Red]; an island of 5 Red matches, while
            // an island of 5 Blue matches only if the target has no references or an empty one.
            if (containsType && count >= harvestTarget.m_totalRequired)
            {
                // Sets that target's counter to 1 with an effect from the island's source space,
                // which must therefore be non-null.
                this.GetCounterFor(this.m_currentProgress).Set(1, 1, false, sourceSpace.transform, islandType.m_effectColor);
                this.m_currentProgress++;
                foundMatch = true;
            }
            else
            {
                if (harvestTarget.m_harvestableREFs.Length == 0 || containsEmpty)
                {
                    if (count >= harvestTarget.m_totalRequired)
                    {
                        this.GetCounterFor(this.m_currentProgress).Set(1, 1, false, sourceSpace.transform, islandType.m_effectColor);
                        this.m_currentProgress++;
                        foundMatch = true;
                    }
                }
            }
        }
        return foundMatch;
    }

    public override void OnPostMove(GameBoard board)
    {
        bool isOrderComplete = false;
        if (this.m_currentProgress == this.m_ruleData.m_harvestTargets.Length)
        {
            isOrderComplete = true;
        }
        if (isOrderComplete && Singleton<SessionData>.Instance.GetCurrentLevelSessionData().GetMoveCount() <= this.m_ruleData.m_numberOfMoves)
        {
            this.Win();
        }
        else
        {
            if (Singleton<SessionData>.Instance.GetCurrentLevelSessionData().GetMoveCount() >= this.m_ruleData.m_numberOfMoves)
            {
                this.Lose();
            }
        }
    }


    public int GetCurrentProgress()
    {
        return this.m_currentProgress;
    }

    public SmartCounter GetCounterFor(int index)
    {
        // Grows the list with new counters until index is valid, so counters are created lazily in
        // index order.
        while (index >= this.m_counters.Count)
        {
            this.m_counters.Add(new SmartCounter());
        }
        return this.m_counters[index];
    }
}
