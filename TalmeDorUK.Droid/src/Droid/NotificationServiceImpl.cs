using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using AndroidX.Core.App;
using AndroidX.Work;
using TalmeDor.UK.BusinessLogic;

[assembly: Xamarin.Forms.Dependency(typeof(TalmeDor.UK.Droid.NotificationServiceImpl))]
namespace TalmeDor.UK.Droid
{
    /// <summary>
    /// Android implementation of INotificationService: a request is posted at once, or at its
    /// NotifyTime by ScheduledNotificationWorker through WorkManager. Work is unique per
    /// notification id, so showing an id again replaces the earlier one.
    /// </summary>
    /// <seealso cref="TalmeDor.UK.BusinessLogic.INotificationService" />
    public class NotificationServiceImpl : INotificationService
    {
        private readonly NotificationManager _notificationManager = (NotificationManager)Application.Context.GetSystemService(Context.NotificationService);
        private readonly WorkManager _workManager = WorkManager.GetInstance(Application.Context);

        /// <summary>
        /// Cancels the notification with the given id, shown or still scheduled.
        /// </summary>
        /// <param name="notificationId">The ID number of the notification</param>
        public void Cancel(int notificationId)
        {
            _workManager.CancelUniqueWork(notificationId.ToString());
            _notificationManager.Cancel(notificationId);
        }

        /// <summary>
        /// Cancels every notification of the app, shown or still scheduled.
        /// </summary>
        public void CancelAll()
        {
            _workManager.CancelAllWork();
            _notificationManager.CancelAll();
        }

        /// <summary>
        /// Shows the notification now, or schedules it when its NotifyTime is still ahead.
        /// </summary>
        /// <param name="notificationRequest">The notification request.</param>
        public void Show(NotificationRequest notificationRequest)
        {
            if (notificationRequest.NotifyTime.HasValue && notificationRequest.NotifyTime.Value > DateTime.Now)
            {
                ShowLater(notificationRequest);
            }
            else
            {
                ShowNow(notificationRequest);
            }
        }

        private void ShowLater(NotificationRequest notificationRequest)
        {
            // The worker gets the whole request and calls Show with it once the time has come.
            var serializedNotification = new ObjectSerializer<NotificationRequest>().SerializeObject(notificationRequest);
            var workRequest = OneTimeWorkRequest.Builder.From<ScheduledNotificationWorker>()
                .SetInitialDelay(notificationRequest.NotifyTime.Value - DateTime.Now)
                .SetInputData(new Data.Builder().PutString(NotificationCenter.ExtraReturnNotification, serializedNotification).Build())
                .Build();
            _workManager.EnqueueUniqueWork(notificationRequest.NotificationId.ToString(), ExistingWorkPolicy.Replace, workRequest);
        }

        private void ShowNow(NotificationRequest notificationRequest)
        {
            var context = Application.Context;

            // A tap opens MainActivity with the returning data, which NotificationCenter hands
            // to the app.
            var intent = new Intent(context, typeof(MainActivity));
            intent.SetFlags(ActivityFlags.ClearTop);
            intent.PutExtra(NotificationCenter.ExtraReturnDataAndroid, notificationRequest.ReturningData);
            var pendingIntent = PendingIntent.GetActivity(context, notificationRequest.NotificationId, intent, PendingIntentFlags.UpdateCurrent);

            var builder = new NotificationCompat.Builder(context, notificationRequest.Android.ChannelId)
                .SetContentTitle(notificationRequest.Title)
                .SetContentText(notificationRequest.Description)
                .SetStyle(new NotificationCompat.BigTextStyle().BigText(notificationRequest.Description))
                .SetNumber(notificationRequest.BadgeNumber)
                .SetAutoCancel(notificationRequest.Android.AutoCancel)
                .SetPriority((int)notificationRequest.Android.Priority)
                .SetSmallIcon(Resource.Drawable.notification)
                .SetContentIntent(pendingIntent);

            // Each action label becomes a button whose intent CustomActionReceiver matches by
            // name, carrying the same returning data.
            foreach (var action in GetActions(notificationRequest.ReturningData))
            {
                var actionIntent = new Intent(context, typeof(CustomActionReceiver));
                actionIntent.SetAction(action);
                actionIntent.PutExtra(NotificationCenter.ExtraReturnDataAndroid, notificationRequest.ReturningData);
                builder.AddAction(Resource.Drawable.notification, action, PendingIntent.GetBroadcast(context, notificationRequest.NotificationId, actionIntent, PendingIntentFlags.UpdateCurrent));
            }

            _notificationManager.Notify(notificationRequest.NotificationId, builder.Build());
        }

        /// <summary>
        /// The action labels: index 4 of the returning data list holds them serialized, as
        /// CustomActionReceiver reads them. A request without returning data has none.
        /// </summary>
        private static List<string> GetActions(string returningData)
        {
            if (string.IsNullOrWhiteSpace(returningData))
            {
                return new List<string>();
            }

            var notificationData = new ObjectSerializer<List<string>>().DeserializeObject(returningData);
            return new ObjectSerializer<List<string>>().DeserializeObject(notificationData[4]);
        }
    }
}
