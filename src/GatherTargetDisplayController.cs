/*
 * Shows one row in the gather-target list: Setup stores a reward tier, clears the selection
 * highlight and shows the tier's target number and reward name.
 */
using UnityEngine;
using ZalviZo;

public class GatherTargetDisplayController : MonoBehaviour {

	[SerializeField]
	private tk2dTextMesh m_rewardTargetTextMesh;

	[SerializeField]
	private tk2dTextMesh m_rewardDetailsTextMesh;

	[SerializeField]
	private tk2dSprite m_rewardSprite;

	[SerializeField]
	private tk2dSprite m_targetPieceSprite;

	[SerializeField]
	private GameObject m_selectedHierarchy;

    public GameRules.RuleData.GatherTarget.RewardTier RewardTier { get; private set; }

	/// <summary>
	/// The highlight object is optional; without it, selection does nothing.
	/// </summary>
	public void SetSelected(bool selected) {
		if (m_selectedHierarchy != null)
			m_selectedHierarchy.SetActive(selected);
	}

	public void Setup(GameRules.RuleData.GatherTarget.RewardTier rt)
	{
		RewardTier = rt;

		SetSelected(false);
		m_rewardTargetTextMesh.text = rt.m_target.ToString();
		
		m_rewardDetailsTextMesh.text = rt.m_reward.GetName();
	}
}
