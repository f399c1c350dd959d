/*
 * Holds the configured rules for one kind of piece. It covers matching, movement, dropping, health
 * and invincibility, forced modifications, and what a match creates, plus its textures, sounds and
 * effects. The getters return the configured fields or resolve the references when called. Matches
 * and GetTextureName are the two methods that compute a result.
 */
using UnityEngine;

public class PieceType : Harvestable
{
	[SerializeField]
	string m_textureName;
	[SerializeField]
	string[] m_damageTextureNames;
	[SerializeField]
	bool m_matchesAll;
	[SerializeField]
	bool m_doesNotMatch;
	[SerializeField]
	bool m_userMoveable;
	[SerializeField]
	bool m_doesDrop;
	[SerializeField]
	int m_health;
	[SerializeField]
	bool m_chameleon;
	[SerializeField]
	bool m_invincible;
	[SerializeField]
	bool m_semiInvincible;
	[SerializeField]
	bool m_doNotCopyByChameleon;
	[SerializeField]
	bool m_dropOffBoard;
	[SerializeField]
	bool m_riseOffBoard;
	[SerializeField]
	BehaviourModificationReference m_alwaysHaveModificationREF;
	[SerializeField]
	PieceModificationReference m_alwaysSpecialREF;
	[SerializeField]
	bool m_blockFallthrough;
	[SerializeField]
	bool m_dontPlace;
	[SerializeField]
	PieceTypeReference m_matchCreatesREF;
	[SerializeField]
	BoardEffects.EffectType m_matchCreatesEffect;
    [SerializeField]
    bool m_instantlyDestroysItself;
    [SerializeField]
    private string m_landAudioEvent;
    [SerializeField]
    private string m_moveAudioEvent;
    [SerializeField]
    string m_destroyAudioEvent;
    [SerializeField]
    string m_damageAudioEvent;
    [SerializeField]
    string m_changePieceAudioEvent;
    [SerializeField]
    public BoardEffects.EffectColor m_effectColor;
    [SerializeField]
    public BoardEffects.EffectType m_damageEffect;

    /// <summary>
    /// A health of -1, or no damage textures, gives the base texture. Otherwise health indexes the
    /// damage list, with negatives clamped to 0, so health 2 picks entry 2.
    /// </summary>
    public string GetTextureName(int health)
	{
		if (m_damageTextureNames == null || m_damageTextureNames.Length == 0 || health == -1)
		{
			return m_textureName;
		}
		return m_damageTextureNames[Mathf.Max(health, 0)];
	}

	public override string GetTextureName()
	{
		return m_textureName;
	}

	/// <summary>
	/// The does-not-match check runs first, so it beats a match-all on this piece. The other
	/// piece's does-not-match is never read here. A match-all on either side matches; otherwise
	/// only the same asset instance matches.
	/// </summary>
	public bool Matches( PieceType other )
	{
		if (m_doesNotMatch)
		{
			return false;
		}

		if (m_matchesAll || other.m_matchesAll)
		{
			return true;
		}

		if (other == this)
		{
			return true;
		}
		return false;
	}

	public bool IsDontPlacePiece()
	{
		return m_dontPlace;
	}

	public bool IsUserMoveable()
	{
		return m_userMoveable;
	}

	public bool DoesDrop()
	{
		return m_doesDrop;
	}

	public int GetHealth()
	{
		return m_health;
	}

	public bool IsChameleon()
	{
		return m_chameleon;
	}

	public bool IsInvincible()
	{
		return m_invincible;
	}

	public bool IsSemiInvincible()
	{
		return m_semiInvincible;
	}

	public bool IsNotCopiedByChamelon()
	{
		return m_doNotCopyByChameleon;
	}

	/// <summary>
	/// Opposite of the does-not-match flag, independent of match-all.
	/// </summary>
	public bool Matchable()
	{
		return !m_doesNotMatch;
	}

	public bool DropsOffBoard()
	{
		return m_dropOffBoard;
	}

	public bool RisesOffBoard()
	{
		return m_riseOffBoard;
	}

	public BehaviourModification GetForcedModifyType()
	{
		return m_alwaysHaveModificationREF;
	}

	public PieceModification GetForcedSpecialType()
	{
		return m_alwaysSpecialREF.Get();
	}

	public bool BlocksFallThrough()
	{
		return m_blockFallthrough;
	}

	public PieceType GetPieceCreatedFromMatch()
	{
		return m_matchCreatesREF.Get();
	}

	public BoardEffects.EffectType GetPieceCreatedFX()
	{
		return m_matchCreatesEffect;
	}

	public bool InstantlyDestroysItself()
	{
		return m_instantlyDestroysItself;
	}

    public string GetLandAudioEvent()
    {
        return m_landAudioEvent;
    }

    public string GetMoveAudioEvent()
    {
        return m_moveAudioEvent;
    }

    public string GetDestroyAudioEvent()
    {
        return m_destroyAudioEvent;
    }

    public string GetDamageAudioEvent()
    {
        return m_damageAudioEvent;
    }

    public string GetChangePieceAudioEvent()
    {
        return m_changePieceAudioEvent;
    }

    public BoardEffects.EffectType GetDamageEffect()
    {
        return m_damageEffect;
    }
}
