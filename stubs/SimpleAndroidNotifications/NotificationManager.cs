// Stand-in for the Simple Android Notifications asset (Assets.SimpleAndroidNotifications.NotificationManager):
// nothing is shown; scheduled notifications are kept in a list (a later one with the same id replaces the
// earlier, as on the device) until CancelAll.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

namespace Assets.SimpleAndroidNotifications
{
    public static class NotificationManager
    {
        private static readonly List<ScheduledNotification> _scheduled = new List<ScheduledNotification>();

        public static ReadOnlyCollection<ScheduledNotification> Scheduled
        {
            get { return _scheduled.AsReadOnly(); }
        }

        /// <summary>
        /// The icon is the asset's NotificationIcon, which lives in src (the game's copy of the asset), so it is
        /// taken here as an Enum.
        /// </summary>
        public static void Send(int id, TimeSpan delay, string title, string message, Color smallIconColor,
            Enum smallIcon)
        {
            _scheduled.RemoveAll(x => x.Id == id);
            _scheduled.Add(new ScheduledNotification(id, delay, title, message, smallIconColor, smallIcon));
        }

        public static void CancelAll()
        {
            _scheduled.Clear();
        }

        public class ScheduledNotification
        {
            internal ScheduledNotification(int id, TimeSpan delay, string title, string message, Color smallIconColor,
                Enum smallIcon)
            {
                Id = id;
                Delay = delay;
                Title = title;
                Message = message;
                SmallIconColor = smallIconColor;
                SmallIcon = smallIcon;
            }

            public int Id { get; private set; }

            public TimeSpan Delay { get; private set; }

            public string Title { get; private set; }

            public string Message { get; private set; }

            public Color SmallIconColor { get; private set; }

            public Enum SmallIcon { get; private set; }
        }
    }
}
