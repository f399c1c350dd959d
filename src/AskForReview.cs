/*
 * Decides when to ask the player for a store review and records their answer. A start coroutine
 * waits for configuration and save data, then asks the kill switch whether the feature is on;
 * until that callback reports true, every eligibility check returns false. The popup and message
 * checks run the same sequence: kill switch, configured eligibility conditions, a stored never-ask
 * answer, an OK for the current version, then timing gates. Persisted state is one JSON
 * PromptShownData record plus an int reward flag in PlayerPrefsWrapper, and HandleUserResponse
 * writes the record, overwriting it on each answer.
 */
using UnityEngine;
using System.Collections;
using Newtonsoft.Json;
using ZalviZo;
using System;

/// <summary>
/// Stored in PromptShownData; only OK counts as reviewing the current version and opens the store
/// page, and NeverAskAgain blocks both checks for as long as it is the stored answer.
/// </summary>
public enum AskForReviewResponse
{
	OK,
	Cancel,
	NeverAskAgain,
	RemindMeLater
}

/// <summary>
/// The data we need to store when the user responds to the review prompt
/// </summary>
public class PromptShownData
{
	/// <summary>
	/// Major and minor version from VersionUtils.GetVersionFloatingPointNumber at answer time,
	/// later compared with == against the current version's value.
	/// </summary>
	[JsonProperty]
	public float m_versionNumber;

	/// <summary>
	/// UTC time of the last answer; both timing gates add their configured hours to it.
	/// </summary>
	[JsonProperty]
	public DateTime m_dateTime;

	[JsonProperty]
	public AskForReviewResponse m_response;

	/// <summary>
	/// Carried forward from the previous record on non-OK answers, so once true it stays true.
	/// </summary>
	[JsonProperty]
	public bool m_hasEverReviewed;
}

/// <summary>
/// Contains all logic for the ask-for-review feature. 'Enabled/disabled' refers to whether or not
/// its enabled according to the kill switch.
/// </summary>
public class AskForReview : Singleton<AskForReview>
{
	/// <summary>
	/// Raised after an answer is saved and sent to analytics, before the store page opens.
	/// </summary>
	public Action OnUserRespondToPrompt;
	/// <summary>
	/// Raised only when the kill-switch value differs from the value already held.
	/// </summary>
	public Action OnEnabledStateChanged;
	static string s_playerPrefsLastShownKey = "ReviewPromptShownData";
	static string s_playerPrefsPendingRewardKey = "ReviewRewardPending";

	[SerializeField] private GameObject m_askPopup;

	/// <summary>
	/// Starts false, so GetIsEnabled and both Should checks return false until the kill switch
	/// reports true.
	/// </summary>
	private bool m_enabledInConfig = false;

	/// <summary>
	/// Waits for the config model and save data because the later checks read both; the kill switch
	/// is queried once per Start.
	/// </summary>
	private IEnumerator Start()
	{
		while (Configuration.Current == null)
		{
			yield return null;
		}

		while (!SaveData.Instance.Initialised)
		{
			yield return null;
		}

		KillSwitchManager.Instance.GetIsEnabled("ASK_FOR_REVIEW_ENABLED", HandleIsEnabledInConfig);
	}

	/// <summary>
	/// Unchanged values are ignored; since the field starts false, an initial false report raises
	/// no event.
	/// </summary>
	private void HandleIsEnabledInConfig(bool enabledInConfig)
	{
		if (m_enabledInConfig != enabledInConfig)
		{
			m_enabledInConfig = enabledInConfig;
			if (OnEnabledStateChanged != null)
			{
				OnEnabledStateChanged();
			}
		}
	}

