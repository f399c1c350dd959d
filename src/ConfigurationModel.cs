/*
 * Target type for the AppData JSON parsed in Configuration.GotAppData; each field holds one config
 * section.
 */
using Newtonsoft.Json;
using System.Collections.Generic;


/// <summary>
/// Opt-in serialization: only fields marked JsonProperty are read, so a new section needs the
/// attribute as well as the field.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class ConfigurationModel
{
	[JsonProperty] public Dictionary<string, string> AppConfiguration;
	[JsonProperty] public Dictionary<string, EligibilityConclusionString> AppConclusions;
	[JsonProperty] public MiscConfigModel MiscData;
	[JsonProperty] public ComboConfigModel ComboConfig;
	[JsonProperty] public BoostConfigModel BoostConfig;
	[JsonProperty] public PostGameHintConfigModel PostGameHintConfig;
	[JsonProperty] public ShopItemConfigModel ShopItemConfig;
	[JsonProperty] public float CurrencyConversionRateHardToSoft;
	[JsonProperty] public List<PotionPopOfferType> IAP;
	[JsonProperty] public List<AchievementDefinition> AchievementData;
	/// <summary>
	/// Keys are GameEventType values, so the JSON keys must parse as that enum.
	/// </summary>
	[JsonProperty] public Dictionary<GameEventType, List<PopupDisplayRule>> PopupDisplayRulesDictionary;
	[JsonProperty] public Dictionary<GameEventType, List<string>> GameEventFrequencyKeyMap;
	[JsonProperty] public List<LocalNotificationWithEligibility> LocalNotificationRules;

	// NOTE YOU NEED TO ADD ANY NEW LOADABLE CONFIG DATA HERE
}
