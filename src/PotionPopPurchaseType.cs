/// <summary>
/// Purchase types of a PotionPopOfferType by what the player gets for real money. A currency pack
/// (PurchaseTypes.HardCurrencyPurchase) pays currency straight into the balance, so it is the one
/// whose purchase is answered with the received-currency popup; other offers (shop packs sold
/// through the store) hand out their contents themselves.
/// </summary>
public static class PotionPopPurchaseType
{
    public const PotionPopOfferType.PurchaseTypes RealCurrency = PotionPopOfferType.PurchaseTypes.HardCurrencyPurchase;
}
