using UnityEngine;
using ZalviZo;

/// <summary>
/// Popup that shows one regular shop pack, in a ShopItemDetailDisplay, from the ShopPopupData it is
/// set up with. Offer packs have their own popup (ShopOfferPopUp).
/// </summary>
public class ShopPopup : UIPopUp
{
    /// <summary>A prefab holding a ShopItemDetailDisplay.</summary>
    [SerializeField]
    private GameObject m_itemDetailPrefab = null;

    [SerializeField]
    private LayoutGrid m_layoutGrid = null;

    [SerializeField]
    private tk2dUIItem m_dismissUiItem = null;

    private ShopItemPack m_currentItem;

    private string m_analyticsSource;

    public override void SetupPopup(UIPopupData data)
    {
        base.SetupPopup(data);

        ShopPopupData shopPopupData = (ShopPopupData)data;
        m_currentItem = shopPopupData.m_shopItem;
        m_analyticsSource = shopPopupData.m_analyticsSource;

        // The detail display shows an owned pack itself, without its buy button; its cancelled
        // purchase shows this popup again from Data.Prefab.
        GameObject itemDetailObject = SpawningHelpers.InstantiateUnderWithIdentityTransforms(m_itemDetailPrefab, m_layoutGrid.transform);
        itemDetailObject.GetComponent<ShopItemDetailDisplay>().Initialise(m_currentItem, Data.Prefab, m_analyticsSource);
        m_layoutGrid.RepositionChildren();

        m_dismissUiItem.OnClick += HandleCloseButtonClicked;
    }

    private void HandleCloseButtonClicked()
    {
        if (Singleton<AppConfiguration>.Instance.GetConfigurationBool("SendShopOpenCloseEvents").HasValue &&
            Singleton<AppConfiguration>.Instance.GetConfigurationBool("SendShopOpenCloseEvents").Value)
        {
            Singleton<AmplitudeAnalytics>.Instance.CloseShopItemWithoutPurchase(m_currentItem, m_analyticsSource);
        }
        DismissPopup();
    }
}
