/// <summary>
/// How a cost stands against the player's balances (CurrencyManager.GetPlayerCanAffordOrConvertState),
/// which picks the steps of a purchase sequence.
/// </summary>
public enum PlayerCanAffordOrConvertStates
{
    /// <summary>The balance of the cost's own currency covers it.</summary>
    AnyCurrencyCanAffordOriginal,

    /// <summary>A soft currency cost is short, and the gems held cover the shortfall.</summary>
    SoftCurrencyCanAffordToTopUp,

    /// <summary>A soft currency cost is short, and the gems held do not cover the shortfall either.</summary>
    SoftCurrencyCannotAffordToTopUp,

    /// <summary>A hard currency cost is short; hard currency has nothing to be topped up from.</summary>
    HardCurrencyCannotAffordOriginal
}
