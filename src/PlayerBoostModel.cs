/*
 * Holds the player's boost state: recharge start times, free continues, permanent upgrades and
 * timed bonus expiries. It is saved both as a Parse object, through the Get/SetProperty fields,
 * and as local JSON. The upgrade list and the bonus dictionary are JSON-only, and each is mirrored
 * by a Parse-only string field that holds its JSON text. OnPostLoad migrates data saved by older
 * versions, then copies collections into strings after a local load or strings into collections
 * after a server load. UpdateLocalProperties stamps the current version, rebuilds the collections
 * from the strings and sets the Parse ACL. Changing an upgrade or bonus re-serializes its string
 * field at once.
 */
using UnityEngine;
using System.Collections.Generic;
using Parse;
using ZalviZo;
using Newtonsoft.Json;
using System;

// If you change this class, increment the version number (see VersionNumber.cs)
[ParseClassName("PlayerBoost")]
[JsonObject(MemberSerialization.OptIn)]
public class PlayerBoostModel : ParseObject, ISaveableModel
{
	/// <summary>
	/// JSON-only; the Parse copy is PermanentUpgradesPurchasedString, and the two are kept equal by
	/// the add, remove and load methods.
	/// </summary>
	[JsonProperty]
	public List<string> PermanentUpgradesPurchased;

	/// <summary>
	/// Expiry times are UTC, because AwardTimedBonus builds them from DateTime.UtcNow.
	/// </summary>
	[JsonProperty]
	public Dictionary<TimedBonusTypes, DateTime> TimedBonusExpiryTimes;

	/// <summary>
	/// A value means the boost is recharging from that start time; null means it is not.
	/// </summary>
	[ParseFieldName("swapPiecesBoostRegenTime")]
	[JsonProperty]
	public DateTime? SwapPiecesBoostRegenTime
	{
		get { return GetProperty<DateTime?>("SwapPiecesBoostRegenTime"); }
		set { SetProperty<DateTime?>(value, "SwapPiecesBoostRegenTime"); }
	}

	[JsonProperty]
	public bool SwapPieceBoostWasRecharged { get; set; }

	[JsonProperty]
	public bool RemovePieceBoostWasRecharged { get; set; }

	[ParseFieldName("removePieceBoostRegenTime")]
	[JsonProperty]
	public DateTime? RemovePieceBoostRegenTime
	{
		get { return GetProperty<DateTime?>("RemovePieceBoostRegenTime"); }
		set { SetProperty<DateTime?>(value, "RemovePieceBoostRegenTime"); }
	}

	[ParseFieldName("freeContinues")]
	[JsonProperty]
	public int FreeContinues
	{
		get { return GetProperty<int>("FreeContinues"); }
		set { SetProperty<int>(value, "FreeContinues"); }
	}

	[ParseFieldName("freeContinueRegenTime")]
	[JsonProperty]
	public DateTime? FreeContinueRegenTime
	{
		get { return GetProperty<DateTime?>("FreeContinueRegenTime"); }
		set { SetProperty<DateTime?>(value, "FreeContinueRegenTime"); }
	}

	[ParseFieldName("tappableImps")]
	[JsonProperty]
	public int TappableImps
	{
		get { return GetProperty<int>("TappableImps"); }
		set { SetProperty<int>(value, "TappableImps"); }
	}

	[ParseFieldName("tappableImpRegenTime")]
	[JsonProperty]
	public DateTime? TappableImpRegenTime
	{
		get { return GetProperty<DateTime?>("TappableImpRegenTime"); }
		set { SetProperty<DateTime?>(value, "TappableImpRegenTime"); }
	}

	/// <summary>
	/// Parse-only JSON text of PermanentUpgradesPurchased; it has no JsonProperty, so a local load
	/// leaves it to be rebuilt in OnPostLoad.
	/// </summary>
	[ParseFieldName("permanentUpgradesPurchased")]
	public string PermanentUpgradesPurchasedString
	{
		get { return GetProperty<string>("PermanentUpgradesPurchasedString"); }
		set { SetProperty<string>(value, "PermanentUpgradesPurchasedString"); }
	}

	[ParseFieldName("timedBonusExpiryTimes")]
	public string TimedBonusExpiryTimesString
	{
		get { return GetProperty<string>("TimedBonusExpiryTimesString"); }
		set { SetProperty<string>(value, "TimedBonusExpiryTimesString"); }
	}

