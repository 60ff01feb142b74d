using System;

namespace TalmeDor.UK.BusinessLogic
{
    /// <summary>
    /// Android-only display options; the defaults are auto-cancel, the general channel and High
    /// priority.
    /// </summary>
    public class AndroidOptions
    {
        /// <summary>
        /// Enable to automatically remove the notification on click
        /// </summary>
        public bool AutoCancel { get; set; } = true;

        /// <summary>
        /// Enable sound and vibrations on channel criticity. Preferred over Sound property
        /// The channel ID associated with the notifications
        /// This value is required on API 26 and above
        /// Default value : Plugin.LocalNotification.GENERAL
        /// </summary>
        public string ChannelId { get; set; } = "Plugin.LocalNotification.GENERAL";

        /// <summary>
        /// The colour used for the icon and aspect of the notification.
        /// Default value null : The colour is the default attributed by the Android system
        /// Must be an Int ARGB colour value.
        /// </summary>
        public int? Color { get; set; }

        /// <summary>
        /// Name of the local icon tu use in the Drawable resource folder Format : str_small_notification
        /// </summary>
        public string IconName { get; set; }

        /// <summary>
        /// Color of the led blinking alerting the user of the notification.
        /// Must be an Int ARGB colour value.
        /// </summary>
        public int? LedColor { get; set; }

        /// <summary>
        /// Enable to prevent the cancelation of the notification by the user
        /// Default value : false.
        /// </summary>
        public bool Ongoing { get; set; }

        /// <summary>
        /// Notification Priority level
        /// </summary>
        public NotificationPriority Priority { get; set; } = NotificationPriority.High;

        /// <summary>
        /// Delay the cancelation of the notification after the defined <see cref="TimeSpan"/> has expired
        /// </summary>
        public TimeSpan? TimeoutAfter { get; set; }
    }
}
