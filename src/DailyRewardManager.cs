/*
 * Schedules a daily reward notification on pause and reports whether today's reward can be
 * claimed, with both gated on every configured eligibility condition being valid.
 */
using UnityEngine;
using ZalviZo;
using System;

public class DailyRewardManager : Singleton<DailyRewardManager>
{
    void OnApplicationPause(bool pause)
    {
        if (pause && GetIsEligibleForDailyReward())
        {
            // The time is tomorrow's local midnight plus the configured hours and minutes,
            // converted to UTC. Example: pausing at 22:30 local with 9 hours and 30 minutes gives
            // 09:30 local the next day.
            DateTime scheduleTime = System.DateTime.Now.AddDays(1.0).Date;
            scheduleTime = scheduleTime.AddHours(AppConfiguration.Instance.GetConfigurationInteger("DAILY_REWARD_NOTIFICATION_HOURS").Value);
            scheduleTime = scheduleTime.AddMinutes(AppConfiguration.Instance.GetConfigurationInteger("DAILY_REWARD_NOTIFICATION_MINUTES").Value);

            if (SaveData.Instance.Initialised)
            {
                LocalNotificationScheduler.Instance.ScheduleNotification(scheduleTime.ToUniversalTime(),
                LanguageProvider.Instance.GetNamedTextImmediate("notification_daily_reward_title"),
                LanguageProvider.Instance.GetNamedTextImmediate("notification_daily_reward_body"));
            }
        }
    }

    private bool GetIsEligibleForDailyReward()
    {
        bool isEligible = true;
        // A null condition list counts as eligible, and the first invalid condition ends the
        // check.
        if (Configuration.Current.MiscData.DailyRewardEligibilityConditions != null)
        {
            foreach (var eligibilityCondition in Configuration.Current.MiscData.DailyRewardEligibilityConditions)
            {
                if (!eligibilityCondition.GetIsValid())
                {
                    isEligible = false;
                    break;
                }
            }
        }
        return isEligible;
    }

    public bool GetIsDailyRewardAvailable()
    {
        bool isEligible = GetIsEligibleForDailyReward();
        // Compares calendar days in local time, so a claim made late yesterday still allows a new
        // claim after local midnight.
        bool hasntClaimedToday = SaveData.Instance.ProgressModel.DailyRewardLastClaimedDate.ToLocalTime().Date < System.DateTime.Now.Date;

        return isEligible && hasntClaimedToday;
    }
}
