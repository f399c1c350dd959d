/*
 * Base component for one ad network, identified by the inspector name that AdManager matches
 * against its config lists. By default it allows no ad type and is never ready; subclasses
 * override the Allows, IsReady and DoShow methods. For incentivised videos the caller's callback
 * is stored, the subclass shows the ad, and it reports the outcome through IncentivisedCallback,
 * which runs the reward side effects and then the callback.
 */
using UnityEngine;
using ZalviZo;
using System.Linq;
using System.Collections.Generic;

public class AdProvider : MonoBehaviour
{
    [SerializeField]
    private string m_providerName;

    public string GetProviderName()
    {
        return m_providerName;
    }

    System.Action<bool, string, int> m_rewardCallback;

    public virtual bool AllowsIncentivised() { return false; }
    public virtual bool IsIncentivisedReady(int zoneIndex) { return false; }

    public void ShowIncentivised(int zoneIndex, System.Action<bool, string, int> incentivisedVideoResult)
    {
        // Stored before DoShowIncentivised runs because that call may report back at once, as the
        // base version does with a failure.
        m_rewardCallback = incentivisedVideoResult;
        DoShowIncentivised(zoneIndex);
    }

    protected virtual void DoShowIncentivised(int zoneIndex) { IncentivisedCallback(false, null, 0); }

    // this method should be called by subclasses to invoke the ad reward callback if not already called
    protected void IncentivisedCallback(bool success, string currencyName, int currencyAmount)
    {
        // Only a successful view is counted: the action is recorded with the frequency evaluator,
        // and attribution fires when its evaluation passes.
        if (success)
        {
            AmplitudeAnalytics.Instance.IncentivisedVideoPlayed(m_providerName);
            // incentivised video played. Evaluate and perform attribution
            Singleton<FrequencyEvaluator>.Instance.CompleteAction("WATCHED_INCENTIVISED_VIDEO");
            if (Singleton<FrequencyEvaluator>.Instance.EvaluateAction("WATCHED_INCENTIVISED_VIDEO"))
            {
                Singleton<AttributionManager>.Instance.DoAttribution(AttributionManager.AttributionEvent.WatchedTwoVideos);
            }
        }
        if (m_rewardCallback != null)
        {
            // The callback also runs for failures, and it is cleared after one call, so a second
            // report for the same show reaches no one.
            m_rewardCallback(success, currencyName, currencyAmount);
            m_rewardCallback = null;
        }
    }

    public virtual bool AllowsInterstitials() { return false; }
    public virtual bool IsInterstitialReady(int zoneIndex) { return false; }

    public void ShowInterstitial(int zoneIndex)
    {
        DoShowInterstitial(zoneIndex);
        // Logged after DoShowInterstitial returns, whatever that call did.
        AmplitudeAnalytics.Instance.ViewedInterstitialAdvert(m_providerName);
    }

    protected virtual void DoShowInterstitial(int zoneIndex) { }

    protected bool GetIsEnabledForInterstitials()
    {
        bool isEnabled = false;
        string availableProviders = AppConfiguration.Instance.GetConfigurationString(AdManager.s_interstitialProvidersConfigStringKey);
        if (availableProviders != null)
        {
            List<string> availableProvidersList = availableProviders.Split(',').Distinct().ToList();
            // True only when the provider name appears exactly in the list; a missing config value
            // gives false.
            if (availableProvidersList.Contains(m_providerName))
            {
                isEnabled = true;
            }
        }
        return isEnabled;
    }

    protected bool GetIsEnabledForIncentivisedVideos()
    {
        bool isEnabled = false;
        string availableProviders = AppConfiguration.Instance.GetConfigurationString(AdManager.s_incentivisedVideoProvidersConfigStringKey);
        if (availableProviders != null)
        {
            List<string> availableProvidersList = availableProviders.Split(',').Distinct().ToList();
            if (availableProvidersList.Contains(m_providerName))
            {
                isEnabled = true;
            }
        }
        return isEnabled;
    }
}
