using UnityEngine;
using System.Collections; 
using System; 
using System.Collections.Generic; 
using ZalviZo;

public class SpawnSpecialComboReaction : ComboReaction
{
	[SerializeField]
	private GameBoard m_gameBoard;
	
	[SerializeField]
	private GameObject m_fxPrefab;
	
	/// <summary>
	/// Turns up to numToCreate random candidates into weighted picks from PurplePieceMods; stops
	/// early when candidates run out.
	/// </summary>
	private IEnumerator SpawnSpecial(ComboHarvestable comboType, List<GameBoardSpace> potentials, int numToCreate, Transform vfxSource)
	{
		int numMade = 0;
		
		for(int index = 0; index < numToCreate; index++)
		{
			if(potentials.Count > 0)
			{
				int selectedIndex = UnityEngine.Random.Range(0, potentials.Count);
				GameBoardSpace selected = potentials[selectedIndex];

				Singleton<EffectHelper>.Instance.SpawnFX(
					m_fxPrefab,
					vfxSource,
					selected.transform,
					comboType.GetEffectColor(),
					0.2f,
					EffectHelper.GameLayerType.UILayerNormal,
					0);
			
				yield return new WaitForSeconds(0.2f);
			
				List<PieceModSelection> pieceMods = Configuration.Current.ComboConfig.PurplePieceMods;
				
				PieceModSelection modSel = (PieceModSelection)(BiasedRandom.GetRandomBiased(pieceMods.ToArray()));
				
				// A pick with no piece type only applies a modification to the existing piece.
				if(modSel.GetPieceType() == null)
				{
					// We didn't select a matchable type, which means we're attempting to select a special.
					if(selected.GetActivePiece() != null)
					{
						selected.GetActivePiece().SetModification(modSel.GetPieceModification());
						selected.GetActivePiece().Go3D(true);
					}
				}
				else
				{
					// We selected a type, so this is a basic colored piece. We should already have this piece type, so we don't need to adjust.
					// instead, clear the space and replace it with a piece of the new type for animation.
					m_gameBoard.ClearSpaceInstant(selected);
					m_gameBoard.GetPieceCreator().CreatePiece(selected, modSel.GetPieceType(), Vector2.zero, false);
					selected.GetActivePiece().Go3D(true);
				}
				
				potentials.RemoveAt(selectedIndex);
				
				numMade++;
			}
			else
			{
				break;
			}
		}
		
		DebugLog.Log("made "+numMade+" specials!");
	}
	
	protected override IEnumerator ProcessCombo(ComboHarvestable comboType, Transform effectsPosition)
	{
		int numToCreate = comboType.GetEffectiveness();
		
		DebugLog.Log("spawning "+numToCreate+" special pieces");
		
		List<GameBoardSpace> potentials = new List<GameBoardSpace>();
		
		// Build a set of all plain matchable pieces that can become specials //
		
		int width = Singleton<SelectedLevel>.Instance.Get().GetBoard().m_width;
		int height = Singleton<SelectedLevel>.Instance.Get().GetBoard().m_height;
		for(int x = 0; x < width; x++)
		{
			for(int y = 0; y < height; y++)
			{
				GameBoardSpace space = m_gameBoard.Get(x, y);
				// Only plain matchable pieces qualify: no piece or behaviour modification, and not
				// made by a match, so specials are never stacked.
				if(space.IsFilled() && space.GetActivePiece().GetPieceType().Matchable() && space.GetPieceModification() == null && space.GetActivePiece().GetBehaviourModification() == null && space.GetPieceType().GetPieceCreatedFromMatch() == null)
				{
					potentials.Add(space);
				}
			}
		}
		
		yield return StartCoroutine(SpawnSpecial(comboType, potentials, numToCreate, effectsPosition));
	}
}
