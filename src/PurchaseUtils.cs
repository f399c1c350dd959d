/*
 * Returns the offer's percentage saving over the item, floored, converting the item's cost into
 * the offer's currency when they differ; for example, costs 200 and 150 give 25.
 */
using UnityEngine;
using ZalviZo;

public static class PurchaseUtils
{
	public static int GetPercentageDiscount(ShopItemPack item, ShopItemPack offer)
	{
		int num = 0;
		if (item.Currency == offer.Currency)
		{
			num = item.Cost;
		}
		else
		{
			num = CurrencyManager.Instance.ConvertCurrency(item.Cost, offer.Currency);
		}
		int result = Mathf.FloorToInt(100f - (float)offer.Cost / (float)num * 100f);
		return result;
	}
}
