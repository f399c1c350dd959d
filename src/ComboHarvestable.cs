/*
 * Defines a combo step that a matching piece triggers. It has an icon, a result kind and a
 * strength value. The strength switches to the super value once the named permanent upgrade has
 * been bought. The piece match and the upgrade lookup are both resolved at call time, not cached.
 */
using UnityEngine;

public class ComboHarvestable : Harvestable
{
	public enum ComboResultType
	{
		AddMoves,
		AddPoints,
		AddSpecials,
		RemoveBlockers,
		AddBeans,
		AddExtremeMoves,
		SpecialEventCombo,
	}

	[SerializeField]
	private PieceTypeReference m_pieceType;
	[SerializeField]
	private string m_textureName;
	[SerializeField]
	private string m_superComboUpgradeName;
	[SerializeField]
	private string m_resultIconName;
	[SerializeField]
	private int m_regularComboEffectiveness;
	[SerializeField]
	private int m_superComboEffectiveness;
	[SerializeField]
	private ComboResultType m_resultType;

    [SerializeField]
    protected BoardEffects.EffectColor m_effectColor;

	public string GetIconSprite()
	{
		return m_resultIconName;
	}

	public ComboResultType GetResultType()
	{
		return m_resultType;
	}

	/// <summary>
	/// Calls Matches on the configured piece with the candidate as argument, so the configured
	/// piece's own does-not-match setting decides the result.
	/// </summary>
	public bool CheckValidForComboStep( PieceType pt )
	{
		return m_pieceType.Get().Matches( pt );
	}

	public PieceType GetPieceForComboStep()
	{
		return m_pieceType.Get();
	}

	public override string GetTextureName()
	{
		return m_textureName;
	}

	/// <summary>
	/// An empty upgrade name short-circuits to false before the save data is queried, so such
	/// combos are never super.
	/// </summary>
	public bool IsSuperCombo()
	{
		return (!string.IsNullOrEmpty (m_superComboUpgradeName) && ZalviZo.Singleton<SaveData>.Instance.BoostModel.GetHasPurchasedPermanentUpgrade(m_superComboUpgradeName));
	}

	public int GetEffectiveness()
	{
		if (IsSuperCombo())
		{
			return m_superComboEffectiveness;
		}
		return m_regularComboEffectiveness;
	}

    public BoardEffects.EffectColor GetEffectColor()
    {
        return m_effectColor;
    }
}
