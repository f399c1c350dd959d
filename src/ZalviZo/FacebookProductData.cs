/*
 * Parses a Graph product response into currency and amount prices, read from data.price as a list
 * of entries with "currency" and "amount". It looks up the amount for the main currency reported
 * by the IAPOffers singleton.
 */
using Facebook.MiniJSON;
using Facebook.Unity;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ZalviZo
{
    public class FacebookProductData
    {
        private class PriceData
        {
            public string CurrencyCode;
            public double Amount;

            public PriceData(string cc, double a)
            {
                CurrencyCode = cc;
                Amount = a;
            }
        }

        private List<PriceData> m_prices;

        public FacebookProductData(IGraphResult graphResponse)
        {
            m_prices = new List<PriceData>();

            var rdata = graphResponse.ResultDictionary;

            object price = null;
            object datum = null;

            // Requires "data" to be a dictionary that holds a "price" list; otherwise the price
            // list stays empty.
            if( rdata.TryGetValue("data", out datum) && ((rdata as Dictionary<string, object>)["data"] as Dictionary<string, object>).TryGetValue("price", out price))
            {
                var currency = Singleton<IAPOffers>.Instance.MainCurrencyType;

                foreach(var data in price as List<object>)
                {
                    //These *should* always be present..
                    object currencyCode = null;
                    object amount = null;
                    // Entries missing either key are skipped.
                    if( (data as Dictionary<string, object>).TryGetValue("currency", out currencyCode) && (data as Dictionary<string, object>).TryGetValue("amount", out amount) )
                    {
                        // Accepts a boxed number or a numeric string, so "0.99" becomes 0.99.
                        var amt = Convert.ToDouble(amount);
                        m_prices.Add(new PriceData( (string)currencyCode, amt ));
                    }
                }
            }
        }

        /// <summary>
        /// Checks only for "data", not for "price".
        /// </summary>
        public static bool IsValidProductData(IGraphResult graphResponse)
        {
            return graphResponse.ResultDictionary.ContainsKey("data");
        }

        public double GetPriceForCurrencyCode()
        {
            var pd = m_prices.Find( priceData=> priceData.CurrencyCode == Singleton<IAPOffers>.Instance.MainCurrencyType);
            if(pd != null)
            {
                return pd.Amount;
            }

            // Also returned when no entry matches, so 0 cannot tell a free product from a missing
            // price.
            return 0.0;
        }
    }
}
