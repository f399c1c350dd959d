/*
 * Adds the combo's effectiveness to the board score at once, with no source piece. It then sends
 * an effect toward the score display and waits half a second before the combo sequence continues.
 */
using UnityEngine;
using System.Collections; 
using System.Collections.Generic; 
using ZalviZo;

public class ScoreBonusComboReaction : ComboReaction
{		
	[SerializeField]
	private GameBoard m_gameBoard;
	
	[SerializeField]
	private Transform m_scoreTarget;
	
	[SerializeField]
	private GameObject m_fxPrefab;
	
	protected override IEnumerator ProcessCombo(ComboHarvestable comboType, Transform effectsPosition)
	{
		int scoreBonus = comboType.GetEffectiveness();
		
		m_gameBoard.Score(null, scoreBonus);
		
		Singleton<EffectHelper>.Instance.SpawnFX(
			m_fxPrefab,
			effectsPosition,
			m_scoreTarget,
			comboType.GetEffectColor(),
			0.5f,
			EffectHelper.GameLayerType.UILayerNormal,
			0);
		
		yield return new WaitForSeconds(0.5f);
	}
}
