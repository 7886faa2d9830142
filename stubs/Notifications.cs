// Stand-in for the device's local notifications (Assets.SimpleAndroidNotifications): a plain
// stand-in written for this project, not the vendor's code. Notifications are only kept in a list
// and printed; nothing is shown on a device.
using System;
using System.Collections.Generic;
using UnityEngine;
using Assets.SimpleAndroidNotifications.Enums;

namespace Assets.SimpleAndroidNotifications.Enums
{
    public enum NotificationIcon { Message }
}

namespace Assets.SimpleAndroidNotifications
{
    public static class NotificationManager
    {
        static readonly List<string> scheduled = new List<string>();

        public static int SendWithAppIcon(TimeSpan delay, string title, string message, Color smallIconColor, NotificationIcon smallIcon = NotificationIcon.Message)
        {
            scheduled.Add(title);
            Engine.Output?.Invoke("[notifications] scheduled in " + delay.TotalSeconds.ToString(System.Globalization.CultureInfo.InvariantCulture) + " s: " + title + " - " + message);
            return scheduled.Count;
        }

        public static void CancelAll()
        {
            Engine.Output?.Invoke("[notifications] cancelled all (" + scheduled.Count + " scheduled)");
            scheduled.Clear();
        }
    }
}
