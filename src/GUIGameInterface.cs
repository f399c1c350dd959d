/*
 * Gives GUI code one place to read level progress. It combines the selected level's rule data, the
 * session's score and move count, and the live harvest, clear, ordered-harvest and dig rule
 * components. GetLevelProgressPercentage picks the right progress and target measure for the
 * level's rule type and turns them into a 0 to 100 value.
 */
using UnityEngine;
using ZalviZo;

public class GUIGameInterface : Singleton<GUIGameInterface>
{
	[SerializeField]
	private GameBoard m_gameBoard;
	[SerializeField]
	private GameRuleHarvest m_harvestGameMode;
	[SerializeField]
	private GameRuleClear m_clearGameMode;
	[SerializeField]
	private GameRuleOrderedExactHarvest m_orderedHarvest;
	[SerializeField]
	private Digger m_digger;

	// Difficulty related
	public int GetCurrentScore()
	{
		return Singleton<SessionData>.Instance.GetCurrentLevelSessionData().GetScore();
	}

	public int GetTargetScore()
	{
		return Singleton<SelectedLevel>.Instance.Get().GetBoard().m_ruleData.m_requiredScore;
	}

	public int GetMovesRemaining()
	{
		// The move count is not clamped, so the result goes negative if more moves were made than
		// the limit.
		return Singleton<SelectedLevel>.Instance.Get().GetBoard().m_ruleData.GetNumberOfMoves()
			- Singleton<SessionData>.Instance.GetCurrentLevelSessionData().GetMoveCount();
	}

	public int GetDigTarget()
	{
		return Singleton<SelectedLevel>.Instance.Get().GetBoard().m_ruleData.m_digTargetDepth;
	}

	public int GetDigDepth()
	{
		return m_digger.GetDepth();
	}

	// Harvest Related
	public GameRuleHarvest.HarvestTargetTracker GetTrackerForHarvestable(Harvestable h)
	{
		return m_harvestGameMode.GetTrackerForHarvestable(h);
	}

	// Clear (total pieces) related
	public int GetTargetPiecesToClear()
	{
		return m_clearGameMode.GetTargetPiecesToClear();
	}

	public int GetNumberOfUnclearedPieces()
	{
		return m_clearGameMode.GetNumberOfUnclearedPieces();
	}

	// Order Related
	public int GetOrderTarget()
	{
		return Singleton<SelectedLevel>.Instance.Get().GetBoard().m_ruleData.m_harvestTargets.Length;
	}

	public int GetOrderProgress()
	{
		return m_orderedHarvest.GetCurrentProgress();
	}

	/// <summary>
	/// This reads the same required score as GetTargetScore.
	/// </summary>
	public int GetOneStarScore()
	{
		return Singleton<SelectedLevel>.Instance.Get().GetBoard().m_ruleData.m_requiredScore;
	}

	public int GetTwoStarScore()
	{
		return Singleton<SelectedLevel>.Instance.Get().GetBoard().m_ruleData.m_twoStarScore;
	}

	public int GetThreeStarScore()
	{
		return Singleton<SelectedLevel>.Instance.Get().GetBoard().m_ruleData.m_threeStarScore;
	}

	public float GetLevelProgressPercentage()
	{
		float target = 0;
		float current = 0;

		GameRules.RuleSelection gameRuleSelection = Singleton<SelectedLevel>.Instance.Get().GetBoard().m_ruleData.m_ruleSelection;

		switch (gameRuleSelection)
			{
			case GameRules.RuleSelection.ScoreMoveLimit:
				target = GetTargetScore();
				current = GetCurrentScore();
				break;
			case GameRules.RuleSelection.Harvest:
				{
					GameRules.RuleData rules = Singleton<SelectedLevel>.Instance.Get().GetBoard().m_ruleData;

					// Each harvest target is tracked through only its first harvestable reference.
					// For example, targets of 10 and 20 with 4 and 6 harvested give 10/30, about
					// 33%.
					foreach(GameRules.RuleData.HarvestTarget target_it in rules.m_harvestTargets)
					{
						var tracker = m_harvestGameMode.GetTrackerForHarvestable((Harvestable)target_it.m_harvestableREFs[0]);

						target += tracker.Target;
						current += tracker.TotalHarvested;
					}
				}
				break;
			case GameRules.RuleSelection.OrderedSpecifiedMatches:
				target = GetOrderTarget();
				current = GetOrderProgress();
				break;
			case GameRules.RuleSelection.Clear:
				target = GetTargetPiecesToClear();
				// Progress is the number of pieces already cleared. For example, a target of 40
				// with 10 uncleared gives 30/40, which is 75%.
				current = target - GetNumberOfUnclearedPieces();
				break;
			case GameRules.RuleSelection.Dig:
				target = GetDigTarget();
				current = GetDigDepth();
				break;
			}

		// Any rule not listed leaves both values at 0, and 0/0 gives NaN, which becomes 0. A zero
		// target with some progress gives Infinity, which the clamp limits to 100.
		float out_PercComplete = (current / target)*100;
		if (float.IsNaN(out_PercComplete))
			out_PercComplete = 0;
		out_PercComplete = Mathf.Clamp(out_PercComplete, 0, 100);

		return out_PercComplete;
	}
}
