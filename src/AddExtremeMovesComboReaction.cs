/*
 * Turns a combo into extra extreme moves. ProcessCombo takes the count from the combo's
 * effectiveness. IncrementMoves sends one effect per move toward the moves target, then adds the
 * moves to the level session one at a time.
 */
using UnityEngine;
using System.Collections; 
using System.Collections.Generic; 
using ZalviZo;

public class AddExtremeMovesComboReaction : ComboReaction
{	
	[SerializeField]
	private GameBoard m_gameBoard;
	
	[SerializeField]
	private Transform m_movesTarget;
	
	[SerializeField]
	private GameObject m_fxPrefab;
	
	private IEnumerator IncrementMoves(ComboHarvestable comboType, int numMoves, Transform vfxSource)
	{
		for(int index = 0; index < numMoves; index++)
		{
			Singleton<EffectHelper>.Instance.SpawnFX(
				m_fxPrefab,
				vfxSource,
				m_movesTarget,
				comboType.GetEffectColor(),
				0.5f,
				EffectHelper.GameLayerType.UILayerNormal,
				0);
			
			// Each wait is 0.5 / numMoves, so each loop lasts about half a second; with 4 moves
			// every step waits 0.125 s. With zero moves neither loop runs, so no division happens.
			yield return new WaitForSeconds(0.5f / numMoves);
		}
		
		for(int index = 0; index < numMoves; index++)
		{
			Singleton<SessionData>.Instance.GetCurrentLevelSessionData().AddExtremeMoves(1);
			
			yield return new WaitForSeconds(0.5f / numMoves);
		}
	}
	
	protected override IEnumerator ProcessCombo(ComboHarvestable comboType, Transform effectsPosition)
	{
		int numExtremeMoves = comboType.GetEffectiveness();
		
		yield return StartCoroutine(IncrementMoves(comboType, numExtremeMoves, effectsPosition));
	}
}
