/*
 * Reports one-time attribution milestones to both the Facebook SDK and the Adjust SDK. Start picks
 * the Adjust configuration by Android store and sandbox flag, waits until Facebook has
 * initialized, records the first-run milestone, and only then subscribes to purchase and Facebook
 * login events. DoAttribution is the single gate: it reads a per-event flag from player prefs,
 * sends the event to both SDKs, then stores the flag so later calls for that event do nothing.
 * TrackRevenue sends a revenue event every time it is called, with no such gate.
 */
using UnityEngine;
using System.Collections;
using ZalviZo;


public class AttributionManager : ZalviZo.Singleton<AttributionManager>
{
    public enum AttributionEvent
    {
        AppFirstRun,
        AppFirstLevelComplete,
        AppTenthLevelComplete,
        AppFirstPurchaseMade,
        ConnectedToFacebook,
        BeginThirdSession,
        CompleteLevel100,
        CompleteLevel150,
        CompleteLevel25,
        CompleteLevel35,
        CompleteLevel50,
        InvitedFriends,
        WatchedTwoVideos,
    }

    /// <summary>
    /// Unity runs this as a coroutine. Adjust is started before the wait so it is already running
    /// when DoAttribution first calls trackEvent. The subscriptions come after the wait, so
    /// purchase or login callbacks raised while Facebook is still initializing are not seen by this
    /// class.
    /// </summary>
    IEnumerator Start()
    {
        if(Singleton<BuildConfig>.Instance.GetAndroidAppStore() == BuildConfig.AndroidAppStore.Amazon)
            com.adjust.sdk.Adjust.start(new com.adjust.sdk.AdjustConfig("ADJUST_APP_TOKEN_AMAZON", Singleton<BuildConfig>.Instance.GetCurrentBuildProfile().m_useAdjustSandbox ? com.adjust.sdk.AdjustEnvironment.Sandbox : com.adjust.sdk.AdjustEnvironment.Production));
        else
            com.adjust.sdk.Adjust.start(new com.adjust.sdk.AdjustConfig("ADJUST_APP_TOKEN", Singleton<BuildConfig>.Instance.GetCurrentBuildProfile().m_useAdjustSandbox ? com.adjust.sdk.AdjustEnvironment.Sandbox : com.adjust.sdk.AdjustEnvironment.Production));

        // Polls once per frame. If Facebook never initializes, no attribution event is sent from
        // here and the handlers below are never attached.
        while(!Facebook.Unity.FB.IsInitialized)
        {
            yield return null;
        }

        DoAttribution(AttributionEvent.AppFirstRun);

        // Every successful purchase calls OnIAP, but the prefs flag in DoAttribution means only
        // the first one is reported.
        Singleton<IAPOffers>.Instance.OnSuccessfulPurchaseMade += OnIAP;
        Singleton<FacebookManager>.Instance.OnLogInStateChanged += HandleFacebookLogInStateChanged;
    }

    /// <summary>
    /// The offer type and receipt are ignored here; only the first-purchase milestone is recorded.
    /// </summary>
    private void OnIAP(IAPOfferType type, IAPReceiptData receiptData)
    {
        DoAttribution(AttributionEvent.AppFirstPurchaseMade);
    }

    /// <summary>
    /// Logging out does nothing. A login sends ConnectedToFacebook only while its prefs flag is
    /// still unset; later logins are filtered out by DoAttribution.
    /// </summary>
    void HandleFacebookLogInStateChanged(bool isLoggedIn)
    {
        if(isLoggedIn)
            DoAttribution(AttributionEvent.ConnectedToFacebook);
    }

