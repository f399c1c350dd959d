/*
 * Describes one shop pack loaded from JSON: its text and textures, its price in in-game currency
 * or through an IAP reference, its eligibility rules, and the non-consumable items, consumable
 * rewards and timed bonuses it grants. Only fields marked JsonProperty are deserialized.
 * Initialise must then resolve NonConsumableItemIds into NonConsumableItems; until it has, the
 * eligibility and unlock-popup checks return false. A pack can also be an offer, whose remaining
 * time comes from the earliest expiry among its eligibility conditions.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;
using ZalviZo;
using System;

[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class ShopItemPack
{
    #region Variables

    [JsonProperty] public string Id;
    [JsonProperty] public string Title;
    [JsonProperty] public string Description;
    [JsonProperty] public string StrikethroughText;
    [JsonProperty] public string IconTextureID;
    [JsonProperty] public string FallbackIconTextureID;
    [JsonProperty] public string OfferButtonTextureID;
    [JsonProperty] public PurchaseCurrency Currency;
    [JsonProperty] public int Cost;
    [JsonProperty] public InAppProductReference IAPReference;
    [JsonProperty] public bool ShowBanner;
    [JsonProperty] public string BannerText;
    [JsonProperty] public string BannerTextureID;
    [JsonProperty] public bool DontShowAlertWhenAvailable;

    [JsonProperty] public List<EligibilityCondition> ShowPopupEligibilityConditions;
    [JsonProperty] public string UnlockPopupTitle;
    [JsonProperty] public string UnlockPopupDescription;

    [JsonProperty] public bool PackEligibilityOverridesUpgradeEligibility;
    [JsonProperty] public List<EligibilityCondition> EligibilityConditions;
    [JsonProperty] public bool HidePackIfNotEligible;

    [JsonProperty] public List<string> NonConsumableItemIds;
    [JsonProperty] public List<PlayerReward> ConsumableItems;
    [JsonProperty] public List<TimedBonus> TimedBonuses;

    // Offer-specific variables
    [JsonProperty] public bool IsOffer;
    [JsonProperty] public string IdOfPackToReplace;
    [JsonProperty] public bool ShowOfferDiscountBanner;
    [JsonProperty] public string DiscountOfferBannerText;
    [JsonProperty] public string DiscountOfferBannerTextureID;

    /// <summary>
    /// Not read from JSON; filled only by Initialise from NonConsumableItemIds.
    /// </summary>
    public List<NonConsumableItem> NonConsumableItems = new List<NonConsumableItem>();

    /// <summary>
    /// Set by Initialise only when NonConsumableItemIds is non-null, so a pack with no id list
    /// stays uninitialised and is never eligible.
    /// </summary>
    bool m_initialised = false;

    #endregion // Variables

    public const string NO_ID_SPECIFIED = "NO ID SPECIFIED";

    public void Initialise()
    {
        // Clearing first makes repeated calls rebuild the list instead of appending duplicates.
        // Ids the provider cannot resolve are logged and skipped.
        NonConsumableItems.Clear();
        if (NonConsumableItemIds != null)
        {
			foreach (string itemId in NonConsumableItemIds)
			{
				NonConsumableItem upgrade = ZalviZo.Singleton<ShopDataProvider>.Instance.GetNonConsumableItemById(itemId);
                if (upgrade != null)
                {
					NonConsumableItems.Add(upgrade);
                }
                else
                {
                    DebugLog.LogError("ShopItemPack " + this.Id + " is trying to add an invalid nonconsumable item with id of " + itemId);
                }
            }

            m_initialised = true;
        }
    }

    public bool GetIsValidInGameCurrencyPurchase()
    {
		// A Cost of 0 or below means the pack is not bought with in-game currency.
		return (Cost > 0);
	}

    public bool GetIsValidIAP()
    {
		// Both the reference and the offer it resolves to must exist.
		return IAPReference != null && IAPReference.GetIAPOffer() != null;
	}

    public PotionPopOfferType GetIAPOfferIfExists()
    {
		if (IAPReference != null)
        {
			return IAPReference.GetIAPOffer();    
        }
        else
        {
			return null;    
        }
	}

    /// <summary>
    /// All EligibilityConditions must pass, and a null list counts as having none. When
    /// PackEligibilityOverridesUpgradeEligibility is set, that result is returned alone. Otherwise
    /// every non-consumable item must also be eligible, and an empty item list passes.
    /// </summary>
    public bool GetIsEligible()
    {
		if (m_initialised == false)
        {
			return false;
        }

        bool conditionsValid = true;
        foreach (EligibilityCondition upgradeEligibilityCondition in EligibilityConditions ?? new List<EligibilityCondition>())
        {
            if (!upgradeEligibilityCondition.GetIsValid())
            {
                conditionsValid = false;
                break;
            }
        }

        if (PackEligibilityOverridesUpgradeEligibility)
        {
            return conditionsValid;
        }

        bool eligibileItems = true;
        foreach (NonConsumableItem item in NonConsumableItems)
        {
            if (!item.GetIsEligible())
            {
                eligibileItems = false;
                break;
            }
        }

        return conditionsValid && eligibileItems;
	}

    /// <summary>
    /// A null ShowPopupEligibilityConditions list is skipped, so the pack only has to pass
    /// GetIsEligible.
    /// </summary>
    public bool GetShouldShowUnlockPopup()
    {
		if (m_initialised == false)
        {
			return false;
        }

        if (DontShowAlertWhenAvailable)
        {
            return false;
        }
        
        bool conditionsValid = true;

        if (this.ShowPopupEligibilityConditions != null)
        {
            foreach (EligibilityCondition upgradeEligibilityCondition in ShowPopupEligibilityConditions)
            {
                if (!upgradeEligibilityCondition.GetIsValid())
                {
                    conditionsValid = false;
                    break;
                }
            }
        }

        return conditionsValid && GetIsEligible();
    }

	/// <summary>
	/// Grants the non-consumables, starts each consumable reward as a coroutine on CurrencyManager,
	/// awards the timed bonuses, then saves with a sync up to the server. Null consumable or bonus
	/// lists are treated as empty.
	/// </summary>
	public void HandlePurchase()
    {
		foreach (NonConsumableItem upgrade in NonConsumableItems)
        {
			upgrade.AwardNonConsumableItem();
		}

        foreach (PlayerReward playerReward in ConsumableItems ?? new List<PlayerReward>())
        {
			Singleton<CurrencyManager>.Instance.StartCoroutine( playerReward.AwardReward() );
		}

        foreach (TimedBonus timedBonus in TimedBonuses ?? new List<TimedBonus>())
        {
			timedBonus.AwardTimedBonus();
		}

        Singleton<SaveData>.Instance.SaveModels(SaveData.SaveType.SyncUpToServer, false, null);
    }

	/// <summary>
	/// Returns true when save data is not initialised or has no boost model, and also when the pack
	/// has no non-consumables. Otherwise it returns true only if every item's UpgradeID is a
	/// purchased permanent upgrade.
	/// </summary>
	public bool GetDoesPlayerOwnAllNonconsumablesFromThisPack()
	{
        bool playerOwnsAllNonconsumables = true;
        if (Singleton<SaveData>.Instance.Initialised && Singleton<SaveData>.Instance.BoostModel != null)
        {
            foreach (NonConsumableItem nonconsumableItem in NonConsumableItems)
            {
                if (!Singleton<SaveData>.Instance.BoostModel.GetHasPurchasedPermanentUpgrade(nonconsumableItem.UpgradeID))
                {
                    playerOwnsAllNonconsumables = false;
                    break;
                }
            }
        }

        return playerOwnsAllNonconsumables;
    }

    /// <summary>
    /// Counterpart of the check above. It returns false when save data is unavailable or the list
    /// is empty, and true as soon as one item's UpgradeID is owned.
    /// </summary>
    public bool GetDoesPlayerOwnAnyNonconsumablesFromThisPack()
    {
        bool playerOwnsAnyNonconsumables = false;
        if (Singleton<SaveData>.Instance.Initialised && Singleton<SaveData>.Instance.BoostModel != null)
        {
            foreach (NonConsumableItem nonconsumableItem in NonConsumableItems)
            {
                if (Singleton<SaveData>.Instance.BoostModel.GetHasPurchasedPermanentUpgrade(nonconsumableItem.UpgradeID))
                {
                    playerOwnsAnyNonconsumables = true;
                    break;
                }
            }
        }

        return playerOwnsAnyNonconsumables;
    }

    /// <summary>
    /// Zero for non-offers. For offers it is the earliest expiry among the eligibility conditions
    /// minus the current UTC time; expiries 2 and 5 hours away give about 2 hours. With no expiring
    /// condition DateTime.MaxValue is used, giving a very large span, and an expired offer gives a
    /// negative span.
    /// </summary>
    public TimeSpan GetOfferTimeRemaining()
    {
        TimeSpan offerTimeRemaining = new TimeSpan(0, 0, 0);

        if (IsOffer)
        {
            DateTime offerExpiryDate = DateTime.MaxValue;
            foreach (EligibilityCondition condition in EligibilityConditions ?? new List<EligibilityCondition>())
            {
                DateTime? expiry = condition.GetEligibilityExpiry();
                if (expiry != null && expiry.Value < offerExpiryDate)
                {
                    offerExpiryDate = expiry.Value;
                }
            }

            offerTimeRemaining = offerExpiryDate - DateTime.UtcNow;
        }

        return offerTimeRemaining;
    }
}
