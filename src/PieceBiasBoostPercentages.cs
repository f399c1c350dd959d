/*
 * Holds the percentage increases for one, two or three concurrent boosts; the initializers apply
 * when JSON omits a field.
 */
using Newtonsoft.Json;
using UnityEngine;


[JsonObject(MemberSerialization.OptIn)]
public class PieceBiasBoostPercentages
{
    [JsonProperty]
    public float m_increaseWhenOneBoostUsed = 41f;
    [JsonProperty]
    public float m_increaseWhenTwoBoostsUsed = 60f;
    [JsonProperty]
    public float m_increaseWhenThreeBoostsUsed = 70;
}
