/*
 * Base for each level mode's rules. A rule set receives its RuleData through SetRuleData and
 * answers board events through the abstract handlers. It ends the level through the flow
 * coordinator, winning by a coroutine run on this component and losing by a direct call. The rule
 * data must be set before End or any handler that reads it.
 */
using UnityEngine;

public abstract class GameRules : MonoBehaviour
{
	public enum RuleSelection
	{
		ScoreMoveLimit,
		Endless,
		Harvest,
		Clear,
		Dig,
		OrderedSpecifiedMatches,
		MultiPlayGather,
	}

	[System.Serializable]
	public class RuleData
	{
		[SerializeField]
		public RuleSelection m_ruleSelection;
		[SerializeField]
		public int m_numberOfMoves;
		[SerializeField]
		public int m_requiredScore;
		[SerializeField]
		public int m_twoStarScore;
		[SerializeField]
		public int m_threeStarScore;
		[SerializeField]
		public GatherTarget m_gatherTarget;
		[SerializeField]
		public HarvestTarget[] m_harvestTargets;
		[SerializeField]
		public int m_digTargetDepth;
		
		[System.Serializable]
		public class GatherTarget
		{
			[System.Serializable]
			public class RewardTier
			{
				[SerializeField]
				public int m_target;
				[SerializeField]
				public PlayerReward m_reward = new PlayerReward();
			}
			
			[SerializeField]
			public HarvestableReference[] m_gatherTargetREFs;
			[SerializeField]
			public RewardTier[] m_rewardTiers;
			[System.NonSerialized]
			public int m_teamplayMovesGathered;
		}
		
		[System.Serializable]
		public class HarvestTarget
		{
			[SerializeField]
			public HarvestableReference[] m_harvestableREFs;
			[SerializeField]
			public int m_totalRequired;
		}

		/// <summary>
		/// Adds moves gathered in team play to the base count, for example 20 plus 5 gives 25; with
		/// no gather target only the base counts.
		/// </summary>
		public int GetNumberOfMoves()
		{
			return m_numberOfMoves + (m_gatherTarget != null ? m_gatherTarget.m_teamplayMovesGathered : 0);
		}
	}

	[SerializeField]
	RuleSelection m_activeForRuleType;

	protected RuleData m_ruleData;

	public void SetRuleData( RuleData ruleData )
	{
		m_ruleData = ruleData;
	}

	protected void Lose()
	{
		ZalviZo.Singleton<GameFlowCoordinator>.Instance.LevelLost();
	}

	protected void Win()
	{
		StartCoroutine( ZalviZo.Singleton<GameFlowCoordinator>.Instance.LevelWonCoroutine() );
	}

	public abstract void OnBoardSetUpComplete(GameBoard board);

	public abstract void OnDestroyPiece(ActivePiece pieceType);

	public abstract void OnHarvest(Harvestable harvest, GameBoardSpace gbs, Transform fromTransform);

	public abstract void OnPostMove(GameBoard board);

	public abstract bool OnIsland(PieceType pieceType, int count, GameBoardSpace sourceSpace);

	public abstract void Reset();

	/// <summary>
	/// Spends the remaining turns one by one, running the post-move handler after each, until the
	/// session's move count reaches the base m_numberOfMoves. With 20 moves and 17 used, it loops
	/// three times. Team play moves from GetNumberOfMoves are not counted here.
	/// </summary>
	public void End( GameBoard gb )
	{
		while (!(ZalviZo.Singleton<SessionData>.Instance.GetCurrentLevelSessionData().GetMoveCount() >= m_ruleData.m_numberOfMoves))
		{
			ZalviZo.Singleton<SessionData>.Instance.GetCurrentLevelSessionData().UseTurn();
			OnPostMove(gb);
		}
	}
	public RuleSelection GetRuleType()
	{
		return m_activeForRuleType;
	}
}
