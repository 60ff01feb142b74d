using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using TalmeDor.UK.BusinessLogic;
using TalmeDor.UK.Utilities;
using Xamarin.Essentials;

namespace TalmeDor.UK.Droid
{
    /// <summary>
    /// Local notification plumbing shared by MainActivity, NotificationServiceImpl, the scheduled
    /// worker and the action receiver: the default channel and the extras the payloads travel in.
    /// </summary>
    public static class NotificationCenter
    {
        /// <summary>
        /// Same value as AndroidOptions.ChannelId's default, so requests post to the channel made
        /// from a default NotificationChannelRequest.
        /// </summary>
        public const string DefaultChannelId = "Plugin.LocalNotification.GENERAL";

        /// <summary>
        /// Intent extra holding NotificationRequest.ReturningData.
        /// </summary>
        public const string ExtraReturnDataAndroid = "Plugin.LocalNotification.RETURN_DATA";

        /// <summary>
        /// Work input holding the serialized NotificationRequest of a scheduled notification.
        /// </summary>
        public const string ExtraReturnNotification = "Plugin.LocalNotification.RETURN_NOTIFICATION";

        /// <summary>
        /// Creates the channel described by the request; channels exist from API 26 (O).
        /// </summary>
        /// <param name="request">The channel settings.</param>
        public static void CreateNotificationChannel(NotificationChannelRequest request)
        {
            if (Build.VERSION.SdkInt < BuildVersionCodes.O)
            {
                return;
            }

            var channel = new NotificationChannel(request.Id, request.Name, request.Importance)
            {
                Description = request.Description,
                Group = request.Group,
                LightColor = request.LightColor,
                LockscreenVisibility = request.LockscreenVisibility
            };
            var notificationManager = (NotificationManager)Application.Context.GetSystemService(Context.NotificationService);
            notificationManager.CreateNotificationChannel(channel);
        }

        /// <summary>
        /// Hands the data of a tapped local notification to the app. The data is the list that
        /// AppointmentsService.CreateNotificationInstance serializes: index 0 is the menu key of the
        /// page to open and index 2 the appointment id, which the appointment list opens.
        /// </summary>
        /// <param name="intent">The intent that started or resumed MainActivity.</param>
        public static void NotifyNotificationTapped(Intent intent)
        {
            var returningData = intent?.GetStringExtra(ExtraReturnDataAndroid);
            // Launches that do not come from a local notification carry no data.
            if (string.IsNullOrWhiteSpace(returningData))
            {
                return;
            }

            var notificationData = new ObjectSerializer<List<string>>().DeserializeObject(returningData);
            App.NotificationTarget = notificationData[0];
            Preferences.Set(PreferencesAndSecureStorageConstants.PR_APPOINTMENT_ID_KEY, notificationData[2]);
        }
    }
}
