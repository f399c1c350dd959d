/*
 * Serializable data record for one achievement, read and written by Newtonsoft JSON with opt-in
 * members, so only fields marked JsonProperty are serialized. It carries display text, store IDs,
 * rewards, and the type that AchievementInstanceFactory uses to pick an implementation. It also
 * holds a numeric target and optional conditions, each guarded by its own has-flag.
 */
using UnityEngine;
using System;
using ZalviZo;
using System.Collections.Generic;
using Newtonsoft.Json;

[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class AchievementDefinition
{
 	[NamedText]
	[JsonProperty] public string m_title;
	[NamedText]
	[JsonProperty] public string m_description;
	[JsonProperty] public string m_achievementId;
	[JsonProperty] public string m_iTunesId;
	[JsonProperty] public string m_googlePlayId;
	[JsonProperty] public List<PlayerReward> m_rewards;

	[JsonProperty] public AchievementTypes m_achievementType;
	[JsonProperty] public List<string> m_dependsOn;

	[JsonProperty] public int m_target;
	[JsonProperty] public AchievementTargetTypes m_targetType;

	[JsonProperty] public bool m_hasPieceTypesCondition;
	[JsonProperty] public List<string> m_pieceTypeNames;

	[JsonProperty] public bool m_hasPieceModificationCondition;
	[JsonProperty] public List<string> m_modifcationTypeNames;

	[JsonProperty] public bool m_hasBoostCondition;
	[JsonProperty] public List<string> m_boostNames;

	[JsonProperty] public bool m_hasMovesRemainingCondition;
	[JsonProperty] public MovesRemainingType m_movesRemainingType;
	[JsonProperty] public int m_movesRemainingValue;

	[JsonProperty] public DayOfWeek m_dayOfWeek;
	[JsonProperty] public int m_timeOfDayHours;
	[JsonProperty] public int m_timeOfDayMinutes;

	[JsonProperty] public MoonPhases m_moonPhase;

	/// <summary>
	/// Returns the first reward only, so m_rewards must be non-null and hold at least one entry or
	/// indexing throws.
	/// </summary>
	public PlayerReward m_reward
	{
		get { return m_rewards[0]; }
	}
}