	[ParseFieldName("preGameBoostCount_ImpTreats")]
	[JsonProperty]
	public int PreGameBoostCount_ImpTreats
	{
		get { return GetProperty<int>("PreGameBoostCount_ImpTreats"); }
		set	{ SetProperty<int>(value, "PreGameBoostCount_ImpTreats"); }
	}

	[JsonProperty]
	public string ParseObjectId
	{
		get { return this.ObjectId; }
		// Only fills an empty ObjectId, so restoring a local JSON copy can supply the id but never
		// replace one Parse has already assigned.
		set
		{
			if(string.IsNullOrEmpty(this.ObjectId))
			{
				this.ObjectId = value;
			}
		}
	}

    [JsonProperty]
    public DateTime OfferPopupLastSeen { get; private set; }

	[JsonProperty]
	public int VersionNumberMajor { get; private set; }
	
	[JsonProperty]
	public int VersionNumberMinor { get; private set; }
	

	#region ISaveableModel methods and properties

	public void SetDefaultStartingData()
	{
		PermanentUpgradesPurchasedString = string.Empty;
        OfferPopupLastSeen = System.DateTime.MinValue;
		PermanentUpgradesPurchased = new List<string>();
		TimedBonusExpiryTimes = new Dictionary<TimedBonusTypes, DateTime>();
	}

	public void OnPostLoad(bool fromLocal)
	{
		// The saved major and minor version become one float that is compared against each
		// migration threshold below; the thresholds are checked in ascending order and several can
		// apply to one load.
		float fileVersionNumber = VersionUtils.GetVersionFloatingPointNumber(VersionNumberMajor, VersionNumberMinor);

		// The null checks also cover newer files where the field is missing from the JSON.
		if((fileVersionNumber < 1.41f) || (PermanentUpgradesPurchased == null)) // Before this version, this object had this structure
		{
			PermanentUpgradesPurchased = new List<string>();
		}

		if((fileVersionNumber < 1.43f) || (TimedBonusExpiryTimes == null)) // Before this version, this object had this structure
		{
			TimedBonusExpiryTimes = new Dictionary<TimedBonusTypes, DateTime>();
		}

		if(fileVersionNumber < 1.454f)
		{
			// Before this version, this object looked like this. This object is going to get reset, but since it is deseraialized
			// before we know that, make sure it's a valid datetime.
            OfferPopupLastSeen = System.DateTime.MinValue;
		}

		if(fileVersionNumber < 1.466f)
		{
			// NOTE: Some old users will have this value set to some far future date. However, it doens't make
			// sense to reset this value, because if a user has logged in since the update while on a build
			// before this value was changed, the boost will not be recharged.
			
			// If this value is set to DateTime.MinValue, the boost will be available.

			if(RemovePieceBoostRegenTime.HasValue)
			{
				// Only start times already set are moved; a null time stays null, so a boost not
				// recharging is not made to look like it is.
				RemovePieceBoostRegenTime = DateTime.MinValue;
			}
			
			if(SwapPiecesBoostRegenTime.HasValue)
			{
				SwapPiecesBoostRegenTime = DateTime.MinValue;
			}
		}

		if(fileVersionNumber < 1.701f)
		{
			// Pre-game boosts are removed, but if the user still had some when the update came out, give them back the appropriate amount of Imp Treats.

			// Get the data for one pre-game boost.
			BoostData preGameBoostDataRef = Configuration.Current.BoostConfig.GetDataForBoostType( BoostType.Blue );
			PurchaseCurrency preGameBoostCurrency = preGameBoostDataRef.GetPurchaseCurrency();
			int preGameBoostCost = preGameBoostDataRef.GetCost();

			// If the saved data had a value greater than zero, give the player back the currency for those boosts.
			if( PreGameBoostCount_ImpTreats > 0 )
			{
				// Refunds count times cost in the Blue boost's currency; for example 3 saved
				// boosts costing 50 each award 150. Zeroing the count afterwards means a later
				// load gives nothing more.
				ZalviZo.Singleton<CurrencyManager>.Instance.AwardCurrency( preGameBoostCurrency, PreGameBoostCount_ImpTreats * preGameBoostCost );
				PreGameBoostCount_ImpTreats = 0;
			}
		}

		// A local load trusts the collections and refreshes the strings from them; a server load
		// only has the strings and rebuilds the collections from them.
		if(fromLocal)
		{
			PermanentUpgradesPurchasedString = JsonConvert.SerializeObject(PermanentUpgradesPurchased);
			TimedBonusExpiryTimesString = JsonConvert.SerializeObject(TimedBonusExpiryTimes);
		}
		else // Back-conversion
		{
			if(!string.IsNullOrEmpty(PermanentUpgradesPurchasedString))
			{
				// A string whose JSON comes back as null falls back to an empty list, so the list
				// is never left null here.
				PermanentUpgradesPurchased = JsonConvert.DeserializeObject<List<string>>(PermanentUpgradesPurchasedString);
				if(PermanentUpgradesPurchased == null)
				{
					PermanentUpgradesPurchased = new List<string>();
				}
			}

			if(!string.IsNullOrEmpty(TimedBonusExpiryTimesString))
			{
				TimedBonusExpiryTimes = JsonConvert.DeserializeObject<Dictionary<TimedBonusTypes, DateTime>>(TimedBonusExpiryTimesString);
				if(TimedBonusExpiryTimes == null)
				{
					TimedBonusExpiryTimes = new Dictionary<TimedBonusTypes, DateTime>();
				}
			}
		}
	}

