/*
 * Describes a special piece modification, striped, glowing or opal, with its texture and how
 * destroying it plays out. DestroySettings bundles the pattern, width, score types, delay, sounds
 * and effect for that destruction.
 */
using UnityEngine;

public class PieceModification : Harvestable
{
	public enum ModificationType
	{
		StripedHorizontal,
		StripedVertical,
		Glowing,
		Opal,
	}
	/// <summary>
	/// Inline serializable settings; the modification hands out this same object from
	/// GetDestroySettings rather than a copy.
	/// </summary>
	[System.Serializable]
	public class DestroySettings
	{
		[SerializeField]
		public DamagePatterns.DestroyStyle m_destroyStyle;
		[SerializeField]
		public int m_width;
		[SerializeField]
		public ScoringData.ScoreType m_scoreType;
		[SerializeField]
		public ScoringData.ScoreType m_scoreTypeBase;
		[SerializeField]
		public float m_delay;
		[SerializeField]
		public string m_destroyAudioEvent;
		[SerializeField]
		public string m_destroyPatternAudioEvent;
		[SerializeField]
		public string m_postPatternDestroyAudioEvent;
		[SerializeField]
		public BoardEffects.EffectType m_effectType;
	}

	[SerializeField]
	string m_textureName;
    [SerializeField]
    ModificationType m_modificationType;
	[SerializeField]
	DestroySettings m_destroySettings;

	public DestroySettings GetDestroySettings()
	{
		return m_destroySettings;
	}

	public override string GetTextureName()
	{
		return m_textureName;
	}

    public ModificationType GetModificationType()
    {
        return m_modificationType;
    }
}
