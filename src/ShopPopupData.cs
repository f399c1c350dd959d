using ZalviZo;

/// <summary>
/// Shows a shop pack's popup (ShopPopup for a regular pack, ShopOfferPopUp for an offer): the pack,
/// and where the shop was opened from, for the analytics of what the player does there.
/// </summary>
public class ShopPopupData : UIPopupData
{
    public ShopItemPack m_shopItem;

    public string m_analyticsSource;
}
