/*
 * Describes one purchasable boost loaded from JSON with opt-in serialization, so only the
 * [JsonProperty] fields are read or written. The getters return those fields unchanged.
 */
using Newtonsoft.Json;
using UnityEngine;

[JsonObject(MemberSerialization.OptIn)]
public class BoostData
{
    [JsonProperty]
    public int UnlockLevel;

    [JsonProperty]
    public BoostType BoostType;

    [JsonProperty]
    public int NumberToPurchase;

    [JsonProperty]
    public int CostInSoftCurrency;

    [JsonProperty]
    public PurchaseCurrency PurchaseCurrency;

    public PurchaseCurrency GetPurchaseCurrency()
    {
        return PurchaseCurrency;
    }

    /// <summary>
    /// Returns the soft-currency figure whatever PurchaseCurrency says.
    /// </summary>
    public int GetCost()
    {
        return CostInSoftCurrency;
    }

    public int GetNumberToPurchase()
    {
        return NumberToPurchase;
    }

    public BoostType GetBoostType()
    {
        return BoostType;
    }
}
