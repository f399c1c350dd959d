using UnityEngine;
using ZalviZo;

/// <summary>
/// Popup that shows one shop offer from the ShopPopupData it is set up with.
/// </summary>
public class ShopOfferPopUp : ZalviZo.UIPopUp
{
    [SerializeField]
    private GameObject m_offerItemPrefab = null;

    [SerializeField]
    private LayoutGrid m_layoutGrid = null;

    [SerializeField]
    private tk2dUIItem m_dismissUiItem = null;

    private ShopItemPack m_currentItem;

    private string m_analyticsSource;

    public override void SetupPopup(ZalviZo.UIPopupData data)
    {
        base.SetupPopup(data);

        // Data must be a ShopPopupData; any other type makes the cast null and this line throws.
        m_currentItem = (data as ShopPopupData).m_shopItem;
        m_analyticsSource = (data as ShopPopupData).m_analyticsSource;
        // The offer is only shown when the player is eligible and does not already own every
        // non-consumable in the pack; otherwise the grid stays empty.
        if (m_currentItem.GetIsEligible() && !m_currentItem.GetDoesPlayerOwnAllNonconsumablesFromThisPack())
        {
            GameObject offerItemObject = SpawningHelpers.InstantiateUnderWithIdentityTransforms(m_offerItemPrefab, m_layoutGrid.transform);
            var detailDisplay = offerItemObject.GetComponent<OfferDetailDisplay>();

            detailDisplay.Initialise(m_currentItem , Data.Prefab, m_analyticsSource);
        }

        m_layoutGrid.RepositionChildren();
        // Subscribed on every SetupPopup call and never removed, so repeated setup adds extra
        // handlers.
        m_dismissUiItem.OnClick += HandleCloseButtonClicked;
    }

    private void HandleCloseButtonClicked ()
    {
        // The close event is sent only when the remote setting exists and is true.
        if (Singleton<AppConfiguration>.Instance.GetConfigurationBool("SendShopOpenCloseEvents").HasValue &&
            Singleton<AppConfiguration>.Instance.GetConfigurationBool("SendShopOpenCloseEvents").Value) 
        {
            AmplitudeAnalytics.Instance.CloseShopItemWithoutPurchase (m_currentItem, m_analyticsSource);
        }
        DismissPopup();
    }
}
