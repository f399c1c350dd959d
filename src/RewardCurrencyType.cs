/// <summary>
/// The currencies by the name of what a gem pack pays out, for code that asks whether an offer's
/// currency (a PurchaseCurrency) is gems.
/// </summary>
public static class RewardCurrencyType
{
    public const PurchaseCurrency Gems = PurchaseCurrency.HardCurrency;
}
