using System;
using UnityEngine;

namespace Assets.SimpleAndroidNotifications
{
    public class NotificationParams
    {
        // ID that will be associated to this notification. Has to be uinique
        public int Id;

        // Delay until notification arrives
        public TimeSpan Delay;

        // Notification title
        public string Title;

        // Notification message
        public string Message;

        // Message that will be shown when notification arrives. If string is null or empty, "Message" property body will be used instead.
        public string Ticker;

        // notification icon color
        public Color SmallIconColor;

        // Type of notification's sound
        public bool Sound = true;

        // Type of notification's vibrating
        public bool Vibrate = true;

        // Type of notification's light
        public bool Light = true;

        /// <summary>
        /// Icon shown in the status bar; SmallIconColor tints it.
        /// </summary>
        public NotificationIcon SmallIcon;

        // name of large icon resource (should add it to Assets/Plugins/Android/res/drafable). Will be skipped, if an empty string was specified or if this parameter wasn't specified.
        public string LargeIcon;
    }
}
