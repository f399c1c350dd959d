/*
 * Shows the Facebook connect reward, with its configured amount and currency, only when this
 * device has never connected to Facebook and the reward is enabled in configuration; the check
 * runs once, at start.
 */
using UnityEngine;

public class ConnectToFacebookRewardDisplay : MonoBehaviour
{
    [SerializeField]
    private GameObject m_rewardHierarchy;

    [SerializeField]
    private CostLabelDisplayController m_rewardDisplay;

    private bool m_shouldShowReward;

    void Start()
    {
        m_shouldShowReward = !SaveData.Instance.SettingsModel.HasEverConnectedToFacebookOnThisDevice && Configuration.Current.MiscData.ConnectToFacebookRewardEnabled;
        if (m_shouldShowReward)
        {
            m_rewardHierarchy.SetActive(true);
            if (m_rewardDisplay != null)
            {
                m_rewardDisplay.ShowReward(Configuration.Current.MiscData.ConnectToFacebookRewardAmount, Configuration.Current.MiscData.ConnectToFacebookRewardCurrency, true);
            }
        }
        else
        {
            m_rewardHierarchy.SetActive(false);
        }
    }
}
