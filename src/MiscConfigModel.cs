/*
 * Holds game tuning values (currency earned per cleared piece, lives, continues, review prompts,
 * daily rewards, level skipping and similar) as public fields that Newtonsoft.Json fills from
 * configuration data. Opt-in serialization means only the members marked JsonProperty are read,
 * and every field here carries that mark. A field missing from the JSON keeps its default value:
 * 0, false or null. The only logic is a null-safe count of the continue entries.
 */
using System.Collections.Generic;

[Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.OptIn)]
public class MiscConfigModel
{
    /// <summary>
    /// Fields can be set both by deserialization and directly by other code, since they are public
    /// and have no validation.
    /// </summary>
    [Newtonsoft.Json.JsonProperty]
    //The type of virtual currency a player gets when destroying a tile 
    public PurchaseCurrency CurrencyTypeEarntOnDestroyPiece;

    [Newtonsoft.Json.JsonProperty]
    //How many the above virtual currency a player gets from destroying each tile
    public float CurrencyAmountEarntOnDestroyPiece;

    [Newtonsoft.Json.JsonProperty]
    public float CurrencyMultiplierForLoseLevel;

    [Newtonsoft.Json.JsonProperty]
    public float PermanentUpgradeCurrencyEarnedMultiplier;

    [Newtonsoft.Json.JsonProperty]
    public int RefillLivesCurrencyAmount;

    [Newtonsoft.Json.JsonProperty]
    public PurchaseCurrency RefillLivesCurrencyType;

    [Newtonsoft.Json.JsonProperty]
    public int RefillLivesAvailableWhenLivesLeft;

    [Newtonsoft.Json.JsonProperty]
    public int PermanentUpgradeIncreaseMaxLivesBy;

    [Newtonsoft.Json.JsonProperty]
    public int PermanentExtraMovesOnStart;

    [Newtonsoft.Json.JsonProperty]
    public int NumGemsFromWatchBrew;

    /// <summary>
    /// A float, so the configured period can be a fraction of an hour.
    /// </summary>
    [Newtonsoft.Json.JsonProperty]
    public float HoursToRegenLifeGifting;
    
    [Newtonsoft.Json.JsonProperty]
    public int MultiplayerReplayCost;

    [Newtonsoft.Json.JsonProperty]
    public int UnlockDailyChallengeAtLevel;

    /// <summary>
    /// A list of chances kept as floats. It stays null when the JSON has no entry for it.
    /// </summary>
    [Newtonsoft.Json.JsonProperty]
    public List<float> DailyChallengeFindMoveChances;

    [Newtonsoft.Json.JsonProperty]
    public float HoursBetweenFindingMovesWhenLoggedOut;

    /// <summary>
    /// It stays null when the JSON has no entry for it. Read its size through
    /// GetNumberOfContinuesAvailable, which handles null.
    /// </summary>
    [Newtonsoft.Json.JsonProperty]
    public List<Continue> Continues;

    [Newtonsoft.Json.JsonProperty]
    public int PermanentUpgradeFreeContinuesCooldownInHours;

    [Newtonsoft.Json.JsonProperty]
    public LoadingScreenData LoadingScreenData;

    /// <summary>
    /// Whole hours, held as an int, unlike the float hour values above.
    /// </summary>
    [Newtonsoft.Json.JsonProperty]
    public int HoursBeforeFirstAskForReviewPopup;

    [Newtonsoft.Json.JsonProperty]
    public int HoursBetweenAskForReviewPopup;

    [Newtonsoft.Json.JsonProperty]
    public List<EligibilityCondition> AskForReviewPopupEligibilityConditions;

    [Newtonsoft.Json.JsonProperty]
    public int HoursBeforeFirstAskForReviewMessage;

    [Newtonsoft.Json.JsonProperty]
    public int HoursBetweenAskForReviewMessage;

    [Newtonsoft.Json.JsonProperty]
    public List<EligibilityCondition> AskForReviewMessageEligibilityConditions;

    [Newtonsoft.Json.JsonProperty]
    public bool AskForReviewRewardEnabled;

    [Newtonsoft.Json.JsonProperty]
    public int AskForReviewRewardAmount;

    [Newtonsoft.Json.JsonProperty]
    public PurchaseCurrency AskForReviewRewardCurrency;

    [Newtonsoft.Json.JsonProperty]
    public bool ConnectToFacebookRewardEnabled;

    [Newtonsoft.Json.JsonProperty]
    public int ConnectToFacebookRewardAmount;

    [Newtonsoft.Json.JsonProperty]
    public PurchaseCurrency ConnectToFacebookRewardCurrency;

    [Newtonsoft.Json.JsonProperty]
    public float FunnyPicturePostcardPopupCooldown;

    [Newtonsoft.Json.JsonProperty]
    public int NumberOfTappableImpsAtOnce;

    [Newtonsoft.Json.JsonProperty]
    public int TappableImpsCooldownInHours;

    [Newtonsoft.Json.JsonProperty]
    public PurchaseCurrency TappableImpsRewardCurrency;

    [Newtonsoft.Json.JsonProperty]
    public int TappableImpsRewardAmount;

    [Newtonsoft.Json.JsonProperty]
    public PurchaseCurrency DailyRewardCurrency;
    
    [Newtonsoft.Json.JsonProperty]
    public int DailyRewardBaseAmount;

    [Newtonsoft.Json.JsonProperty]
    public int DailyRewardAmountPerFriend;

    [Newtonsoft.Json.JsonProperty]
    public List<EligibilityCondition> DailyRewardEligibilityConditions;

    [Newtonsoft.Json.JsonProperty]
    public List<EligibilityCondition> FriendGatesEnabledConditions;

    [Newtonsoft.Json.JsonProperty]
    public bool SkipLevelEnabled;

    [Newtonsoft.Json.JsonProperty]
    public int SkipLevelAfterAttempts;

    [Newtonsoft.Json.JsonProperty]
    public PurchaseCurrency SkipLevelCurrency;

    [Newtonsoft.Json.JsonProperty]
    public int SkipLevelCost;

    /// <summary>
    /// A missing list counts as zero continues, and a list with three entries gives 3.
    /// </summary>
    public int GetNumberOfContinuesAvailable()
    {
        return Continues == null ? 0 : Continues.Count;
    }
}
