/*
 * Holds the cost, purchase currency and move count of a continue; OptIn serializes only the three
 * JsonProperty fields.
 */
using Newtonsoft.Json;

[JsonObject(MemberSerialization.OptIn)]
public class Continue
{
    [JsonProperty]
    public int m_cost;
    
    [JsonProperty]
    public PurchaseCurrency m_purchaseCurrency;
    
    [JsonProperty]
    public int m_numberOfMoves;
}
