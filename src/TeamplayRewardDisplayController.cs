using Parse;
using ZalviZo;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TeamplayRewardDisplayController : MonoBehaviour
{
	[SerializeField] private GameObject m_preGameMultiplayerPopup;
	[SerializeField] private GatherTypeDetails m_gatherDetails;
	[SerializeField] private UIPopUp m_popup;
	[SerializeField] private tk2dUIItem m_acceptRewardUiItem;
	[SerializeField] private tk2dSlicedSprite m_acceptRewardSprite;
	[SerializeField] private tk2dUIItem m_tryAgainUiItem;
	[SerializeField] private tk2dSlicedSprite m_tryAgainSprite;
	[SerializeField] private tk2dTextMesh m_textMesh;
	[SerializeField] private CostLabelDisplayController m_costLabel;
	[SerializeField] private float m_incrementTime;		
		
	private int m_amountGathered;
	private SmartCounter m_smartCounter;
	private GameRules.RuleData.GatherTarget m_gatherTarget;
	
	/// <summary>
	/// Must be called once before display. The gathered amount must reach the lowest tier target,
	/// because the text reads that tier's reward.
	/// </summary>
	public void SetGatherTarget(GameRules.RuleData.GatherTarget gatherTarget, int amountGathered )
	{
		m_gatherTarget = gatherTarget;
		m_amountGathered = amountGathered;
			
		// Set the text
		m_textMesh.text = "You won "+GetRewardTier().m_reward.GetName();
			
		m_smartCounter = new SmartCounter();
			
		m_gatherDetails.Setup(m_gatherTarget, m_smartCounter);
		
		// Set the first counter to 0 and change it to the amount player gathered 
		StartCoroutine( IncrementCounterToReward() );
	}

	private IEnumerator IncrementCounterToReward() 
	{
		// Disable the buttons until the animation is done
		m_acceptRewardUiItem.GetComponent<Collider>().enabled = false;
		m_acceptRewardSprite.color = Color.gray;
			
		// Disable the buttons until the animation is done
		m_tryAgainUiItem.GetComponent<Collider>().enabled = false;
		m_tryAgainSprite.color = Color.gray;
		
		// Sorts a copy, leaving the configured tier order as it is.
		List<GameRules.RuleData.GatherTarget.RewardTier> tiers = new List<GameRules.RuleData.GatherTarget.RewardTier>( m_gatherTarget.m_rewardTiers );
		tiers.Sort(delegate(GameRules.RuleData.GatherTarget.RewardTier rt1, GameRules.RuleData.GatherTarget.RewardTier rt2) {
			
			return rt1.m_target.CompareTo(rt2.m_target);
			
		});
				
		// Tiers 10, 20, 50 with 30 gathered: the counter goes to 10, waits, goes to 20, waits,
		// then goes to 30 at tier 50.
		foreach( var tier in tiers )
		{
			// If the amount gathered was bigger then the target...:
			if( tier.m_target < m_amountGathered )
			{
				// go to the next one
				int change = tier.m_target - m_smartCounter.Get();
				
				m_smartCounter.Set( tier.m_target, change, false, null, BoardEffects.EffectColor.None );
			
				// Wait for a while then go up
				if( tier.m_target != m_amountGathered )
				{
					// Wait to finish...
					while(m_gatherDetails.IsUpdating())
						yield return null;
					
					// Wait before going to the next one
					yield return new WaitForSeconds( m_incrementTime );
				}
				// This is the last action, there is no reason to wait here
				else
					break;
			}
			else // Amount gathered is smaller then the target, go straight to final action
			{
				// Tiers above the first one not passed set the same amount again, with a change of
				// 0.
				int change = m_amountGathered - m_smartCounter.Get();
				
				m_smartCounter.Set( m_amountGathered, change, false, null, BoardEffects.EffectColor.None );
			
				while(m_gatherDetails.IsUpdating())
					yield return null;
			}
		}
			
		// Animation is done now so make the buttons available again
		m_acceptRewardUiItem.GetComponent<Collider>().enabled = true;
		m_acceptRewardSprite.color = Color.white;
			
		m_tryAgainUiItem.GetComponent<Collider>().enabled = true;
		m_tryAgainSprite.color = Color.white;
	}

	/// <summary>
	/// Returns the highest tier whose target is at most the amount, or null below every tier. With
	/// targets 10, 20, 50 and 30 gathered, this is tier 20.
	/// </summary>
	GameRules.RuleData.GatherTarget.RewardTier GetRewardTier()
	{
		GameRules.RuleData.GatherTarget.RewardTier rt = null;
			
		foreach( var tier in m_gatherTarget.m_rewardTiers )
		{
			if( m_amountGathered >= tier.m_target )
			{
				if( null == rt || rt.m_target < tier.m_target )
					rt = tier;
			}
		}
			
		return rt; 
	}
	
   	/// <summary>
   	/// The retry costs MultiplayerReplayCost in hard currency. If the purchase sequence is
   	/// dismissed, this popup is queued at the front again so the player can still choose.
   	/// </summary>
   	private void RetryLevel() {
        System.Action<CompletedPurchaseData> postPurchaseCallback = (CompletedPurchaseData completedPurchaseData) =>
        {
            UIPopupManager.Instance.DisplayPopup(m_preGameMultiplayerPopup);
            UIPopupManager.Instance.DismissCurrentPopup();
        };
  
		System.Action popupDismissedCallback = () => 
		{
		// Queue this popup to the start
		UIPopupManager.Instance.AddPopupToFrontOfQueue( m_popup.Data.Prefab, m_popup.Data );
		};
 
        PurchaseSequenceController.Instance.BeginPurchaseSequence(null, PurchaseCurrency.HardCurrency, Configuration.Current.MiscData.MultiplayerReplayCost, postPurchaseCallback, popupDismissedCallback);

		// Dismiss this popup		        
		m_popup.DismissPopup();
   	}
			
	private IEnumerator RewardAward() 
	{
		// Input is locked and both buttons are disabled so the reward cannot be claimed twice.
		m_popup.LockInput(true);
		
		m_tryAgainUiItem.GetComponent<Collider>().enabled = false;
		
		m_acceptRewardUiItem.GetComponent<Collider>().enabled = false;
		m_acceptRewardUiItem.GetComponent<tk2dSlicedSprite>().color = Color.gray;
		
		// Today's level is marked played before the reward is granted. The popup closes only after
		// both finish.
		yield return StartCoroutine(DailyChallengeManager.Instance.SetTodaysLevelWasPlayed());
		yield return StartCoroutine(GetRewardTier().m_reward.AwardReward());
		
		m_popup.DismissPopup();			
	}
	
	private void Start()
	{			
		m_costLabel.ShowCost(Configuration.Current.MiscData.MultiplayerReplayCost, PurchaseCurrency.HardCurrency);
			
		m_acceptRewardUiItem.OnClick += () => {
			StartCoroutine(RewardAward());
		};

		m_tryAgainUiItem.OnClick += RetryLevel;
	}
}
