/*
 * Adds cooldown hours, normal and upgraded, to a boost's JSON data; the getters return them
 * unchanged.
 */
using Newtonsoft.Json;
using UnityEngine;

[JsonObject(MemberSerialization.OptIn)]
public abstract class InGameBoostData : BoostData
{
    [JsonProperty]
    public int CooldownTimeInHours;

    [JsonProperty]
    public int UpgradedCooldownTimeInHours;

    public int GetCooldownTimeInHours()
    {
        return CooldownTimeInHours;
    }

    public int GetUpgradedCooldownTimeInHours()
    {
        return UpgradedCooldownTimeInHours;
    }
}
