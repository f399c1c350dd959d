/*
 * Chooses which ad provider shows an interstitial or an incentivised video. The configuration
 * supplies an ordered, comma-separated list of provider names for each ad type, and m_providers
 * holds the provider components set in the inspector. Each call walks the names in order and
 * matches them against providers that allow that ad type and report ready for the zone. The
 * matched provider then runs the ad, and for videos the caller's reward callback is handed on to
 * it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using ZalviZo;

public class AdManager : Singleton<AdManager>
{
    [SerializeField]
    private List<AdProvider> m_providers = new List<AdProvider>();

    /// <summary>
    /// These config values are split on commas with no trimming, so "A, B" yields " B", which
    /// matches no provider name. AdProvider reads the same keys.
    /// </summary>
    public const string s_interstitialProvidersConfigStringKey = "INTERSTITIAL_PROVIDERS_IN_ORDER";
    public const string s_incentivisedVideoProvidersConfigStringKey = "INCENTIVISED_VIDEO_PROVIDERS_IN_ORDER";

    public void ShowInterstitialAd(int zoneIndex)
    {
        DebugLog.Log("[AdManager] ShowInterstitialAd");
        // Show the first ready interstitial based on the list of available interstitials from the config file
        string availableProviders = AppConfiguration.Instance.GetConfigurationString(s_interstitialProvidersConfigStringKey);
        if (availableProviders != null)
        {
            // Distinct drops repeated names but keeps each first occurrence in place, so the
            // config order remains the priority order.
            List<string> availableProvidersList = availableProviders.Split(',').Distinct().ToList();
            AdProvider providerToShow = null;
            foreach (string availableProviderName in availableProvidersList)
            {
                // The inner loop does not stop at a match, so if two providers in m_providers
                // share a name and are both ready, the later one is kept.
                foreach (AdProvider provider in m_providers)
                {
                    Debug.Log("[AdManager] ShowInterstitialAd Checking provider " + provider.GetProviderName() + " " + availableProviderName + " " + provider.AllowsInterstitials() + " " + provider.IsInterstitialReady(zoneIndex));
                    if (provider.GetProviderName() == availableProviderName && provider.AllowsInterstitials() && provider.IsInterstitialReady(zoneIndex))
                    {
                        providerToShow = provider;
                    }
                }
                // Stopping after the first name that produced a ready provider makes earlier
                // config entries win; if no name matches, or the key is missing, nothing is shown.
                if (providerToShow != null)
                {
                    break;
                }
            }
            if (providerToShow != null)
            {
                providerToShow.ShowInterstitial(zoneIndex);
            }
        }
    }

    private AdProvider GetReadyIncentivisedVideo(int zoneIndex)
    {
        string availableProviders = AppConfiguration.Instance.GetConfigurationString(s_incentivisedVideoProvidersConfigStringKey);
        if (availableProviders != null)
        {
            List<string> availableProvidersList = availableProviders.Split(',').Distinct().ToList();
            foreach (string availableProviderName in availableProvidersList)
            {
                foreach (AdProvider provider in m_providers)
                {
                    Debug.Log("[AdManager] GetReadyIncentivisedVideo Checking provider " + provider.GetProviderName() + " " + availableProviderName + " " + provider.AllowsIncentivised() + " " + provider.IsIncentivisedReady(zoneIndex));
                    // Unlike ShowInterstitialAd, this returns the first ready match. Example:
                    // config "B,A" with both providers ready returns B, and two ready providers
                    // named B give the earlier one in m_providers.
                    if (provider.GetProviderName() == availableProviderName && provider.AllowsIncentivised() && provider.IsIncentivisedReady(zoneIndex))
                    {
                        return provider;
                    }
                }
            }
        }
        return null;
    }

    public bool GetIsIncentivisedVideoAvailable(int zoneIndex)
    {
        bool isProviderAvailable = GetReadyIncentivisedVideo(zoneIndex) != null;
        DebugLog.Log("[AdManager] GetIsIncentivisedVideoAvailable: provider == " + isProviderAvailable);
        return isProviderAvailable;
    }

    public void ShowIncentivisedVideo(int zoneIndex, System.Action<bool, string, int> callback)
    {
        AdProvider readyProvider = GetReadyIncentivisedVideo(zoneIndex);
        if (readyProvider != null)
        {
            readyProvider.ShowIncentivised(zoneIndex, callback);
        }
    }
}