	public void UpdateLocalProperties()
	{
		this.VersionNumberMajor = Singleton<VersionNumber>.Instance.GetMajorVersion();
		this.VersionNumberMinor = Singleton<VersionNumber>.Instance.GetMinorVersion();

		// A non-empty string overwrites the collection, so any change to a collection must be
		// mirrored into its string before this runs, as the add, remove and bonus methods do.
		if(!string.IsNullOrEmpty(PermanentUpgradesPurchasedString))
		{
			PermanentUpgradesPurchased = JsonConvert.DeserializeObject<List<string>>(PermanentUpgradesPurchasedString);
		}
		if(PermanentUpgradesPurchased == null)
		{
			PermanentUpgradesPurchased = new List<string>();
		}

		if(!string.IsNullOrEmpty(TimedBonusExpiryTimesString))
		{
			TimedBonusExpiryTimes = JsonConvert.DeserializeObject<Dictionary<TimedBonusTypes, DateTime>>(TimedBonusExpiryTimesString);
		}
		if(TimedBonusExpiryTimes == null)
		{
			TimedBonusExpiryTimes = new Dictionary<TimedBonusTypes, DateTime>();
		}

		// Only runs when a user is logged in: anyone may read the object, but only that user may
		// write it.
		if(ParseUser.CurrentUser != null)
		{
			if(this.ACL == null)
			{
				this.ACL = new ParseACL(ParseUser.CurrentUser);
			}
			
			this.ACL.PublicReadAccess = true;
			this.ACL.PublicWriteAccess = false;
			this.ACL.SetReadAccess(ParseUser.CurrentUser, true);
			this.ACL.SetWriteAccess(ParseUser.CurrentUser, true);
		}
	}

	#endregion

	public int GetNumberOfPreGameBoosts()
	{
		return this.PreGameBoostCount_ImpTreats;
	}

	public bool BoostIsRecharging(BoostType bt)
	{
		if(bt == BoostType.RemovePiece)
		{
			// Only whether a start time is set matters here; a start time whose cooldown has
			// already passed still counts as recharging.
			return this.RemovePieceBoostRegenTime.HasValue;
		}
		else if(bt == BoostType.SwapPieces)
		{
			return this.SwapPiecesBoostRegenTime.HasValue;
		}

		return false;
	}

