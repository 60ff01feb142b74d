using System;

namespace TalmeDor.UK.BusinessLogic
{
    public interface INotificationService
    {
        /// <summary>
        /// Cancel a notification with a given id from the status bar
        /// </summary>
        /// <param name="notificationId">
        /// The ID number of the notification
        /// </param> 
        void Cancel(int notificationId);

        /// <summary>
        /// Cancels all the notification that this application has delivered from the status bar.
        /// </summary>
        void CancelAll();

        /// <summary>
        /// Shows a notification of type <see cref="NotificationRequest"/>
        /// </summary>
        /// <param name="notificationRequest">The notification request.</param>
        void Show(NotificationRequest notificationRequest);
    }

    /// <summary>
    /// Notification priority.
    /// </summary>
    public enum NotificationPriority
    {
        /// <summary>
        /// Values run from -2 to 2 with Default at 0, so ordering by value ranks priority from
        /// lowest to highest.
        /// </summary>
        Min = -2,
        Low = -1,
        Default = 0,
        High = 1,
        Max = 2
    }

    /// <summary>
    /// Delegate for notification tapped.
    /// </summary>
    public delegate void NotificationTappedEventHandler(NotificationTappedEventArgs e);
}
