/*
 * Answers shop queries against the shop item config of Configuration.Current, covering regular
 * items, offers and non-consumable items. Every query returns null or zero when there is no
 * current configuration. An offer is linked to the regular item it replaces by its
 * IdOfPackToReplace matching that item's Id, and lookups run in both directions. Availability
 * combines eligibility with being purchasable by IAP or in-game currency; offers must also not be
 * fully owned.
 */
using ZalviZo;

public class ShopDataProvider : Singleton<ShopDataProvider>
{
    /// <summary>
    /// Works on the passed model, not on Configuration.Current. Null lists are skipped.
    /// </summary>
    public void UpdateShopItemsFromConfig(ShopItemConfigModel shopItemConfigModel)
    {
        if (shopItemConfigModel.ShopItems != null)
        {
            foreach (ShopItemPack shopItem in shopItemConfigModel.ShopItems)
            {
                shopItem.Initialise();
            }
        }
        if (shopItemConfigModel.Offers != null)
        {
            foreach (ShopItemPack offer in shopItemConfigModel.Offers)
            {
                offer.Initialise();
            }
        }
    }

    /// <summary>
    /// Scans the whole list without stopping, so if several items share the UpgradeID the last one
    /// is returned. Returns null when none matches.
    /// </summary>
    public NonConsumableItem GetNonConsumableItemById(string id)
    {
        NonConsumableItem result = null;
        if (Configuration.Current != null)
        {
            for (int i = 0; i < Configuration.Current.ShopItemConfig.NonConsumableItems.Count; i++)
            {
                if (Configuration.Current.ShopItemConfig.NonConsumableItems[i].UpgradeID == id)
                {
                    result = Configuration.Current.ShopItemConfig.NonConsumableItems[i];
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Ownership isn't checked for regular items; only eligibility and whether the item can be
    /// purchased either way count.
    /// </summary>
    public int GetNumberOfAvailableShopItems()
    {
        int num = 0;
        if (Configuration.Current != null)
        {
            for (int i = 0; i < Configuration.Current.ShopItemConfig.ShopItems.Count; i++)
            {
                ShopItemPack shopItemPack = Configuration.Current.ShopItemConfig.ShopItems[i];
                if (shopItemPack.GetIsEligible() && (shopItemPack.GetIsValidIAP() || shopItemPack.GetIsValidInGameCurrencyPurchase()))
                {
                    num++;
                }
            }
        }
        return num;
    }

    /// <summary>
    /// An offer still counts while at least one of its non-consumables is unowned; for example, a
    /// pack of three with two owned still counts.
    /// </summary>
    public int GetNumberOfAvailableOffers()
    {
        int num = 0;
        if (Configuration.Current != null)
        {
            for (int i = 0; i < Configuration.Current.ShopItemConfig.Offers.Count; i++)
            {
                ShopItemPack shopItemPack = Configuration.Current.ShopItemConfig.Offers[i];
                if (shopItemPack.GetIsEligible())
                {
                    if (!shopItemPack.GetDoesPlayerOwnAllNonconsumablesFromThisPack() && (shopItemPack.GetIsValidIAP() || shopItemPack.GetIsValidInGameCurrencyPurchase()))
                    {
                        num++;
                    }
                }
            }
        }
        return num;
    }

    /// <summary>
    /// Uses the same test as GetNumberOfAvailableOffers and returns the first match in list order.
    /// </summary>
    public ShopItemPack GetFirstEligibleOffer()
    {
        ShopItemPack result = null;
        if (Configuration.Current != null)
        {
            for (int i = 0; i < Configuration.Current.ShopItemConfig.Offers.Count; i++)
            {
                ShopItemPack shopItemPack = Configuration.Current.ShopItemConfig.Offers[i];
                if (shopItemPack.GetIsEligible() && !shopItemPack.GetDoesPlayerOwnAllNonconsumablesFromThisPack() && (shopItemPack.GetIsValidIAP() || shopItemPack.GetIsValidInGameCurrencyPurchase()))
                {
                    result = shopItemPack;
                    break;
                }
            }
        }
        return result;
    }

    public bool GetDoesActiveOfferExistForShopItemPack(ShopItemPack shopItem)
    {
        return GetCurrentOfferForShopItemPack(shopItem) != null;
    }

    /// <summary>
    /// Returns the first eligible, purchasable offer whose IdOfPackToReplace equals the item's Id;
    /// ownership isn't checked. Offers without a replacement ID never match.
    /// </summary>
    public ShopItemPack GetCurrentOfferForShopItemPack(ShopItemPack shopItem)
    {
        ShopItemPack result = null;
        if (Configuration.Current != null)
        {
            foreach (ShopItemPack offer in Configuration.Current.ShopItemConfig.Offers)
            {
                if (offer.IdOfPackToReplace != null && offer.IdOfPackToReplace == shopItem.Id && offer.GetIsEligible() && (offer.GetIsValidIAP() || offer.GetIsValidInGameCurrencyPurchase()))
                {
                    result = offer;
                    break;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// The reverse lookup returns the first regular item whose Id equals the offer's
    /// IdOfPackToReplace, regardless of eligibility. It returns null for an offer that names no
    /// item.
    /// </summary>
    public ShopItemPack GetShopItemForOffer(ShopItemPack offer)
    {
        ShopItemPack result = null;
        if (Configuration.Current != null)
        {
            if (offer.IdOfPackToReplace != null)
            {
                foreach (ShopItemPack shopItem in Configuration.Current.ShopItemConfig.ShopItems)
                {
                    if (shopItem.Id == offer.IdOfPackToReplace)
                    {
                        result = shopItem;
                        break;
                    }
                }
            }
        }
        return result;
    }
}
