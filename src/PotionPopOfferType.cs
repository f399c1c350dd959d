/*
 * Describes a purchasable in-app offer loaded from JSON, holding its display texts, icon, banner
 * and the currency it grants. After a successful purchase it awards the amount given by its
 * conclusion in its currency, then saves with an upload to the server. An offer is eligible only
 * when every listed condition holds.
 */
using Newtonsoft.Json;
using ZalviZo;
using System.Collections.Generic;

[JsonObject(
MemberSerialization.OptIn)]
public class PotionPopOfferType : IAPOfferType
{
    public enum PurchaseTypes
    {
        HardCurrencyPurchase,
        Other
    };

    [JsonProperty]
    public PurchaseTypes PurchaseType;

    [JsonProperty]
    public string Description;

    [JsonProperty]
    public string StrikethroughText;

    [JsonProperty]
    public PurchaseCurrency CurrencyType;

    [JsonProperty]
    public EligibilityConclusionInt CurrencyAmountConclusion;

    [JsonProperty]
    public bool IsSpecialOffer;

    [JsonProperty]
    public string IconTextureID;

    [JsonProperty]
    public bool ShowBanner;

    [JsonProperty]
    public string BannerText;

    [JsonProperty]
    public string BannerTextureID;

    [JsonProperty]
    public List<EligibilityCondition> m_eligibilityConditions;

    public override void PurchaseSuccessHandler(IAPReceiptData data)
    {
        CurrencyManager.Instance.AwardCurrency(CurrencyType, CurrencyAmountConclusion.GetValue());

        SaveData.Instance.SaveModels(SaveData.SaveType.SyncUpToServer, false, null);
    }

    public bool IsEligible()
    {
        // Starts as eligible, so a null or empty condition list makes the offer eligible.
        bool isEligible = true;

        if (m_eligibilityConditions != null)
        {
            foreach (EligibilityCondition eligibilityCondition in m_eligibilityConditions)
            {
                // &= does not short-circuit, so each condition's GetIsValid still runs after one
                // fails. For example, conditions true, false, true give false.
                isEligible &= eligibilityCondition.GetIsValid();
            }
        }

        return isEligible;
    }

    public override string ToString()
    {
        return string.Format("[PotionPopOfferType CurrencyType={0} CurrencyAmount={1}]", CurrencyType, CurrencyAmountConclusion.GetValue());
    }
}
