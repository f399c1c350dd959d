/*
 * Fills a scroll list with one GatherTargetDisplayController per reward tier of today's daily
 * board, spawned from a prefab under the scroll view in tier order, then lays the rows out.
 */
using UnityEngine;
using System.Collections.Generic;
using ZalviZo;

public class GatherTargetSpawner : MonoBehaviour {
	private List<GatherTargetDisplayController> m_gatherTargetControllers;

	[SerializeField]
	private GameObject m_gatherTargetObjectPrefab;

	[SerializeField]
	private Transform m_scrollViewTransform;

	[SerializeField]
	private tk2dUIScrollableArea m_scrollableArea;
	
	void Start() {
		GameRules.RuleData ruleData = Singleton<DailyChallengeManager>.Instance.GetTodaysLevel ().m_ruleData;

		GameRules.RuleData.GatherTarget.RewardTier[] rewardTiers = ruleData.m_gatherTarget.m_rewardTiers;

		if(m_gatherTargetControllers == null)
		{
			m_gatherTargetControllers = new List<GatherTargetDisplayController>();
		}

		foreach (GameRules.RuleData.GatherTarget.RewardTier rt in rewardTiers)
		{
			CreateObjectInList(rt);
		}

		// Layout runs once, after every row exists, so all children are positioned and the scroll
		// length is measured over the full list.
		Reposition();
	}

	private void Reposition() {
		ScrollLayout sl = m_scrollViewTransform.GetComponent<ScrollLayout>();
		sl.RepositionChildren();
        // Measured after repositioning so the content length reflects the new row positions.
        m_scrollableArea.ContentLength = m_scrollableArea.MeasureContentLength();
	}

	private void CreateObjectInList(GameRules.RuleData.GatherTarget.RewardTier rt) {
		GameObject go = SpawningHelpers.InstantiateUnderWithPrefabTransforms(m_gatherTargetObjectPrefab, m_scrollViewTransform);
		GatherTargetDisplayController gtdc = go.GetComponent<GatherTargetDisplayController>();
		gtdc.Setup(rt);

		m_gatherTargetControllers.Add(gtdc);
	}
}
