/*
 * Tracks runs of same-type matches that fill a cauldron and fire a combo. AddToCombo picks which
 * of two matched pieces counts and breaks the current run on a plain locked piece. UpdateCombo
 * extends or starts the run, and ComboUpdated mirrors it onto the cauldron display and audio. When
 * the run reaches m_maxCombo, ComboFinished starts a coroutine that plays every reaction with the
 * matching result type, then the rules' harvest. Lock and Unlock count payoffs in progress so that
 * IsRunning can report them.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using ZalviZo;

public class ComboTracker : MonoBehaviour
{
	[SerializeField]
	private ComboHarvestableReference[] m_validCombosREF;
	
	[SerializeField]
	private ComboReaction[] m_reactionTypes;
	
	[SerializeField]
	private ComboCauldronCharacter m_comboCauldron;
	
	[SerializeField]
	private GameRuleSelection m_ruleSelection;
	
	private int m_runningCombos = 0;
	
	[SerializeField]
	private int m_maxCombo = 2;
	
	[SerializeField]
	private float m_comboPreWaitTime = 0.8f;
	
	private CurrentCombo m_currentCombo = new CurrentCombo();
	
	public event Action ComboTearDown;
	
	public class CurrentCombo
	{
		public ComboHarvestable m_comboType;
		
		public int m_amt;
		
		public void Reset()
		{
			m_comboType = null;
			m_amt = 0;
		}
	}
	
	/// <summary>
	/// Set once the empty sound plays, so repeated empty updates stay silent until a fill or burst
	/// clears it.
	/// </summary>
	private bool m_lvl0SFXPlayedLast = false;
	
	private void ComboUpdated()
	{
		if(IsAnyComboUnlocked() && m_comboCauldron != null)
		{
			if(m_currentCombo.m_comboType != null)
			{
				m_comboCauldron.SetIconSprite(m_currentCombo.m_comboType.GetIconSprite());
				
				if(m_currentCombo.m_comboType.IsSuperCombo())
				{
					m_comboCauldron.SetSprites(m_currentCombo.m_comboType.GetPieceForComboStep().m_effectColor);
				}
				
				// The fill level is one above the amount. A new run shows 1, a run at amount 1
				// shows 2, and DoComboProcesses shows 3 for the burst.
				m_comboCauldron.SetFillLevel(m_currentCombo.m_amt + 1, m_currentCombo.m_comboType.GetPieceForComboStep().m_effectColor);
				
				if(m_currentCombo.m_amt == 1)
				{
					WingroveAudio.WingroveRoot.Instance.PostEvent("CAULDRONFILL");
						
					m_lvl0SFXPlayedLast = false;
				}
			}
			else
			{
				if(!m_lvl0SFXPlayedLast)
				{
					WingroveAudio.WingroveRoot.Instance.PostEvent("CAULDRONEMPTY");
					
					m_lvl0SFXPlayedLast = true;
				}
			
				m_comboCauldron.SetFillLevel(0, BoardEffects.EffectColor.None);
				m_comboCauldron.SetSpritesDefault();
			}
		}
	}
	
	private void ComboFinished()
	{
		if(IsAnyComboUnlocked())
		{
			// The combo goes into the coroutine as an argument, so UpdateCombo's Reset right after
			// this call does not change the payoff.
			ComboHarvestable comboCompleted = m_currentCombo.m_comboType;

			WingroveAudio.WingroveRoot.Instance.PostEvent("CAULDRONBURST");
					
			m_lvl0SFXPlayedLast = false;
				
			StartCoroutine(DoComboProcesses(comboCompleted));
		}
	}
	
	private IEnumerator DoComboProcesses(ComboHarvestable comboCompleted)
	{		
		Lock();

		m_comboCauldron.SetIconSprite(comboCompleted.GetIconSprite());
		m_comboCauldron.SetFillLevel(3, comboCompleted.GetPieceForComboStep().m_effectColor);
			
		yield return new WaitForSeconds(m_comboPreWaitTime);
		
		// Each matching reaction runs to completion before the next one starts, in array order.
		// Several reactions may share a result type, and all of them run.
		foreach(ComboReaction cr in m_reactionTypes)
		{
			if(cr.GetResultType() == comboCompleted.GetResultType())
			{
				yield return StartCoroutine(cr.DoCombo(comboCompleted, m_comboCauldron.GetBoltEffectSource()));
			}
		}
		
		// The harvest runs only after every reaction has finished.
		m_ruleSelection.GetCurrentRules().OnHarvest(comboCompleted, null, m_comboCauldron.GetBoltEffectSource());
		
		Unlock();
	}
	
	public void Clear()
	{
		// A new instance is used instead of Reset, so objects returned earlier by GetCombo keep
		// their old values.
		m_currentCombo = new CurrentCombo();
		
		m_comboCauldron.SetFillLevel(-1, BoardEffects.EffectColor.None);
		
		m_lvl0SFXPlayedLast = false;
		
		m_runningCombos = 0;
		
		if(ComboTearDown != null)
		{
			ComboTearDown();
		}
	
		// The cauldron is shown only once the current level unlocks some combo.
		if(IsAnyComboUnlocked() != m_comboCauldron.gameObject.activeSelf)
		{
			m_comboCauldron.gameObject.SetActive(IsAnyComboUnlocked());
		}
	}
	
	public bool IsRunning()
	{
		return m_runningCombos != 0;
	}
	
	public void Lock()
	{
		m_runningCombos++;
	}
	
	public void Unlock()
	{
		m_runningCombos--;
		
		// An Unlock without a matching Lock cannot drive the count negative.
		if(m_runningCombos < 0)
		{
			m_runningCombos = 0;
		}
	}
	
	private ComboHarvestable FindComboForPieceType(PieceType pt)
	{
		foreach(ComboHarvestableReference validCombo in m_validCombosREF)
		{
			// The first reference in array order that accepts the piece wins. If none accepts it,
			// null is returned and no run starts.
			if(validCombo.Get().CheckValidForComboStep(pt))
			{
				return (ComboHarvestable)validCombo;
			}
		}
		
		return null;
	}
	
	private PieceType CurrentComboPieceType()
	{
		if(m_currentCombo == null || m_currentCombo.m_comboType == null)
		{
			return null;
		}
		
		return m_currentCombo.m_comboType.GetPieceForComboStep();
	}
	
	private void FinishExistingCombos(PieceType comboPiece)
	{
		// A null argument breaks any run, because AddToCombo passes null for that purpose. Passing
		// the run's own type leaves the run as it is.
		if(CurrentComboPieceType() != comboPiece)
		{
			m_currentCombo.Reset();
			
			ComboUpdated();
		}
	}
	
	private bool UpdateCombo(PieceType pt)
	{
		bool sfxPlayed = false;
	
		bool comboAdded = false;
		
		if(CurrentComboPieceType() == pt && GetIsComboUnlocked(pt))
		{
			m_currentCombo.m_amt++;
			
			if(m_currentCombo.m_amt == m_maxCombo)
			{
				ComboFinished();
				
				m_currentCombo.Reset();
			}
			else
			{
				ComboUpdated();
			}
			
			comboAdded = true;
		}
		
		// A new run keeps amount 0, so only the next same-type match counts toward m_maxCombo.
		// Only this branch returns true.
		if(comboAdded == false && CurrentComboPieceType() == null && GetIsComboUnlocked(pt))
		{
			m_currentCombo.m_comboType = FindComboForPieceType(pt);
			
			ComboUpdated();
			
			sfxPlayed = true;
		}
		
		return sfxPlayed;
	}

	public CurrentCombo GetCombo()
	{
		return m_currentCombo;
	}
	
	public void AddToCombo(PieceType a, PieceType b)
	{
		PieceType pieceToTest = a;
		
		// Piece a is skipped when it is null, made from a match, or locked. If a is a plain piece
		// and there is no b, the current run breaks.
		if(a == null || a.GetPieceCreatedFromMatch() != null || GetIsComboUnlocked(a) == false)
		{
			if(pieceToTest != null && pieceToTest.GetPieceCreatedFromMatch() == null && b == null)
			{
				FinishExistingCombos(null);
			}
			
			pieceToTest = b;
		}
		
		if(pieceToTest != null)
		{
			// A piece made from a match is ignored without touching the run. A plain locked piece
			// breaks the run. For example, a locked plain a with an unlocked red b skips a and
			// tests red.
			if(pieceToTest.GetPieceCreatedFromMatch() != null || GetIsComboUnlocked(pieceToTest) == false)
			{
				if(pieceToTest.GetPieceCreatedFromMatch() == null)
				{
					FinishExistingCombos(null);
				}
				
				pieceToTest = null;
			}
		}
		
		if(pieceToTest != null)
		{
			// A run of another type resets first, so the new piece starts its own run.
			FinishExistingCombos(pieceToTest);
			
			UpdateCombo(pieceToTest);
		}
	}
	
	// ======================================================================================================
	// UNLOCK CONDITIONS
	// ======================================================================================================
	
	private bool IsAnyComboUnlocked()
	{
		int lowestLevelToUnlock = Configuration.Current.ComboConfig.GetLowestComboUnlockLevel();
		
		// The level is compared after adding one. With a lowest unlock level of 5, combos appear
		// from CurrentLevel 4.
		return Singleton<SaveData>.Instance.StatusModel.CurrentLevel + 1 >= lowestLevelToUnlock;
	}
	
	private bool GetIsComboUnlocked(PieceType pieceType)
	{
		bool unlocked = false;
		
		if(pieceType != null)
		{
			if(Singleton<SaveData>.Instance.SettingsModel.UnlockAllBoostsAndCombos)
			{
				unlocked = true;
			}
			else
			{
				bool isUnlocked = false;
				
				int levelToUnlockCombo = Configuration.Current.ComboConfig.GetComboUnlockLevelForPieceType(pieceType, out isUnlocked);
				
				// The piece type must be flagged unlocked in the config and the level must have
				// reached its unlock level.
				unlocked = (isUnlocked && Singleton<SaveData>.Instance.StatusModel.CurrentLevel + 1 >= levelToUnlockCombo);
			}
		}
		
		return unlocked;
	}
}
