/*
 * Subscribes at Start to purchase, screen-shown and round-begin events, and records each one as a
 * short text breadcrumb with HelpshiftManager. The handlers are attached once in Start and are not
 * detached in this class.
 */
using ZalviZo;

public class HelpshiftBreadcrumbProvider : Singleton<HelpshiftBreadcrumbProvider>
{
    private void Start()
    {
        IAPOffers.Instance.OnSuccessfulPurchaseMade += (IAPOfferType arg1, IAPReceiptData arg2) =>
        {
            HelpshiftManager.Instance.LayBreadcrumb("[IAP] OnSuccessfulPurchaseMade: " + arg1.OfferText);
        };
        
        IAPOffers.Instance.OnPurchaseFailure += (IAPOfferType arg1, System.Collections.Generic.Dictionary<string, object> data) =>
        {
            // The reason comes from the data's "reason" entry, or is left empty when that key is
            // absent.
            HelpshiftManager.Instance.LayBreadcrumb("[IAP] OnPurchaseFailure: " + arg1.OfferText + " - Reason: " + (data.ContainsKey("reason") ? data["reason"] : ""));
        };
        
        IAPOffers.Instance.OnPurchaseCancelled += (IAPOfferType arg1, System.Collections.Generic.Dictionary<string, object> data) =>
        {
            HelpshiftManager.Instance.LayBreadcrumb("[IAP] OnPurchaseCancelled: " + arg1.OfferText + " - Reason: " + (data.ContainsKey("reason") ? data["reason"] : ""));
        };

        UIScreenManager.Instance.OnScreenShown += (UIScreen screen) =>
        {
            // Null screens produce no breadcrumb.
            if(screen != null)
            {
                HelpshiftManager.Instance.LayBreadcrumb("[ScreenShown] " + screen.name);
            }
        };

        GameFlowCoordinator.Instance.OnRoundBegin += () =>
        {
            // Round breadcrumbs carry the id of the currently selected level.
            HelpshiftManager.Instance.LayBreadcrumb("[OnRoundBegin] Level:" + SelectedLevel.Instance.Get().GetId());
        };
    }
}
