/*
 * Holds a per-piece modifier that gives a board piece extra rules: health that is worn down by
 * direct or adjacent destruction, a bomb countdown, spreading to neighbouring pieces, and a fixed
 * move or rise each turn. The board calls OnDirectDestroy or OnAdjacentDestroy when the piece or a
 * neighbour is destroyed. Each turn it calls OnPostTurnActivate, then OnPostTurn, and
 * CheckForBombExplosion decides whether the level is lost. Health and the activation flag are
 * mutable state on this object, so every call changes what later calls see. When health reaches
 * zero, the modifier detaches itself from the piece.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class BehaviourModification : Harvestable
{
	[SerializeField]
	int m_health;
	[SerializeField]
	string m_textureName;
	[SerializeField]
	int m_maxGenerationSquares = 4;
	[SerializeField]
	bool m_useTexture;
	[SerializeField]
	bool m_spriteBehind;
	[SerializeField]
	bool m_freeOnDirectDestroy;
	[SerializeField]
	bool m_freeOnAdjacentDestroy;
	[SerializeField]
	bool m_bombCountdown;
	[SerializeField]
	bool m_preventMovementIfHasHealth;
	[SerializeField]
	bool m_preventMatchIfHasHealth;
	[SerializeField]
	bool m_showHealthAsNumber;
	[SerializeField]
	BehaviourModificationReference m_generatesREF;
	[SerializeField]
	GameBoard.Offset[] m_generationOffsets;
	[SerializeField]
	string m_generatePreventTag;
	[SerializeField]
	bool m_blocksFallThrough;
	[SerializeField]
	bool m_preventsFalling;
	[SerializeField]
	bool m_healthFromRange;
	[SerializeField]
	GameObject m_explosionPrefab;
	[SerializeField]
	string m_destroyAudioEvent;
	[SerializeField]
	BoardEffects.EffectType m_destroyEffectType;
	[SerializeField]
	GameBoard.Offset m_movementOffset;
	[SerializeField]
	bool m_riseUp;

	/// <summary>
	/// Set only by OnPostTurnActivate. Bomb ticks, generation, movement and rising all require it.
	/// Movement, rising and an explosion clear it again, so each of those acts at most once per
	/// activation.
	/// </summary>
	bool m_isActivated;

	/// <summary>
	/// Wears down health when the piece itself is destroyed and reports whether any health was
	/// removed. At zero it plays the effect and clears the piece's modification, but the code after
	/// that still runs on this object.
	/// </summary>
	public bool OnDirectDestroy(GameBoard gb, GameBoardSpace gbs)
	{
		Boolean isDestroyed = false;
		if (m_freeOnDirectDestroy && m_health > 0)
		{
			m_health--;
			isDestroyed = true;
			if (m_health <= 0)
			{
				if (!String.IsNullOrEmpty(m_destroyAudioEvent))
				{
					WingroveAudio.WingroveRoot.Instance.PostEvent(m_destroyAudioEvent);
				}
				m_health = 0;
				ZalviZo.Singleton<BoardEffects>.Instance.DoEffect(m_destroyEffectType, gbs.transform, gbs.GetPieceType().m_effectColor);
				gbs.GetActivePiece().SetBehaviourModification(null,null);
			}
		}

		// This block also runs on a direct hit, so with both free flags set one call removes up to
		// two health: health 3 becomes 1.
		if (m_freeOnAdjacentDestroy && m_health > 0)
		{
			m_health--;
			isDestroyed = true;
			if (m_health <= 0)
			{
				m_health = 0;
				ZalviZo.Singleton<BoardEffects>.Instance.DoEffect(m_destroyEffectType,gbs.transform, gbs.GetPieceType().m_effectColor);
				gbs.GetActivePiece().SetBehaviourModification(null,null);
			}
		}

		// Records the tag on the board; OnPostTurn queries the same tag with
		// HasBeenDestroyedThisTurn to skip generation for the rest of the turn.
		if (!String.IsNullOrEmpty(m_generatePreventTag))
		{
			gb.MarkDestroyed(m_generatePreventTag);
		}

		// Reports the health left after any decrement above, for example 2 when a bomb at 3 is hit
		// once, and reports even if neither free branch ran.
		if (m_bombCountdown)
		{
			ZalviZo.Singleton<SessionData>.Instance.GetCurrentLevelSessionData().AddBombDefused(m_health);
		}

		return isDestroyed;
	}

	public int GetHealth()
	{
		return m_health;
	}

	public bool UseTexture()
	{
		return m_useTexture;
	}

	public bool HealthFromRange()
	{
		return m_healthFromRange;
	}

	/// <summary>
	/// Random.Range with ints excludes its upper bound, hence the +1: a range of 2 to 4 yields 2, 3
	/// or 4. The range is ignored unless health is drawn from it.
	/// </summary>
	public void SetRange(BoardTemplate.Range range)
	{
		if (m_healthFromRange)
		{
			m_health = UnityEngine.Random.Range(range.m_min, range.m_max + 1);
		}
	}

	public bool OnAdjacentDestroy(GameBoard gb, GameBoardSpace gbs, GameBoardSpace adjacent)
	{
		Boolean isDestroyed = false;
		// Health only decrements from a positive value here, so checking for exactly zero catches
		// the last hit.
		if (m_freeOnAdjacentDestroy && m_health > 0)
		{
			m_health--;
			isDestroyed = true;
			if (m_health == 0)
			{
				if (!String.IsNullOrEmpty(m_destroyAudioEvent))
				{
					WingroveAudio.WingroveRoot.Instance.PostEvent(m_destroyAudioEvent);
				}
				gbs.GetActivePiece().SetBehaviourModification(null,null);
				ZalviZo.Singleton<BoardEffects>.Instance.DoEffect(m_destroyEffectType,gbs.transform, gbs.GetPieceType().m_effectColor);
			}

		}	

		if (!String.IsNullOrEmpty(m_generatePreventTag))
		{
			gb.MarkDestroyed(m_generatePreventTag);
		}

		return isDestroyed;
	}

	public bool OnPostTurn(GameBoard gb, GameBoardSpace gbs)
	{
		bool shouldResolve = false;

		// The bomb only ticks after activation and while the main part of the round is still
		// running; health is clamped at zero so it never goes negative.
		if (m_bombCountdown && m_isActivated && !ZalviZo.Singleton<GameFlowCoordinator>.Instance.IsMainPartOfRoundOver())
		{
			m_health--;

			if (m_health <= 0)
			{
				m_health = 0;
			}

			ZalviZo.Singleton<BoardEffects>.Instance.DoEffect(BoardEffects.EffectType.BombTickDown, gbs.transform, gbs.GetPieceType().m_effectColor);
		}

		if (m_generatesREF != null)
		{
			// Candidates are pieces at the configured offsets that have no modification yet;
			// offsets giving no space or no piece are skipped.
			if ( m_isActivated && !gb.HasBeenDestroyedThisTurn(m_generatePreventTag))
			{
				List<ActivePiece> possibles = new List<ActivePiece>();
				foreach(GameBoard.Offset offset in m_generationOffsets)
				{
					GameBoardSpace space = gb.Get(gbs.GetX() + offset.m_x, gbs.GetY() + offset.m_y);
					if(space != null && space.GetActivePiece() != null && space.GetActivePiece().GetBehaviourModification() == null)
					{
						possibles.Add( space.GetActivePiece() );
					}
				}
				int num = 0;
				// Picks without repetition: with 6 candidates and a limit of 4, four random
				// neighbours each get a fresh modification from the reference, and with 2
				// candidates only those 2 do.
				while(num < m_maxGenerationSquares && possibles.Count > 0)
				{
					int pick = UnityEngine.Random.Range(0, possibles.Count);
					possibles[pick].SetBehaviourModification( m_generatesREF.Get(), null);
					num++;
					possibles.RemoveAt(pick);
				}
			}
		}

		// A non-zero offset swaps the piece one step each activation, then clears activation so it
		// will not move again until reactivated.
		if (m_movementOffset.m_x != 0 || m_movementOffset.m_y != 0)
		{
			if (m_isActivated)
			{
				gb.Swap( gbs.GetX(), gbs.GetY(), gbs.GetX() + m_movementOffset.m_x, gbs.GetY() + m_movementOffset.m_y, false, false, true, true, false);
				m_isActivated = false;
				shouldResolve = true;
			}
		}

		if (m_riseUp)
		{
			if (m_isActivated)
			{
				// Activation is cleared even when there is no space to rise into, so a blocked
				// piece waits for the next activation.
				GameBoardSpace movingFromSpace = gb.GetFallFromSpace(gbs.GetX(), gbs.GetY(), true, false);

				if (movingFromSpace != null)
				{
					gbs.GetActivePiece().Climb();
					gb.Swap( gbs.GetX(), gbs.GetY(), movingFromSpace.GetX(), movingFromSpace.GetY(), false, false, true, true, false);
					shouldResolve = true;
				}
				m_isActivated = false;
			}
		}

		return shouldResolve;
	}

	/// <summary>
	/// Explodes only a bomb that has been activated and has no health left. After the round's main
	/// part, it explodes only when forced. It ends the level as a loss and clears activation, so it
	/// cannot fire twice.
	/// </summary>
	public void CheckForBombExplosion(GameBoard gb, GameBoardSpace gbs, bool forceExplodeEvenIfRoundEnded)
	{
		if (m_bombCountdown && m_isActivated)
		{
			if(forceExplodeEvenIfRoundEnded || !ZalviZo.Singleton<GameFlowCoordinator>.Instance.IsMainPartOfRoundOver())
			{
				if (m_health <= 0)
				{
					// Explode!!!

					ZalviZo.Singleton<BoardEffects>.Instance.DoEffect(BoardEffects.EffectType.BombExplode, gbs.transform, gbs.GetPieceType().m_effectColor);
					WingroveAudio.WingroveRoot.Instance.PostEvent("BOMBEXPLODE");

					gb.LoseDueToBombExplosion();
					m_isActivated = false;
				}
			}
		}
	}

	/// <summary>
	/// Uses the same test as CheckForBombExplosion, but without the round-over check.
	/// </summary>
	public bool GetIsBombDueToExplodeThisTurn()
	{
		return (m_bombCountdown && m_isActivated && m_health <= 0);
	}

	public void OnPostTurnActivate(GameBoard gb, GameBoardSpace gbs)
	{
		m_isActivated = true;
	}

	/// <summary>
	/// Returns the configured flag alone; current health is not consulted.
	/// </summary>
	public bool PreventUserMovement()
	{
		if (m_preventMovementIfHasHealth )
		{
			return true;
		}
		return false;
	}

	public bool PreventMatch()
	{
		if (m_preventMatchIfHasHealth)
		{
			return true;
		}
		return false;
	}

	public override string GetTextureName()
	{
		return m_textureName;
	}

	public bool IsSpriteBehind()
	{
		return m_spriteBehind;
	}

	/// <summary>
	/// An empty string means no health number is shown.
	/// </summary>
	public string GetMessage()
	{
		if (m_showHealthAsNumber)
		{
			return m_health.ToString();
		}
		return string.Empty;
	}

	public bool BlocksFallThrough()
	{
		return m_blocksFallThrough;
	}

	public bool PreventsFalling()
	{
		return m_preventsFalling;
	}

	public string GetDestroyAudioEvent()
	{
		return m_destroyAudioEvent;
	}
}
