/*
 * Clears blockers from the board as a combo payoff, up to the combo's effectiveness.
 * RemoveBlockers collects spaces holding a listed piece type, or an active piece whose original
 * behaviour modification is listed. It then clears random picks one at a time, each after an
 * effect and a short wait, and rescans when the list runs out. If too few were cleared, it falls
 * back to random filled spaces whose space type counts as uncleared.
 */
using UnityEngine;
using System.Collections; 
using System; 
using System.Collections.Generic; 
using System.Linq;
using ZalviZo;


public class DestroyBlockerComboReaction : ComboReaction
{	
	[SerializeField]
	private GameBoard m_gameBoard;
	
	[SerializeField]
	private BehaviourModificationReference[] m_blockersToDestroyREF;
	
	[SerializeField]
	private PieceTypeReference[] m_piecesToDestroyREF;
	
	[SerializeField]
	private GameObject m_effectPrefab;
	
	private IEnumerator RemoveBlockers(ComboHarvestable comboType, int numToCreate, Transform vfxSource)
	{
		int numMade = 0;
		
		List<GameBoardSpace> potentials = new List<GameBoardSpace>();
		
		// Build a set of all potential blockers to destroy //
		int width = Singleton<SelectedLevel>.Instance.Get().GetBoard().m_width;
		int height = Singleton<SelectedLevel>.Instance.Get().GetBoard().m_height;
		for(int x = 0; x < width; x++)
		{
			for(int y = 0; y < height; y++)
			{
				GameBoardSpace space = m_gameBoard.Get(x,y);
				if(space.IsFilled())
				{	
					foreach(PieceTypeReference ptr in m_piecesToDestroyREF)
					{
						if(ptr.Get() == space.GetPieceType())
						{
							potentials.Add(space);
							break;
						}
					}
					
					foreach(BehaviourModificationReference bmr in m_blockersToDestroyREF)
					{
						if(bmr.Get() != null && bmr.Get() == space.GetActivePiece().GetBehaviourModificationOriginal())
						{
							potentials.Add(space);
						}
					}
				}
			}
		}
		
		// Now remove blockers from the board iteratively //
		for(int index = 0; index < numToCreate; index++)
		{
			// In the event that potentials are empty, refresh with blockers //
			if(potentials.Count == 0)
			{
				for(int x = 0; x < width; x++)
				{
					for(int y = 0; y < height; y++)
					{
						GameBoardSpace space = m_gameBoard.Get(x,y);
						if(space.IsFilled())
						{	
							foreach(PieceTypeReference ptr in m_piecesToDestroyREF)
							{
								if(ptr.Get() == space.GetPieceType())
								{
									potentials.Add(space);
									break;
								}
							}
							
							foreach(BehaviourModificationReference bmr in m_blockersToDestroyREF)
							{
								if(bmr.Get() != null && bmr.Get() == space.GetActivePiece().GetBehaviourModificationOriginal())
								{
									potentials.Add(space);
								}
							}
						}
					}
				}
			}

			if(potentials.Count > 0)
			{
				// The integer Range excludes its upper bound, so the index always lies inside the
				// list.
				int selectedIndex = UnityEngine.Random.Range(0, potentials.Count);
				GameBoardSpace selected = potentials[selectedIndex];
				
				if(m_effectPrefab != null)
				{
					Singleton<EffectHelper>.Instance.SpawnFX(
						m_effectPrefab,
						vfxSource,
						selected.transform,
						comboType.GetEffectColor(),
						0.2f,
						EffectHelper.GameLayerType.UILayerNormal,
						0);
				}
				
				// Waits the same 0.2 s given to the effect before the space is cleared.
				yield return new WaitForSeconds(0.2f);
			
				m_gameBoard.ClearSpace(selected);
				
				// The entry is removed so this loop does not pick the same index again.
				potentials.RemoveAt(selectedIndex);
				
				numMade++;
			}
			else
			{
				// Nothing is left even after a rescan, so the fallback below handles the rest.
				break;
			}
		}

		// Example: effectiveness 3 with two blockers on the board. The first loop clears both, its
		// rescan finds none and it stops at 2, then this loop clears one uncleared space.
		while(numMade < numToCreate)
		{
			// The board is rescanned on every pass, since each clear changes which spaces qualify.
			potentials.Clear();
			// In the event that potentials are empty, refresh with blockers //
			for(int x = 0; x < width; x++)
			{
				for(int y = 0; y < height; y++)
				{
					GameBoardSpace space = m_gameBoard.Get(x,y);
					if(space.IsFilled() && space.GetSpaceType().CountsAsUncleared()) 
					{	
						potentials.Add(space);
					}
				}
			}
			
			// With no qualifying space left the payoff stops short of the requested count.
			if(potentials.Count() == 0)
			{
				break;
			}
			
			int selectedIndex = UnityEngine.Random.Range(0, potentials.Count);
			GameBoardSpace selected = potentials[selectedIndex];
			
			if(m_effectPrefab != null)
			{
				Singleton<EffectHelper>.Instance.SpawnFX(
					m_effectPrefab,
					vfxSource,
					selected.transform,
					comboType.GetEffectColor(),
					0.2f,
					EffectHelper.GameLayerType.UILayerNormal,
					0);
			}
			
			yield return new WaitForSeconds(0.2f);
		
			m_gameBoard.ClearSpace(selected);
			
			numMade++;
		}
	}
	
	protected override IEnumerator ProcessCombo(ComboHarvestable comboType, Transform effectsPosition)
	{
		int numToCreate = comboType.GetEffectiveness();
	
		yield return StartCoroutine(RemoveBlockers(comboType, numToCreate, effectsPosition));
	}
}
