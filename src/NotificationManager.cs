/*
 * Schedules and cancels local device notifications through NPBinding, gated on a saved per-user
 * opt-in flag. RegisterForNotifications and EnableNotifications set the flag, save the user and
 * schedule a reminder for the next drop; DisableNotifications clears pending notifications and
 * then unsets the flag. ScheduleLocalNotification is the single place notifications are built. For
 * the three-day and seven-day messages it stores the new ID in PlayerPrefs and cancels the
 * previously stored one, so each keeps one tracked copy. Each pause reschedules both reminders
 * from that moment.
 */
using UnityEngine;
using VoxelBusters.NativePlugins;

using System;
using System.Collections;
using System.Collections.Generic;

public class NotificationManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so the last instance to wake is the one stored; the static methods do not
    /// read it.
    /// </summary>
    public static NotificationManager Instance;

    private void Awake()
    {
        Instance = this;
    }

    #region Notification Methods

    public static void RegisterForNotifications()
    {
        NPBinding.NotificationService.RegisterNotificationTypes(NotificationType.Badge | NotificationType.Sound | NotificationType.Alert);

        // The flag must be set before scheduling, because ScheduleLocalNotification returns early
        // while it is false.
        User.Instance.hasRegisteredForNotifcations = true;
        User.Save();

        // Unlike EnableNotifications, this schedules the drop reminder even when the timer gives
        // zero or fewer seconds, which makes a fire time of now or earlier.
        int seconds = SullyDropBehavior.GetTimerForNextDrop(0);
        TimeSpan forDay = new TimeSpan(0, 0, seconds);

        // Schedule notification for when the next drop is ready
        ScheduleLocalNotification(Lingo.localization.Get("local_notification_action").ToUpper(), NotificationManager.GetRandomDropMessage(), forDay);
    }

    public static void EnableNotifications()
    {
        NPBinding.NotificationService.RegisterNotificationTypes(NotificationType.Badge | NotificationType.Sound | NotificationType.Alert);

        User.Instance.hasRegisteredForNotifcations = true;
        User.Save();

        int seconds = SullyDropBehavior.GetTimerForNextDrop(0);

        // Schedules only when time remains until the next drop; for zero or negative seconds
        // nothing is scheduled.
        if (seconds > 0)
        {
            // Schedule notification for when the next drop is ready
            TimeSpan forDay = new TimeSpan(0, 0, seconds);
            ScheduleLocalNotification(Lingo.localization.Get("local_notification_action").ToUpper(), NotificationManager.GetRandomDropMessage(), forDay);
        }
    }

    public static void DisableNotifications()
    {
        // Clearing has to run while the flag is still true, because ClearLocalNotifications does
        // nothing once it is false.
        ClearLocalNotifications();

        User.Instance.hasRegisteredForNotifcations = false;
        User.Save();
    }

    public static void ScheduleLocalNotification(string title, string body, TimeSpan timeToNotification)
    {
        // Every scheduling request is dropped while the user has not opted in.
        if (!User.Instance.hasRegisteredForNotifcations)
            return;

        CrossPlatformNotification dayNotification = new CrossPlatformNotification();
        dayNotification.AlertBody = body;
        // The fire date uses local time; for example, a 72-hour span fires three days after this
        // call.
        dayNotification.FireDate = DateTime.Now + timeToNotification;
        dayNotification.SoundName = "hud_mp_respawn.wav";

        // notification for android
        CrossPlatformNotification.AndroidSpecificProperties androidProperties = new CrossPlatformNotification.AndroidSpecificProperties();
        androidProperties.ContentTitle = "UNCHARTED: Fortune Hunter";
        androidProperties.TickerText = string.Empty;
        androidProperties.LargeIcon = "ic_launcher.png";

        dayNotification.AndroidProperties = androidProperties;

        // additional data
        IDictionary userInfo = new Dictionary<string, string>();
        // UserInfo carries a single "data" key with an empty value.
        userInfo["data"] = string.Empty;
        dayNotification.UserInfo = userInfo;

        NPBinding.NotificationService.ScheduleLocalNotification(dayNotification);

        // The body is matched against the upper-cased localized text, so the replace step below
        // runs only when the caller also upper-cases it, as OnApplicationPause does.
        if (body == Lingo.localization.Get("local_notification_message_3").ToUpper())
        {
            // cancel the previous three-day notification
            string notificationID = PlayerPrefs.GetString("3DayNotificationID");
            // The stored ID is cancelled before the new one replaces it; an empty or missing entry
            // skips the cancel.
            if (notificationID != null && notificationID != string.Empty)
                NPBinding.NotificationService.CancelLocalNotification(notificationID);

            PlayerPrefs.SetString("3DayNotificationID", dayNotification.GetNotificationID());
        }
        else if (body == Lingo.localization.Get("local_notification_message_4").ToUpper())
        {
            // cancel the previous seven-day notification
            string notificationID = PlayerPrefs.GetString("7DayNotificationID");
            // Same replace step as above, keyed on the seven-day message and its own PlayerPrefs
            // entry.
            if (notificationID != null && notificationID != string.Empty)
                NPBinding.NotificationService.CancelLocalNotification(notificationID);

            PlayerPrefs.SetString("7DayNotificationID", dayNotification.GetNotificationID());
        }
    }

    public static void ClearLocalNotifications()
    {
        if (!User.Instance.hasRegisteredForNotifcations)
            return;

        // Cancel all notifications
        NPBinding.NotificationService.CancelAllLocalNotification();
        NPBinding.NotificationService.ClearNotifications();
    }

    void OnApplicationPause(bool paused)
    {
        // Runs only when the app pauses, not when it resumes. The 72- and 168-hour spans place the
        // two reminders three and seven days after the pause.
        if (User.Instance.hasRegisteredForNotifcations && paused)
        {
            CancelNotificationByBody(Lingo.localization.Get("local_notification_message_3").ToUpper());
            CancelNotificationByBody(Lingo.localization.Get("local_notification_message_4").ToUpper());

            ScheduleLocalNotification(Lingo.localization.Get("local_notification_action").ToUpper(), Lingo.localization.Get("local_notification_message_3").ToUpper(), new TimeSpan(72, 0, 0));
            ScheduleLocalNotification(Lingo.localization.Get("local_notification_action").ToUpper(), Lingo.localization.Get("local_notification_message_4").ToUpper(), new TimeSpan(168, 0, 0));
        }
    }

    private void CancelNotificationByBody(string body)
    {
    }

    #endregion

    #region Helper

    public static string GetRandomDropMessage()
    {
        // The integer Range excludes its upper bound, so random is 0, 1 or 2 with equal odds, and
        // 0 keeps the base message.
        int random = UnityEngine.Random.Range(0, 3);

        string message = Lingo.localization.Get("local_notification_message").ToUpper();

        if (random == 1)
        {
            message = Lingo.localization.Get("local_notification_message_1").ToUpper();
        }
        else if (random == 2)
        {
            message = Lingo.localization.Get("local_notification_message_2").ToUpper();
        }

        return message;
    }

    #endregion
}
