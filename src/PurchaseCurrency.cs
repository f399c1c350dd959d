/// <summary>
/// The two in-game currencies: hard currency (gems, also bought with real money) and soft
/// currency (beans, earned in play). Costs, rewards and balances name one of them; data files may
/// give it by name or by number, so the order of the members is kept.
/// </summary>
public enum PurchaseCurrency
{
    HardCurrency,
    SoftCurrency
}
