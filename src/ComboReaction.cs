/*
 * Base for combo payoffs. Each reaction component holds the result type it answers to. DoCombo
 * records the combo's piece in the level session, then runs the subclass's ProcessCombo and waits
 * until it finishes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ZalviZo;

public abstract class ComboReaction : MonoBehaviour 
{
	[SerializeField]
	private ComboHarvestable.ComboResultType m_resultType;
	
	public ComboHarvestable.ComboResultType GetResultType()
	{
		return m_resultType;
	}
	
	public IEnumerator DoCombo(ComboHarvestable comboType, Transform effectSourcePosition)
	{
		Singleton<SessionData>.Instance.GetCurrentLevelSessionData().ComboAchieved(comboType.GetPieceForComboStep());
		
		yield return StartCoroutine(ProcessCombo(comboType, effectSourcePosition));
	}
	
	protected abstract IEnumerator ProcessCombo(ComboHarvestable comboType, Transform effectSourcePosition);
}