    /// <summary>
    /// The prefs key is "Attribution_" plus the enum member name, e.g. CompleteLevel25 uses
    /// "Attribution_CompleteLevel25", and the event is sent only while that key reads 0. Renaming
    /// an enum member changes its key, so that event would be sent again for players who had
    /// already sent it.
    /// </summary>
    public void DoAttribution(AttributionEvent atEv)
    {
        string attributionEventName = System.Enum.GetName(typeof(AttributionEvent), atEv);
        if(PlayerPrefsWrapper.GetInt("Attribution_" + attributionEventName) == 0)
        {
            DebugLog.Log("[AttributionManager] DoAttribution " + attributionEventName);
            // Facebook receives the enum member name as the event name, except first run, which is
            // reported through ActivateApp instead of a named event.
            switch(atEv)
            {
            case AttributionEvent.AppFirstRun:
                Facebook.Unity.FB.ActivateApp();
                break;
            default:
                Facebook.Unity.FB.LogAppEvent(attributionEventName);
                break;
            }

            // Adjust uses a separate event token per store, so each enum member maps to one token
            // in the Amazon set and one in the other set. A member with no case in the branch that
            // runs sends nothing to Adjust, but it is still sent to Facebook and still marked as
            // done below.
            if(Singleton<BuildConfig>.Instance.GetAndroidAppStore() == BuildConfig.AndroidAppStore.Amazon)
            {
                switch(atEv)
                {
                case AttributionEvent.AppFirstRun:
                    com.adjust.sdk.Adjust.trackEvent(new com.adjust.sdk.AdjustEvent("ADJUST_EVENT_AMAZON_APP_FIRST_RUN"));
                    break;
                
                case AttributionEvent.AppFirstLevelComplete:
                    com.adjust.sdk.Adjust.trackEvent(new com.adjust.sdk.AdjustEvent("ADJUST_EVENT_AMAZON_FIRST_LEVEL_COMPLETE"));
                    break;
                
                case AttributionEvent.AppTenthLevelComplete:
                    com.adjust.sdk.Adjust.trackEvent(new com.adjust.sdk.AdjustEvent("ADJUST_EVENT_AMAZON_TENTH_LEVEL_COMPLETE"));
                    break;
                
                case AttributionEvent.AppFirstPurchaseMade:
                    com.adjust.sdk.Adjust.trackEvent(new com.adjust.sdk.AdjustEvent("ADJUST_EVENT_AMAZON_FIRST_PURCHASE_MADE"));
                    break;
                
                case AttributionEvent.ConnectedToFacebook:
                    com.adjust.sdk.Adjust.trackEvent(new com.adjust.sdk.AdjustEvent("ADJUST_EVENT_AMAZON_CONNECTED_TO_FACEBOOK"));
                    break;
                
                case AttributionEvent.CompleteLevel25:
                    com.adjust.sdk.Adjust.trackEvent(new com.adjust.sdk.AdjustEvent("ADJUST_EVENT_AMAZON_COMPLETE_LEVEL_25"));
                    break;
                
                case AttributionEvent.CompleteLevel35:
                    com.adjust.sdk.Adjust.trackEvent(new com.adjust.sdk.AdjustEvent("ADJUST_EVENT_AMAZON_COMPLETE_LEVEL_35"));
                    break;
                
                case AttributionEvent.CompleteLevel50:
                    com.adjust.sdk.Adjust.trackEvent(new com.adjust.sdk.AdjustEvent("ADJUST_EVENT_AMAZON_COMPLETE_LEVEL_50"));
                    break;
                
                case AttributionEvent.CompleteLevel100:
                    com.adjust.sdk.Adjust.trackEvent(new com.adjust.sdk.AdjustEvent("ADJUST_EVENT_AMAZON_COMPLETE_LEVEL_100"));
                    break;
                
                case AttributionEvent.CompleteLevel150:
                    com.adjust.sdk.Adjust.trackEvent(new com.adjust.sdk.AdjustEvent("ADJUST_EVENT_AMAZON_COMPLETE_LEVEL_150"));
                    break;
                
                case AttributionEvent.InvitedFriends:
                    com.adjust.sdk.Adjust.trackEvent(new com.adjust.sdk.AdjustEvent("ADJUST_EVENT_AMAZON_INVITED_FRIENDS"));
                    break;
                
                case AttributionEvent.WatchedTwoVideos:
                    com.adjust.sdk.Adjust.trackEvent(new com.adjust.sdk.AdjustEvent("ADJUST_EVENT_AMAZON_WATCHED_TWO_VIDEOS"));
                    break;
                
                case AttributionEvent.BeginThirdSession:
                    com.adjust.sdk.Adjust.trackEvent(new com.adjust.sdk.AdjustEvent("ADJUST_EVENT_AMAZON_BEGIN_THIRD_SESSION"));
                    break;
                }                
            }
            else
            {
                switch(atEv)
                {
                case AttributionEvent.AppFirstRun:
                    com.adjust.sdk.Adjust.trackEvent(new com.adjust.sdk.AdjustEvent("ADJUST_EVENT_APP_FIRST_RUN"));
                    break;
                
                case AttributionEvent.AppFirstLevelComplete:
                    com.adjust.sdk.Adjust.trackEvent(new com.adjust.sdk.AdjustEvent("ADJUST_EVENT_FIRST_LEVEL_COMPLETE"));
                    break;
                
                case AttributionEvent.AppTenthLevelComplete:
                    com.adjust.sdk.Adjust.trackEvent(new com.adjust.sdk.AdjustEvent("ADJUST_EVENT_TENTH_LEVEL_COMPLETE"));
                    break;
                
                case AttributionEvent.AppFirstPurchaseMade:
                    com.adjust.sdk.Adjust.trackEvent(new com.adjust.sdk.AdjustEvent("ADJUST_EVENT_FIRST_PURCHASE_MADE"));
                    break;
                
                case AttributionEvent.ConnectedToFacebook:
                    com.adjust.sdk.Adjust.trackEvent(new com.adjust.sdk.AdjustEvent("ADJUST_EVENT_CONNECTED_TO_FACEBOOK"));
                    break;
                
                case AttributionEvent.CompleteLevel25:
                    com.adjust.sdk.Adjust.trackEvent(new com.adjust.sdk.AdjustEvent("ADJUST_EVENT_COMPLETE_LEVEL_25"));
                    break;
                
                case AttributionEvent.CompleteLevel35:
                    com.adjust.sdk.Adjust.trackEvent(new com.adjust.sdk.AdjustEvent("ADJUST_EVENT_COMPLETE_LEVEL_35"));
                    break;
                
                case AttributionEvent.CompleteLevel50:
                    com.adjust.sdk.Adjust.trackEvent(new com.adjust.sdk.AdjustEvent("ADJUST_EVENT_COMPLETE_LEVEL_50"));
                    break;
                
                case AttributionEvent.CompleteLevel100:
                    com.adjust.sdk.Adjust.trackEvent(new com.adjust.sdk.AdjustEvent("ADJUST_EVENT_COMPLETE_LEVEL_100"));
                    break;
                
                case AttributionEvent.CompleteLevel150:
                    com.adjust.sdk.Adjust.trackEvent(new com.adjust.sdk.AdjustEvent("ADJUST_EVENT_COMPLETE_LEVEL_150"));
                    break;
                
                case AttributionEvent.InvitedFriends:
                    com.adjust.sdk.Adjust.trackEvent(new com.adjust.sdk.AdjustEvent("ADJUST_EVENT_INVITED_FRIENDS"));
                    break;
                
                case AttributionEvent.WatchedTwoVideos:
                    com.adjust.sdk.Adjust.trackEvent(new com.adjust.sdk.AdjustEvent("ADJUST_EVENT_WATCHED_TWO_VIDEOS"));
                    break;
                
                case AttributionEvent.BeginThirdSession:
                    com.adjust.sdk.Adjust.trackEvent(new com.adjust.sdk.AdjustEvent("ADJUST_EVENT_BEGIN_THIRD_SESSION"));
                    break;
                }               
            }

            // The flag is written only after both SDK calls return, so an exception from either
            // leaves it unset and a later call for the same event tries again.
            PlayerPrefsWrapper.SetInt("Attribution_" + attributionEventName, 1);
            PlayerPrefsWrapper.Save();
        }
    }

    /// <summary>
    /// Unlike DoAttribution, this has no once-only flag, so each call sends one revenue event. The
    /// amount is always labelled USD, so callers must pass a dollar value. receiptData must not be
    /// null, because its receipt text and transaction id are read directly and attached to the
    /// event.
    /// </summary>
    public void TrackRevenue(double priceInDollars, IAPReceiptData receiptData)
    {
        com.adjust.sdk.AdjustEvent revenueEvent;
        if(Singleton<BuildConfig>.Instance.GetAndroidAppStore() == BuildConfig.AndroidAppStore.Amazon)
            revenueEvent = new com.adjust.sdk.AdjustEvent("ADJUST_EVENT_AMAZON_REVENUE");
        else
            revenueEvent = new com.adjust.sdk.AdjustEvent("ADJUST_EVENT_REVENUE");

        revenueEvent.setRevenue(priceInDollars, "USD");
        revenueEvent.setReceipt(receiptData.ReceiptInfo, receiptData.TransactionIdentifier);

        com.adjust.sdk.Adjust.trackEvent(revenueEvent);
    }
}
