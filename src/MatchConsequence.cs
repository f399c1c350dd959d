/*
 * Describes what a match of a given size produces: a piece, a vertical or horizontal modification,
 * a score type, a sound and an effect.
 */
using UnityEngine;

public class MatchConsequence : ScriptableObject
{
	[SerializeField]
	int m_numInCombo;
	[SerializeField]
    bool m_mustBeLine;
	[SerializeField]
	PieceTypeReference m_consequencePieceREF;
	[SerializeField]
	PieceModificationReference m_consequenceModificationVerticalREF;
	[SerializeField]
	PieceModificationReference m_consequenceModificationHorizontalREF;
	[SerializeField]
	ScoringData.ScoreType m_scoreGiven;
	[SerializeField]
	string m_consequenceSFX;
	[SerializeField]
	BoardEffects.EffectType m_effectTypeVertical;
	[SerializeField]
	BoardEffects.EffectType m_effectTypeHorizontal;

	/// <summary>
	/// The total must reach the threshold; line-only consequences also need that many in one line.
	/// With a threshold of 4, an L of 5 with 3 in line passes unless m_mustBeLine is set.
	/// </summary>
	public bool Matches(int num, int numInLine)
	{
		if (num >= m_numInCombo)
		{
			if(m_mustBeLine && numInLine < m_numInCombo)
			{
				return false;
			}
			return true;
		}
		return false;
	}

	public PieceType GetConsequencePiece()
	{
		return m_consequencePieceREF.Get();
	}

	public PieceModification GetConsequenceModification(bool vertical)
	{
		if (vertical)
		{
			return m_consequenceModificationVerticalREF.Get();
		}
		return m_consequenceModificationHorizontalREF.Get();
	}

	public ScoringData.ScoreType GetScoreType()
	{
		return m_scoreGiven;
	}

	public string GetConsequenceSFX()
	{
		return m_consequenceSFX;
	}

	public BoardEffects.EffectType GetEffectType(bool vertical)
	{
		return vertical ? m_effectTypeVertical : m_effectTypeHorizontal;
	}
}