	/// <summary>
	/// Tries to show the review popup. Will not show if conditions are not met.
	/// </summary>
	/// <returns><c>true</c>, if review popup was shown, <c>false</c> otherwise.</returns>
	public bool TryShowReviewPopup()
	{
		if (GetShouldShowPopup())
		{
			ShowPopup();
			return true;
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// Determines whether the review popup should be shown
	/// </summary>
	/// <returns><c>true</c>, if the popup should be shown, <c>false</c> otherwise.</returns>
	public bool GetShouldShowPopup()
	{
		if (!GetIsEnabled())
		{
			return false;
		}

		// Any single invalid condition blocks the popup; an empty list lets the checks continue.
		foreach (var eligibilityCondition in Configuration.Current.MiscData.AskForReviewPopupEligibilityConditions) {
			if (eligibilityCondition.GetIsValid() == false) {
				DebugLog.Log("[AskForReview] Not all conditions met to show popup!");
				return false;
			}
		}

		if (GetHasPlayerAskedToNeverBeRemindedAgain())
		{
			return false;
		}

		if (GetHasPlayerReviewedCurrentVersion())
		{
			return false;
		}

		if (GetIsTooSoonToShowPopup())
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Determines whether the snackbar for asking for review should be shown
	/// </summary>
	/// <returns><c>true</c>, if the review Message should be shown, <c>false</c> otherwise.</returns>
	public bool GetShouldShowMessage()
	{
		if (!GetIsEnabled())
		{
			return false;
		}

		foreach (var eligibilityCondition in Configuration.Current.MiscData.AskForReviewMessageEligibilityConditions) {
			if (eligibilityCondition.GetIsValid() == false) {
				DebugLog.Log("[AskForReview] Not all conditions met to show message!");
				return false;
			}
		}

		if (GetHasPlayerAskedToNeverBeRemindedAgain())
		{
			return false;
		}

		if (GetHasPlayerReviewedCurrentVersion())
		{
			return false;
		}

		if (GetIsTooSoonToShowMessage())
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Determines whether AFR is enabled (according to KillSwitch). Both popup and message check
	/// this first.
	/// </summary>
	/// <returns><c>true</c> if enabled, <c>false</c> otherwise.</returns>
	public bool GetIsEnabled()
	{
		return (m_enabledInConfig);
	}

	private bool GetHasPlayerAskedToNeverBeRemindedAgain()
	{
		if (PlayerPrefsWrapper.HasKey(s_playerPrefsLastShownKey))
		{
			// A missing key or a null deserialization result both count as not opted out.
			PromptShownData promptShownData = JsonConvert.DeserializeObject<PromptShownData>(PlayerPrefsWrapper.GetString(s_playerPrefsLastShownKey));
			{
				if (promptShownData != null && promptShownData.m_response == AskForReviewResponse.NeverAskAgain)
				{
					DebugLog.Log("[AskForReview] User has asked never to be prompted again!");
					return (true);
				}
			}
		}

		return (false);
	}

	private bool GetHasPlayerReviewedCurrentVersion()
	{
		if (PlayerPrefsWrapper.HasKey(s_playerPrefsLastShownKey))
		{
			PromptShownData promptShownData = JsonConvert.DeserializeObject<PromptShownData>(PlayerPrefsWrapper.GetString(s_playerPrefsLastShownKey));
			if (promptShownData != null)
			{
				int major = VersionNumber.Instance.GetMajorVersion();
				int minor = VersionNumber.Instance.GetMinorVersion();

				// Both sides come from the same version helper, so an OK given under an older
				// major.minor no longer counts and the prompt can return after an update.
				bool hasSeenThisVersion = promptShownData.m_versionNumber == VersionUtils.GetVersionFloatingPointNumber(major, minor);
				// Cancel or RemindMeLater for this version does not block; only OK does.
				if (promptShownData.m_response == AskForReviewResponse.OK && hasSeenThisVersion)
				{
					DebugLog.Log("[AskForReview] Has reviewed current version!");
					return (true);
				}
			}
		}

		return (false);
	}

	private bool GetIsTooSoonToShowPopup()
	{
		if (PlayerPrefsWrapper.HasKey(s_playerPrefsLastShownKey))
		{
			PromptShownData promptShownData = JsonConvert.DeserializeObject<PromptShownData>(PlayerPrefsWrapper.GetString(s_playerPrefsLastShownKey));
			if (promptShownData != null)
			{
				// Example: answer stored at 10:00 UTC with HoursBetweenAskForReviewPopup 48 is too
				// soon until just after 10:00 two days later; the comparison is strict, so exactly
				// 48 hours is still too soon.
				DateTime hoursPastLastShown = promptShownData.m_dateTime.AddHours(Configuration.Current.MiscData.HoursBetweenAskForReviewPopup);
				bool enoughTimePassedSincePopup = DateTime.UtcNow > hoursPastLastShown;
				if (!enoughTimePassedSincePopup)
				{
					DebugLog.Log("[AskForReview] Shown popup before - too early to show again!");
					return (true);
				}
			}
		}

		// Independent of any stored answer, the current time must also be past
		// FirstSessionBeganDateTime plus HoursBeforeFirstAskForReviewPopup.
		DateTime firstSessionBeganDateTime = SaveData.Instance.ProgressModel.FirstSessionBeganDateTime;
		DateTime initialShowDateTime = firstSessionBeganDateTime.AddHours(Configuration.Current.MiscData.HoursBeforeFirstAskForReviewPopup);

		bool isPastFirstShowTime = (DateTime.UtcNow > initialShowDateTime);
		if (!isPastFirstShowTime)
		{
			DebugLog.Log("[AskForReview] Has not been playing long enough to show popup!");
			return (true);
		}

		return (false);
	}

	/// <summary>
	/// Same gates as the popup but with the message hour settings; the stored timestamp is shared,
	/// so an answer from either source restarts both intervals.
	/// </summary>
	private bool GetIsTooSoonToShowMessage()
	{
		if (PlayerPrefsWrapper.HasKey(s_playerPrefsLastShownKey))
		{
			PromptShownData promptShownData = JsonConvert.DeserializeObject<PromptShownData>(PlayerPrefsWrapper.GetString(s_playerPrefsLastShownKey));
			if (promptShownData != null)
			{
				DateTime hoursPastLastShown = promptShownData.m_dateTime.AddHours(Configuration.Current.MiscData.HoursBetweenAskForReviewMessage);
				bool enoughTimePassedSincePopup = DateTime.UtcNow > hoursPastLastShown;
				if (!enoughTimePassedSincePopup)
				{
					DebugLog.Log("[AskForReview] Shown message before - too early to show again!");
					return (true);
				}
			}
		}

		DateTime firstSessionBeganDateTime = SaveData.Instance.ProgressModel.FirstSessionBeganDateTime;
		DateTime initialShowDateTime = firstSessionBeganDateTime.AddHours(Configuration.Current.MiscData.HoursBeforeFirstAskForReviewMessage);

		bool isPastFirstShowTime = (DateTime.UtcNow > initialShowDateTime);
		if (!isPastFirstShowTime)
		{
			DebugLog.Log("[AskForReview] Has not been playing long enough to show message!");
			return (true);
		}

		return (false);
	}

	private void ShowPopup()
	{		
		DebugLog.Log("[AskForReview] :: Showing popup!");
		AppConfiguration config = AppConfiguration.Instance;
		// Reads the kill-switch key again through AppConfiguration; a missing or false value shows
		// nothing.
		bool? shouldSendEventsNullable = config.GetConfigurationBool("ASK_FOR_REVIEW_ENABLED");
		if (shouldSendEventsNullable != null) {
			bool shouldSendEvents = (bool)shouldSendEventsNullable;
			if (shouldSendEvents) {
				UIPopupManager.Instance.DisplayPopup(m_askPopup);
			}
		}
	}

	/// <summary>
	/// Handles the user response.
	/// </summary>
	/// <param name="response">AskForReviewResponse: response by user (OK/Cancel/NeverShow).</param>
	/// <param name="source">String: source by which dialog was answered (summary/popup/message)</param>
	public void HandleUserResponse(AskForReviewResponse response, String source)
	{
		bool hasResponseBeenOK = (response == AskForReviewResponse.OK);
		// A non-OK answer, or rewards disabled in config, writes 0 and clears any earlier pending
		// reward.
		bool pendingReward = ((Configuration.Current.MiscData.AskForReviewRewardEnabled) && (hasResponseBeenOK));
		SetIsRewardPending(pendingReward);
	
		// Store the fact that this version of the app has been prompted and the answer, it is only done once per version
		PromptShownData promptShownData = new PromptShownData();
		promptShownData.m_dateTime = DateTime.UtcNow;

		int major = VersionNumber.Instance.GetMajorVersion();
		int minor = VersionNumber.Instance.GetMinorVersion();

		promptShownData.m_versionNumber = VersionUtils.GetVersionFloatingPointNumber(major, minor);
		promptShownData.m_response = response;

		if (response == AskForReviewResponse.OK) {
			promptShownData.m_hasEverReviewed = true;
		}
		else {
			// Must read the old record before it is overwritten below, so an earlier OK survives a
			// later Cancel.
			promptShownData.m_hasEverReviewed = GetHasEverReviewedApp();
		}

		// Replaces the single stored record; the previous response and time are not kept.
		PlayerPrefsWrapper.SetString(s_playerPrefsLastShownKey, JsonConvert.SerializeObject(promptShownData));
		PlayerPrefsWrapper.Save();

		AmplitudeAnalytics.Instance.RespondToAskForReview(response, source);
		if (OnUserRespondToPrompt != null)
		{
			OnUserRespondToPrompt();
		}

		if (response == AskForReviewResponse.OK)
		{
			// Runs last, after saving and notifying listeners.
			SendUserToReviewApp();
		}
	}

	private void SendUserToReviewApp()
	{
		Application.OpenURL("market://details?id=com.example.app");
	}

	public bool GetHasEverReviewedApp()
	{
		if (PlayerPrefsWrapper.HasKey(s_playerPrefsLastShownKey))
		{
			PromptShownData promptShownData = JsonConvert.DeserializeObject<PromptShownData>(PlayerPrefsWrapper.GetString(s_playerPrefsLastShownKey));
			if (promptShownData != null)
			{
				return promptShownData.m_hasEverReviewed;
			}
		}

		return false;
	}

	/// <summary>
	/// A missing key reads as no reward; only a stored 1 counts.
	/// </summary>
	public bool GetIsRewardPending()
	{
		bool state = false;
		if (PlayerPrefsWrapper.HasKey(s_playerPrefsPendingRewardKey))
		{
			state = (PlayerPrefsWrapper.GetInt(s_playerPrefsPendingRewardKey) == 1);
		}
		return state;
	}

	public void SetIsRewardPending(bool state)
	{
		int value = state ? 1 : 0;
		PlayerPrefsWrapper.SetInt(s_playerPrefsPendingRewardKey, value);
		PlayerPrefsWrapper.Save();
	}
}
