/*
 * Describes a permanent upgrade read from JSON, where only fields marked as JSON properties are
 * serialised. It checks its eligibility conditions and, when awarded, records the upgrade in save
 * data and posts two audio events.
 */
using System.Collections.Generic;
using ZalviZo;
using UnityEngine;
using System;

[Serializable]
[Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.OptIn)]
public class NonConsumableItem
{
    [Newtonsoft.Json.JsonProperty]
    public string UpgradeID;

    [Newtonsoft.Json.JsonProperty]
    public List<EligibilityCondition> EligibilityConditions;

    /// <summary>
    /// Returns true if the pack is eligible for display in the shop.
    /// </summary>
    public bool GetIsEligible() {
        // Every condition must hold. The loop stops at the first invalid one, and an empty list
        // counts as eligible.
        bool isEligible = true;
        foreach (EligibilityCondition eligibilityCondition in EligibilityConditions) {
            if (!eligibilityCondition.GetIsValid()) {
                isEligible = false;
                break;
            }
        }
        return isEligible;
    }

    public void AwardNonConsumableItem()
    {
        SaveData.Instance.BoostModel.SetHasPurchasedPermanentUpgrade(true, UpgradeID);

        WingroveAudio.WingroveRoot.Instance.PostEvent("BUYPERMANENT");
        WingroveAudio.WingroveRoot.Instance.PostEvent("BUYPERMANENTMUSICOFF");
    }
}
