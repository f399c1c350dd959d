/*
 * Schedules local notifications when the app goes to the background and cancels them when it
 * returns. On pause, configured rules that pass their conditions are taken in order, skipping any
 * rule whose exclusivity flags overlap those of a rule already taken, and each chosen rule is
 * scheduled at now plus its offset. Scheduling moves a time that falls inside a configured
 * do-not-disturb window to the end of the window, passes the delay to the EtceteraAndroid plugin,
 * and stores the returned id in PlayerPrefs as a JSON list. On resume, every stored id is
 * cancelled and the list is emptied.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using ZalviZo;

/// <summary>
/// Class that handles local notifications on both iOS and Android.
/// </summary>
public class LocalNotificationScheduler : Singleton<LocalNotificationScheduler>
{
    /// <summary>
    /// PlayerPrefs key that holds the JSON array of pending notification ids.
    /// </summary>
    private static string s_playerPrefsAndroidPendingNotificationsKey = @"AndroidPendingNotifications";

    public void ScheduleNotification(DateTime utcEventCompleteTime, string notificationTitle, string notificationBody)
    {
        // Converts the UTC target into local wall-clock time by adding the remaining duration to
        // DateTime.Now.
        var utcTimeUntilEvent = utcEventCompleteTime - DateTime.UtcNow;
        var localEventCompleteTime = DateTime.Now + utcTimeUntilEvent;

        // The window's start and end come from four configuration integers, hours and minutes,
        // with seconds fixed at zero.
        var doNotDisturbStart = new TimeSpan(AppConfiguration.Instance.GetConfigurationInteger("NOTIFICATION_DO_NOT_DISTURB_START_HOURS").Value,
                                        AppConfiguration.Instance.GetConfigurationInteger("NOTIFICATION_DO_NOT_DISTURB_START_MINUTES").Value,
                                                                                0);

        var doNotDisturbEnd = new TimeSpan(AppConfiguration.Instance.GetConfigurationInteger("NOTIFICATION_DO_NOT_DISTURB_END_HOURS").Value, 
                                        AppConfiguration.Instance.GetConfigurationInteger("NOTIFICATION_DO_NOT_DISTURB_END_MINUTES").Value,
                                                                                0);

        // When the helper reports the time inside the window, it moves to the window's end; with a
        // window of 22:00 to 08:00, 23:30 is after the start and becomes 08:00 the next day, while
        // 06:00 becomes 08:00 the same day.
        if (TimeUtils.IsTimeBetweenTwoTimes(localEventCompleteTime, doNotDisturbStart, doNotDisturbEnd))
        {
            if(localEventCompleteTime.TimeOfDay > doNotDisturbStart)
            {
                localEventCompleteTime = localEventCompleteTime.AddDays(1).Date + doNotDisturbEnd;
                localEventCompleteTime = localEventCompleteTime.Date + doNotDisturbEnd;
            }
            else
            {
                localEventCompleteTime = localEventCompleteTime.Date + doNotDisturbEnd;
            }
        }

        DebugLog.Log("Attempting to schedule notification for local time: " + localEventCompleteTime.ToShortDateString() + " " + localEventCompleteTime.ToShortTimeString() + "\n" + notificationTitle + "\n" + notificationBody);

        // The delay is recomputed from the adjusted local time; one second is added and the cast
        // to long drops the fraction, so 90.7 seconds gives 91.
        utcTimeUntilEvent = localEventCompleteTime - DateTime.Now;
        int notificationID = EtceteraAndroid.scheduleNotification((long)(utcTimeUntilEvent.TotalSeconds + 1), notificationTitle, notificationBody, notificationBody, null);
        // The id is added to the stored list so that the next resume can cancel it.
        List<int> androidNotificationIds = GetAndroidPendingNotificationIds();
        androidNotificationIds.Add(notificationID);
        SetAndroidPendingNotificationIds(androidNotificationIds);
    }

    /// <summary>
    /// Unity passes true when the app goes to the background and false when it returns.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        if (!pause)
        {
            // Foreground
            List<int> androidNotificationIds = GetAndroidPendingNotificationIds();
            foreach (int id in androidNotificationIds)
            {
                EtceteraAndroid.cancelNotification(id);
            }
            androidNotificationIds.Clear();
            SetAndroidPendingNotificationIds(androidNotificationIds);
        }
        else
        {
            // Background
            if (Configuration.Current != null && SaveData.Instance.Initialised && Configuration.Current.LocalNotificationRules != null)
            {
                // Bitwise OR of the flags of every rule chosen so far; a rule is taken only if it
                // shares no bit with these. For example, after 0b01 is taken, a rule with 0b11 is
                // skipped and one with 0b10 is taken; a mask of 0 always passes this check.
                var notificationFlags = 0;

                List<LocalNotificationWithEligibility> allValidNotifications = new List<LocalNotificationWithEligibility>();

                foreach (var rule in  Configuration.Current.LocalNotificationRules)
                {
                    // If pass all conditions, add to list.
                    if (rule.PassesAllConditions() && (notificationFlags & rule.GetFlags()) == 0)
                    {
                        allValidNotifications.Add(rule);
                        notificationFlags |= rule.GetFlags();
                    }
                }

                // Send notifications.
                foreach (var localNotificationData in allValidNotifications)
                {
                    // Each chosen rule fires its configured number of minutes after this pause.
                    ScheduleNotification(localNotificationData.GetCurrentUtcTimeWithOffset(), localNotificationData.GetTitleText(), localNotificationData.GetResultingText());
                }
            }
        }
    }

    /// <summary>
    /// Returns an empty list when the key is missing or the stored JSON deserialises to null.
    /// </summary>
    private List<int> GetAndroidPendingNotificationIds()
    {
        List<int> androidNotificationsList = null;

        if (PlayerPrefsWrapper.HasKey(s_playerPrefsAndroidPendingNotificationsKey))
        {
            string json = PlayerPrefsWrapper.GetString(s_playerPrefsAndroidPendingNotificationsKey);
            androidNotificationsList = JsonConvert.DeserializeObject<List<int>>(json);
        }

        if (androidNotificationsList == null)
        {
            androidNotificationsList = new List<int>();
        }

        return androidNotificationsList;
    }

    /// <summary>
    /// The list is written as JSON and Save is called straight after each write.
    /// </summary>
    private void SetAndroidPendingNotificationIds(List<int> androidNotificationsList)
    {
        string json = JsonConvert.SerializeObject(androidNotificationsList);
        PlayerPrefsWrapper.SetString(s_playerPrefsAndroidPendingNotificationsKey, json);
        PlayerPrefsWrapper.Save();
    }
}
