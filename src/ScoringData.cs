/*
 * Maps each score type to the points it gives, from an array set in the editor or by SetScoreData.
 */
using UnityEngine;

public class ScoringData : ScriptableObject
{
	public enum ScoreType
	{
		BaseMatchThree,
		MultipleMatchBonus,
		CascadeBonus,
		CascadeBonusIncrease,
		MatchFour,
		MatchLorT,
		MatchFive,
		StripedDetonationBase,
		StripedDetonationPerGem,
		GlowingDetonationBase,
		GlowingDetonationPerGem,
		OpalDetonationBase,
		OpalDetonationPerGem, 
		StripedStripedBase,
		StripedStripedPerGem,
		StripedGlowingBase, 
		StripedGlowingPerGem, 
		StripedOpalBase,
		StripedOpalPerGem, 
		GlowingGlowingBase,
		GlowingGlowingPerGem, 
		GlowingOpalBase,
		GlowingOpalPerGem,
		OpalOpalBase, 
		OpalOpalPerGem,
		LastHurrahMoveBonus,
		None,
	}
	[System.Serializable]
	public class ScoreData
	{
		[SerializeField]
		public ScoreType m_scoreType;
		[SerializeField]
		public int m_scoreValue;
	}

	[SerializeField]
	ScoreData[] m_scoreData;

	/// <summary>
	/// Scans the whole array, so if a type appears twice the last entry wins. A type with no entry
	/// scores 0.
	/// </summary>
	public int GetScoreFor( ScoreType type )
	{
		int score = 0;
		foreach (ScoreData data in m_scoreData)
		{
			if (data.m_scoreType == type)
			{
				score = data.m_scoreValue;
			}
		}
		return score;
	}

	public void SetScoreData( ScoreData[] data )
	{
		m_scoreData = data;
	}
}
