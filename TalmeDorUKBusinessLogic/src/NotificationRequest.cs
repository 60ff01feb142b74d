/*
 * Holds the settings for one local notification: text, badge, sound, optional time, returned data
 * and a snooze flag; Android options start at their defaults.
 */
using System;

namespace TalmeDor.UK.BusinessLogic
{
    public class NotificationRequest
    {
        public int BadgeNumber { get; set; }

        public string Description { get; set; }

        public int NotificationId { get; set; }

        public DateTime? NotifyTime { get; set; }

        public string ReturningData { get; set; }

        public string Sound { get; set; }

        public string Title { get; set; }

        public bool IsSnoozeRequest { get; set; }

        public AndroidOptions Android { get; set; } = new AndroidOptions();
    }
}
