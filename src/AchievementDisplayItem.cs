/*
 * Fills one row of the achievements list from an AchievementInstance and lets the player claim a
 * completed achievement's reward. Initialise sets the title and description, and for unlocked
 * achievements also the progress. It then uses completion and claim state to decide which of the
 * reward label, claim button and claimed sprite stay visible. Clicking the claim button runs
 * ClaimReward, which hands the claim to AchievementsAPI and swaps the button for the claimed
 * sprite.
 */
using ZalviZo;
using PicnicCommonUI;
using UnityEngine;

public class AchievementDisplayItem : MonoBehaviour
{
	[SerializeField] private tk2dTextMesh m_nameText;
	[SerializeField] private tk2dTextMesh m_descriptionText;
	[SerializeField] private tk2dBaseSprite m_rewardClaimedSprite;
	[SerializeField] private GameObject m_lockedSprite;
	[SerializeField] private tk2dUIItem m_claimRewardButton;
	[SerializeField] private tk2dUIProgressBar m_progressBar;
	[SerializeField] private tk2dTextMesh m_progressText;
	[SerializeField] private CostLabelDisplayController m_rewardDisplay;

	private AchievementInstance m_achievement;

	// ---------------------------------------------------------------------------
	public void Initialise(AchievementInstance achievement, ShowAchievementsPopup popup)
	{
		m_achievement = achievement;
		m_nameText.text = achievement.GetTitle();
		m_descriptionText.text = achievement.GetDescription();
		// Cleared first so that locked achievements show no progress text; the progress bar value
		// is left unchanged for them.
		m_progressText.text = string.Empty;

		if(!achievement.GetIsLocked())
		{
			m_progressBar.Value = achievement.GetPercentageComplete() / 100.0f;
			m_progressText.text = achievement.GetProgressAsString();
		}

		// Only hard or soft currency rewards get a cost label; every other reward type hides it.
		bool rewardValueIsCurrency = achievement.GetAchievementDefinition().m_reward.GetRewardType() == PlayerRewardType.HardCurrency ||
										achievement.GetAchievementDefinition().m_reward.GetRewardType() == PlayerRewardType.SoftCurrency;

		if(achievement.HasPlayerClaimedReward || !rewardValueIsCurrency)
		{
			m_rewardDisplay.gameObject.SetActive(false);
		}
		else
		{
			PurchaseCurrency currency = achievement.GetAchievementDefinition().m_reward.GetRewardType() == PlayerRewardType.HardCurrency ? PurchaseCurrency.HardCurrency : PurchaseCurrency.SoftCurrency;
			int cost = achievement.GetAchievementDefinition().m_reward.m_rewardValue;

			m_rewardDisplay.ShowCost(cost, currency);
		}

		if(achievement.IsComplete)
		{
			if(!achievement.HasPlayerClaimedReward)
			{
				// Subscribed only while the reward is claimable. ClaimReward and OnDestroy both
				// remove it, and the button is disabled on click, so one row cannot claim twice.
				m_claimRewardButton.OnClick += ClaimReward;
				DisplayUtils.DisableRendererAndCollider(m_rewardClaimedSprite.gameObject);
			}
			else
			{
				DisplayUtils.DisableRendererAndCollider(m_claimRewardButton.gameObject);
			}
		}
		else
		{
			DisplayUtils.DisableRendererAndCollider(m_rewardClaimedSprite.gameObject);
			DisplayUtils.DisableRendererAndCollider(m_claimRewardButton.gameObject);

			if(achievement.GetIsLocked())
			{
				// Dims every transform in the row to half alpha, including this one but not the
				// lock icon, so a locked achievement looks greyed out.
				foreach(Transform child in GetComponentsInChildren<Transform>())
				{
					if(child.gameObject != m_lockedSprite)
					{
						Tk2dHOTweenUtils.InstantlySetAlpha(child.gameObject, 0.5f);
					}
				}
			}
		}

		m_lockedSprite.SetActive(achievement.GetIsLocked());
	}

	void ClaimReward()
	{	
		DisplayUtils.DisableRendererAndCollider(m_claimRewardButton.gameObject);
		m_claimRewardButton.OnClick -= ClaimReward;

		Singleton<AchievementsAPI>.Instance.ClaimRewardForAchievement(m_achievement);
		WingroveAudio.WingroveRoot.Instance.PostEvent("COIN_ADD");

		m_rewardDisplay.gameObject.SetActive(false);
		DisplayUtils.EnableRendererAndCollider(m_rewardClaimedSprite.gameObject);
	}

	void OnDestroy()
	{
		m_claimRewardButton.OnClick -= ClaimReward;
	}
}
