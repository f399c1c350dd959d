/*
 * Harvest-mode rules: each harvest target in the rule data gets one HarvestTargetTracker, which
 * counts matching harvests up to the required total and drives a SmartCounter showing what
 * remains. Board setup rebuilds the trackers, and each harvest is offered to all of them. The
 * remaining counts are pushed to the level's session data after both. After each move the level is
 * won when every tracker has reached its target within the move limit, and lost once the limit is
 * reached otherwise.
 */
using System.Collections;
using System.Collections.Generic;
using ZalviZo;
using UnityEngine;
using WingroveAudio;

public class GameRuleHarvest : GameRules
{
    /// <summary>
    /// Tracks progress toward one harvest target; a harvest matches when its name equals the name
    /// of any of the target's references.
    /// </summary>
    public class HarvestTargetTracker
    {
        private HarvestableReference[] m_harvestables;

        public HarvestTargetTracker(GameRules.RuleData.HarvestTarget ht)
        {
            this.m_harvestables = ht.m_harvestableREFs;
            this.Target = ht.m_totalRequired;
            this.SmartCounter = new SmartCounter(this.Target);
        }

        public int Target { get; private set; }

        public int TotalHarvested { get; private set; }

        public SmartCounter SmartCounter { get; private set;}

        /// <summary>
        /// Uses the first reference's name, so the target needs at least one reference.
        /// </summary>
        public string GetIdentifier()
        {
            return this.m_harvestables[0].GetName();
        }

        public int GetRemaining()
        {
            return Target - TotalHarvested;
        }

        /// <summary>
        /// Equality is enough because OnHarvest clamps TotalHarvested at Target.
        /// </summary>
        public bool HasReachedTarget()
        {
            return this.Target == this.TotalHarvested;
        }

        public bool IsTargetForHarvestable(Harvestable harvestType)
        {
            bool isTarget = false;
            HarvestableReference[] array = this.m_harvestables;
            for (int i = 0; i < array.Length; i++)
            {
                HarvestableReference item = array[i];
                isTarget |= (harvestType.name == item.GetName());
            }
            return isTarget;
        }

        public void OnHarvest(Harvestable harvest, GameBoardSpace gbs, Transform fromTransform)
        {
            if (this.IsTargetForHarvestable(harvest))
            {
                // Clamped so extra harvests after the target is met leave the total, and the
                // remaining count, unchanged.
                this.TotalHarvested = Mathf.Min(this.TotalHarvested + 1, this.Target);

                BoardEffects.EffectColor effectColor = BoardEffects.EffectColor.None;
                if (harvest is PieceType)
                {
                    effectColor = (harvest as PieceType).m_effectColor;
                }
                else if (harvest is ComboHarvestable)
                {
                    effectColor = ((ComboHarvestable)harvest).GetEffectColor();
                }

                // Change to show on the counter: if it displays 5 and 4 now remain, amountUpdated
                // is -1.
                int amountUpdated = GetRemaining() - SmartCounter.Get();

                // The effect starts at the board space when there is one, otherwise at the
                // transform the caller passed.
                SmartCounter.Set(GetRemaining(), amountUpdated, false, gbs == null ? fromTransform : gbs.transform, effectColor);
            }
        }
    }

    private List<GameRuleHarvest.HarvestTargetTracker> m_targetTrackers = new List<GameRuleHarvest.HarvestTargetTracker>();

    public override void Reset()
    {
        this.m_targetTrackers.Clear();
    }

    public override void OnBoardSetUpComplete(GameBoard board)
    {
        this.m_targetTrackers.Clear();
        foreach (GameRules.RuleData.HarvestTarget current in this.m_ruleData.m_harvestTargets)
        {
            this.m_targetTrackers.Add(new GameRuleHarvest.HarvestTargetTracker(current));
        }
        this.UpdateSessionData();
    }

    public override void OnDestroyPiece(ActivePiece piece)
    {
    }

    public override bool OnIsland(PieceType pieceType, int count, GameBoardSpace sourceSpace)
    {
        return false;
    }

    public override void OnHarvest(Harvestable harvest, GameBoardSpace gbs, Transform fromTransform)
    {
        // Harvests after the main part of the round is over no longer count.
        if (Singleton<GameFlowCoordinator>.Instance.IsMainPartOfRoundOver())
        {
            return;
        }
        IEnumerator<GameRuleHarvest.HarvestTargetTracker> enumerator = this.m_targetTrackers.GetEnumerator();
        // Every tracker sees the harvest, so one harvest can advance several targets that list it.
        while (enumerator.MoveNext())
        {
            GameRuleHarvest.HarvestTargetTracker current = enumerator.Current;
            current.OnHarvest(harvest, gbs, fromTransform);
        }
        this.UpdateSessionData();
    }

    public override void OnPostMove(GameBoard board)
    {
        // Starts true, so a level with no harvest targets is won on the first move within the
        // limit.
        bool allReachedTargets = true;
        foreach (GameRuleHarvest.HarvestTargetTracker current in this.m_targetTrackers)
        {
            allReachedTargets &= current.HasReachedTarget();
        }
        if (allReachedTargets && Singleton<SessionData>.Instance.GetCurrentLevelSessionData().GetMoveCount() <= this.m_ruleData.m_numberOfMoves)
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

    public GameRuleHarvest.HarvestTargetTracker GetTrackerForHarvestable(Harvestable h)
    {
        // Returns the first tracker that accepts the harvestable, or null if none does.
        return m_targetTrackers.Find((GameRuleHarvest.HarvestTargetTracker htt)=>
        {
            return htt.IsTargetForHarvestable(h);
        });
    }

    private void UpdateSessionData()
    {
        // Keyed by each tracker's identifier; Dictionary.Add throws if two trackers share one.
        Dictionary<string, int> dictionary = new Dictionary<string, int>();
        foreach (HarvestTargetTracker current in this.m_targetTrackers)
        {
            dictionary.Add(current.GetIdentifier(), current.GetRemaining());
        }
        Singleton<SessionData>.Instance.GetCurrentLevelSessionData().SetHarvestLeft(dictionary);
    }
}
