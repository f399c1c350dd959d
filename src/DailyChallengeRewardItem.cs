/*
 * Shows the earned marker for one reward tier once a score reaches its target; Setup must run
 * before UpdateScore.
 */
using static BoardEffects;
using UnityEngine;


using PicnicRestClient;
using ZalviZo;

public class DailyChallengeRewardItem : MonoBehaviour {

    [SerializeField] private GameObject m_earntHierarchy;

    private GameRules.RuleData.GatherTarget.RewardTier m_rewardTier;

    public void Setup(GameRules.RuleData.GatherTarget.RewardTier rt) {
        m_rewardTier = rt;
    }

    public void UpdateScore(int score) {
        // Inclusive: a target of 500 with a score of 500 shows it.
        m_earntHierarchy.SetActive(score >= m_rewardTier.m_target);
    }

}
