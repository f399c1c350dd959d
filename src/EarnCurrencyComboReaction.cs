/*
 * Awards soft currency equal to the combo's effectiveness at once, then holds the combo sequence
 * for half a second.
 */
using UnityEngine;
using System.Collections; 
using System.Collections.Generic; 
using ZalviZo;

public class EarnCurrencyComboReaction : ComboReaction
{	
	protected override IEnumerator ProcessCombo(ComboHarvestable comboType, Transform effectsPosition)
	{
		PurchaseCurrency currencyType = PurchaseCurrency.SoftCurrency; // Combo rewards the player with soft.
		
		int currencyEarnt = comboType.GetEffectiveness();

		Singleton<CurrencyManager>.Instance.AwardCurrency(currencyType, currencyEarnt);
		
		yield return new WaitForSeconds(0.5f);	
	}
}
