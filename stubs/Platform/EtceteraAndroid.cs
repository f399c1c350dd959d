// Stand-in for the Etcetera Android plug-in: local notifications that are scheduled and cancelled, and images shared, are recorded in public lists and written to the log; nothing is shown.
using System.Collections.Generic;
using UnityEngine;

public static class EtceteraAndroid
{
    /// <summary>A local notification as it was scheduled.</summary>
    public class ScheduledNotification
    {
        public int Id;
        public long SecondsFromNow;
        public string Title;
        public string Subtitle;
        public string TickerText;
        public string ExtraData;
        public float ScheduledAtTime;
    }

    private static int s_lastId;

    /// <summary>Every notification scheduled in this run, oldest first.</summary>
    public static readonly List<ScheduledNotification> Scheduled = new List<ScheduledNotification>();

    /// <summary>Every id passed to cancelNotification in this run, in order.</summary>
    public static readonly List<int> Cancelled = new List<int>();

    /// <summary>Every image handed to the share sheet in this run: its path and caption.</summary>
    public static readonly List<KeyValuePair<string, string>> SharedImages = new List<KeyValuePair<string, string>>();

    /// <summary>Returns the new notification's id, which cancelNotification takes.</summary>
    public static int scheduleNotification(long secondsFromNow, string title, string subtitle, string tickerText, string extraData)
    {
        ScheduledNotification notification = new ScheduledNotification
        {
            Id = ++s_lastId,
            SecondsFromNow = secondsFromNow,
            Title = title,
            Subtitle = subtitle,
            TickerText = tickerText,
            ExtraData = extraData,
            ScheduledAtTime = Time.time,
        };
        Scheduled.Add(notification);
        Debug.Log("[EtceteraAndroid] scheduleNotification #" + notification.Id + " in " + secondsFromNow + "s: " + title + " / " + subtitle);
        return notification.Id;
    }

    public static void cancelNotification(int notificationId)
    {
        Cancelled.Add(notificationId);
        Debug.Log("[EtceteraAndroid] cancelNotification #" + notificationId);
    }

    public static void shareImageWithNativeShareIntent(string pathToImage, string caption)
    {
        SharedImages.Add(new KeyValuePair<string, string>(pathToImage, caption));
        Debug.Log("[EtceteraAndroid] shareImageWithNativeShareIntent " + pathToImage + " \"" + caption + "\"");
    }
}
