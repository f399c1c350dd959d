namespace Spitfire
{
    /// <summary>
    /// One price of a product: an amount in one currency, whose id is compared as currency.ToString()
    /// against CommerceMethods.CoinsCurrencyID ("1") or IAPCurrencyID ("3").
    /// </summary>
    public class CommercePrice
    {
        public long amount { get; set; }
        public int currency { get; set; }
    }
}
