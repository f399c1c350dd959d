/*
 * JSON model of the shop configuration: non-consumable items, shop item packs and offers, with
 * only these three lists read or written.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

[JsonObject(MemberSerialization.OptIn)]
public class ShopItemConfigModel
{
    [JsonProperty]
    public List<NonConsumableItem> NonConsumableItems;

    [JsonProperty]
    public List<ShopItemPack> ShopItems;

    [JsonProperty]
    public List<ShopItemPack> Offers;
}
