using System;

namespace TalmeDor.UK.BusinessLogic
{
    /// <summary>
    /// Carries the ReturningData string of the notification that was tapped.
    /// </summary>
    public class NotificationTappedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the returning data of the tapped notification
        /// </summary>
        public string Data { get; set; }
    }
}