	public TimeSpan? TimeForBoostToFinishRecharging(BoostType bt)
	{
		if(bt == BoostType.RemovePiece)
		{
			if(RemovePieceBoostRegenTime.HasValue)
			{
				// The cooldown length comes from the SaveData singleton's BoostModel rather than
				// this instance, so upgrades are read from that model.
				int hoursToCoolDown = ZalviZo.Singleton<SaveData>.Instance.BoostModel.GetHoursToCoolDown(BoostType.RemovePiece);
				DateTime endTime = RemovePieceBoostRegenTime.Value.AddHours(hoursToCoolDown);
				// Start time plus cooldown minus UTC now; for example a start of 10:00 with 4
				// hours gives 1 hour at 13:00 and minus 1 hour at 15:00, so the result goes
				// negative once recharging is done. A start of DateTime.MinValue gives a very
				// large negative span.
				return endTime.Subtract(DateTime.UtcNow);
			}
		}
		else if(bt == BoostType.SwapPieces)
		{
			if(SwapPiecesBoostRegenTime.HasValue)
			{
				int hoursToCoolDown = ZalviZo.Singleton<SaveData>.Instance.BoostModel.GetHoursToCoolDown(BoostType.SwapPieces);
				DateTime endTime = SwapPiecesBoostRegenTime.Value.AddHours(hoursToCoolDown);
				return endTime.Subtract(DateTime.UtcNow);
			}
		}

		// Returned for any boost type other than these two, and for a boost with no start time.
		return null;
	}

	public bool BoostHasRecharged(BoostType bt)
	{
		if(bt == BoostType.RemovePiece)
		{
			// Reads the stored flag only; nothing in this class sets it.
			return RemovePieceBoostWasRecharged;
		}
		else if(bt == BoostType.SwapPieces)
		{
			return SwapPieceBoostWasRecharged;
		}

		return false;
	}

	public DateTime? GetRegenStartTimeForBoost(BoostType type)
	{
		switch(type)
		{
		case BoostType.SwapPieces:
			return SwapPiecesBoostRegenTime;
		case BoostType.RemovePiece:
			return RemovePieceBoostRegenTime;
		}

		return null;
	}

	public int GetHoursToCoolDown(BoostType type)
	{
		switch(type)
		{
		case BoostType.SwapPieces:
			// A purchased cooldown upgrade swaps in the upgraded cooldown hours from the boost
			// config.
			if(GetHasPurchasedPermanentUpgrade("reduceCooldownSwapPieces"))
			{
				return Configuration.Current.BoostConfig.SwapPieceBiasData.GetUpgradedCooldownTimeInHours();
			}
			else
			{
				return Configuration.Current.BoostConfig.SwapPieceBiasData.GetCooldownTimeInHours();
			}
		case BoostType.RemovePiece:
			if(GetHasPurchasedPermanentUpgrade("reduceCooldownRemovePiece"))
			{
				return Configuration.Current.BoostConfig.RemovePieceBiasData.GetUpgradedCooldownTimeInHours();
			}
			else
			{
				return Configuration.Current.BoostConfig.RemovePieceBiasData.GetCooldownTimeInHours();
			}
		}

		// Any other boost type has no cooldown.
		return 0;
	}

	public bool GetHasPlayerPurchasedSuperCombo(PieceType pieceType)
	{
		bool hasPurchasedSuperCombo = false;
		// Matches the piece's name to a colour's upgrade id; any other name returns false.
		switch(pieceType.name)
		{
		case "BluePiece":
			hasPurchasedSuperCombo = GetHasPurchasedPermanentUpgrade("blueSuperCombo");
			break;
		case "GreenPiece":
			hasPurchasedSuperCombo = GetHasPurchasedPermanentUpgrade("greenSuperCombo");
			break;
		case "RedPiece":
			hasPurchasedSuperCombo = GetHasPurchasedPermanentUpgrade("redSuperCombo");
			break;
		case "YellowPiece":
			hasPurchasedSuperCombo = GetHasPurchasedPermanentUpgrade("yellowSuperCombo");
			break;
		case "OrangePiece":
			hasPurchasedSuperCombo = GetHasPurchasedPermanentUpgrade("orangeSuperCombo");
			break;
		case "PurplePiece":
			hasPurchasedSuperCombo = GetHasPurchasedPermanentUpgrade("purpleSuperCombo");
			break;
		}
		return hasPurchasedSuperCombo;
	}

	public bool GetHasPurchasedPermanentUpgrade(string id)
	{
		// A null list counts as no upgrades bought.
		return ((this.PermanentUpgradesPurchased != null) && (this.PermanentUpgradesPurchased.Contains(id)));
	}
	
	public void SetHasPurchasedPermanentUpgrade(bool state, string id)
	{
		if(state)
		{
			AddPermanentUpgrade(id);
		}
		else
		{
			RemovePermanentUpgrade(id);
		}
	}

