// Stand-in for the Etcetera Android plugin (not on these machines): local notifications are kept in a
// static list (id, time, texts) that a run or a test can read; dialogs, the inline web view, the review
// prompt and the email composer are not shown, each call writes what it was asked on standard output.
using System;
using System.Collections.Generic;

public class EtceteraAndroid
{
    /// <summary>A local notification scheduled and not cancelled.</summary>
    public class ScheduledNotification
    {
        public int id;
        public long secondsFromNow;
        /// <summary>When it was scheduled and when it would show (UTC).</summary>
        public DateTime scheduledAt;
        public DateTime fireTime;
        public string title;
        public string subtitle;
        public string tickerText;
        public string extraData;

        public override string ToString()
        {
            return string.Format("id={0} secondsFromNow={1} fireTime={2:u} title={3} subtitle={4} tickerText={5} extraData={6}",
                id, secondsFromNow, fireTime, PluginLog.Quote(title), PluginLog.Quote(subtitle), PluginLog.Quote(tickerText), PluginLog.Quote(extraData));
        }
    }

    static readonly object s_lock = new object();
    static readonly List<ScheduledNotification> s_notifications = new List<ScheduledNotification>();
    static int s_lastNotificationId = 0;

    /// <summary>The notifications scheduled and not cancelled, in the order they were scheduled (a copy).</summary>
    public static List<ScheduledNotification> scheduledNotifications
    {
        get
        {
            lock (s_lock)
                return new List<ScheduledNotification>(s_notifications);
        }
    }

    /// <summary>Drops every kept notification, as if the device had been reset (for runs and tests).</summary>
    public static void clearScheduledNotifications()
    {
        lock (s_lock)
            s_notifications.Clear();
    }

    public static int scheduleNotification(long secondsFromNow, string title, string subtitle, string tickerText, string extraData)
    {
        ScheduledNotification notification = new ScheduledNotification();
        notification.secondsFromNow = secondsFromNow;
        notification.scheduledAt = DateTime.UtcNow;
        notification.fireTime = notification.scheduledAt.AddSeconds(secondsFromNow);
        notification.title = title;
        notification.subtitle = subtitle;
        notification.tickerText = tickerText;
        notification.extraData = extraData;
        lock (s_lock)
        {
            notification.id = ++s_lastNotificationId;
            s_notifications.Add(notification);
        }
        PluginLog.Write("EtceteraAndroid", "scheduleNotification " + notification);
        return notification.id;
    }

    public static void cancelNotification(int notificationId)
    {
        int removed;
        lock (s_lock)
            removed = s_notifications.RemoveAll(n => n.id == notificationId);
        PluginLog.Write("EtceteraAndroid", "cancelNotification id=" + notificationId + (removed > 0 ? "" : " (none scheduled with this id)"));
    }

    public static void showProgressDialog(string title, string message)
    {
        PluginLog.Write("EtceteraAndroid", "showProgressDialog title=" + PluginLog.Quote(title) + " message=" + PluginLog.Quote(message));
    }

    public static void hideProgressDialog()
    {
        PluginLog.Write("EtceteraAndroid", "hideProgressDialog");
    }

    public static void inlineWebViewShow(string url, int x, int y, int width, int height)
    {
        PluginLog.Write("EtceteraAndroid", string.Format("inlineWebViewShow url={0} x={1} y={2} width={3} height={4}", url, x, y, width, height));
    }

    public static void inlineWebViewClose()
    {
        PluginLog.Write("EtceteraAndroid", "inlineWebViewClose");
    }

    public static void askForReview(int launchesUntilPrompt, int hoursUntilFirstPrompt, int hoursBetweenPrompts, string title, string message, bool isAmazonAppStore)
    {
        PluginLog.Write("EtceteraAndroid", string.Format("askForReview launchesUntilPrompt={0} hoursUntilFirstPrompt={1} hoursBetweenPrompts={2} title={3} message={4} isAmazonAppStore={5}",
            launchesUntilPrompt, hoursUntilFirstPrompt, hoursBetweenPrompts, PluginLog.Quote(title), PluginLog.Quote(message), isAmazonAppStore));
    }

    public static void resetAskForReview()
    {
        PluginLog.Write("EtceteraAndroid", "resetAskForReview");
    }

    public static void showEmailComposer(string toAddress, string subject, string text, bool isHTML, string attachmentFilePath)
    {
        PluginLog.Write("EtceteraAndroid", string.Format("showEmailComposer to={0} subject={1} isHTML={2} attachment={3} text={4}",
            PluginLog.Quote(toAddress), PluginLog.Quote(subject), isHTML, PluginLog.Quote(attachmentFilePath), PluginLog.Quote(text)));
    }
}