	/// <summary>
	/// A first award starts counting from now. A later award adds to the stored expiry while it is
	/// still ahead; an expiry already past starts counting from now again.
	/// </summary>
	public void AwardTimedBonus(TimedBonusTypes type, int hours)
	{
		// With 2 hours left, awarding 3 leaves 5 hours; with an expiry already past, the same
		// award gives 3 hours from now.
		if(!this.TimedBonusExpiryTimes.ContainsKey(type) || this.TimedBonusExpiryTimes[type] < System.DateTime.UtcNow)
		{
			this.TimedBonusExpiryTimes[type] = System.DateTime.UtcNow;
		}

		this.TimedBonusExpiryTimes[type] = this.TimedBonusExpiryTimes[type].AddHours(hours);
		// The string is re-serialized so the Parse field matches the dictionary before the next
		// save.
		TimedBonusExpiryTimesString = JsonConvert.SerializeObject(TimedBonusExpiryTimes);
	}

	public void RemoveTimedBonus(TimedBonusTypes type)
	{
		if(this.TimedBonusExpiryTimes.ContainsKey(type))
		{
			this.TimedBonusExpiryTimes.Remove(type);
		}

		TimedBonusExpiryTimesString = JsonConvert.SerializeObject(TimedBonusExpiryTimes);
	}

	private void AddPermanentUpgrade(string id)
	{

		// Adding an id that is already present changes nothing, so FreeContinues is set to 1 only
		// on the first purchase of that upgrade.
		if((this.PermanentUpgradesPurchased != null) && (!this.PermanentUpgradesPurchased.Contains(id)))
		{
			this.PermanentUpgradesPurchased.Add(id);
			switch(id)
			{
			case "earnFreeContinues":
				this.FreeContinues = 1;
				break;
			}
		}
		// Runs even when nothing was added, so the string always matches the list.
		this.PermanentUpgradesPurchasedString = JsonConvert.SerializeObject(this.PermanentUpgradesPurchased);
	}

	private void RemovePermanentUpgrade(string id)
	{
		if((this.PermanentUpgradesPurchased != null) && (this.PermanentUpgradesPurchased.Contains(id)))
		{
			this.PermanentUpgradesPurchased.Remove(id);
		}
		// Sits outside the contains check, so FreeContinues is set to 0 even when the upgrade
		// wasn't held.
		switch(id)
		{
		case "earnFreeContinues":
			this.FreeContinues = 0;
			break;
		}
		this.PermanentUpgradesPurchasedString = JsonConvert.SerializeObject(this.PermanentUpgradesPurchased);
	}

	public float GetCurrencyEarnedMultiplier()
	{
		// Without the upgrade the multiplier is 1, which leaves earned currency unchanged.
		return (GetHasPurchasedPermanentUpgrade("currencyEarnedMultiplier")) ? Configuration.Current.MiscData.PermanentUpgradeCurrencyEarnedMultiplier : 1.0f;
	}

    public void SetOfferPopupSeen()
    {
        // Local time from DateTime.Now, unlike the UTC times used for boosts and bonuses.
        this.OfferPopupLastSeen = System.DateTime.Now;
    }

	public override string ToString()
	{
		// ObjectId is argument 13 but appears first in the text; ParseObjectId at argument 9
		// returns the same value.
		return string.Format("[PlayerBoostModel: ObjectID={13}, SwapPiecesBoostRegenTime={0}, SwapPieceBoostWasRecharged={1}, RemovePieceBoostWasRecharged={2}, RemovePieceBoostRegenTime={3}, FreeContinues={4}, FreeContinueRegenTime={5}, PermanentUpgradesPurchasedString={6}, TimedBonusExpiryTimesString={7}, PreGameBoostCount_ImpTreats={8}, ParseObjectId={9}, OfferPopupLastSeen={10}, VersionNumberMajor={11}, VersionNumberMinor={12}]", SwapPiecesBoostRegenTime, SwapPieceBoostWasRecharged, RemovePieceBoostWasRecharged, RemovePieceBoostRegenTime, FreeContinues, FreeContinueRegenTime, PermanentUpgradesPurchasedString, TimedBonusExpiryTimesString, PreGameBoostCount_ImpTreats, ParseObjectId, OfferPopupLastSeen, VersionNumberMajor, VersionNumberMinor, ObjectId);
	}
}
