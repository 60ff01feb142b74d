/*
 * Receives Firebase Cloud Messaging messages and posts them as local notifications.
 * OnMessageReceived maps the data payload onto SendNotification's arguments, trying a primary key
 * and then a fallback key for each one, and posts a fixed notification when the payload has no
 * data. SendNotification builds an intent back to MainActivity that carries the category and
 * identifier, makes sure the "srcChannelID" channel exists on Android 8 and later, and posts under
 * the given id. OnNewToken stores refreshed tokens in Preferences.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using Firebase.Messaging;
using TalmeDor.UK.Utilities;
using Xamarin.Essentials;

namespace TalmeDor.UK.Droid
{
    [Service]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class FcmMessagingService : FirebaseMessagingService
    {
        public override void OnMessageReceived(RemoteMessage message)
        {
            GenericMethods.LogData($"OnMessageReceived : {message?.Data?.Count}| {message}");

            if (message.Data?.Keys.Count > 0)
            {
                // Each field falls back to its second key when the first is absent; for example,
                // data {notificationID:"5"} with no notificationNumber gives id 5. Convert.ToInt32
                // turns null (both keys missing) into 0 and throws on non-numeric text.
                SendNotification(title: GetDataValue(message.Data, "title"), message: GetDataValue(message.Data, "message"),
                                 notificationID: Convert.ToInt32(GetDataValue(message.Data, "notificationNumber") ?? GetDataValue(message.Data, "notificationID")),
                                 badge: Convert.ToInt32(GetDataValue(message.Data, "msgcnt") ?? GetDataValue(message.Data, "badge")),
                                 notificationCategory: GetDataValue(message.Data, "BackendType") ?? GetDataValue(message.Data, "category"),
                                 notificationIdentifier: GetDataValue(message.Data, "BackendIID") ?? GetDataValue(message.Data, "notificationIdentifier"));
            }
            else
            {
                // A message without data fields still posts a notification, with fixed text, id 1,
                // badge 1, category "M1" and identifier "2".
                SendNotification(title: "Sleep & Respiratory Care", message: "Notification Received!!!",
                                  notificationID: 1, badge: 1, "M1", "2");
            }
        }

        private static string GetDataValue(IDictionary<string, string> data, string key)
        {
            return data.TryGetValue(key, out var value) ? value : null;
        }

        public override void OnNewToken(string p0)
        {
            // The new token is stored together with a changed flag; nothing in this class clears
            // the flag.
            Preferences.Set("NotificationTokenKey", p0);
            Preferences.Set("NotificationTokenChangedKey", true);
        }

        void SendNotification(string title, string message, int notificationID, int badge, string notificationCategory, string notificationIdentifier)
        {
            var intent = new Intent(this, typeof(MainActivity));
            // A new action on each call keeps the intents from comparing equal. Each notification
            // therefore gets its own PendingIntent and keeps its own category and identifier
            // extras instead of sharing one.
            intent.SetAction(Java.Lang.JavaSystem.CurrentTimeMillis().ToString());
            intent.AddFlags(ActivityFlags.ClearTop);
            intent.PutExtra("category", notificationCategory);
            intent.PutExtra("notificationIdentifier", notificationIdentifier);
            var pendingIntent = PendingIntent.GetActivity(this, 0, intent, PendingIntentFlags.CancelCurrent);

            var notificationBuilder = new NotificationCompat.Builder(this, "srcChannelID")
                .SetContentTitle(title)
                .SetContentText(message)
                .SetVisibility(NotificationCompat.VisibilityPublic)
                .SetDefaults(NotificationCompat.DefaultAll)
                .SetStyle(new NotificationCompat.BigTextStyle()
                .BigText(message))
                .SetPriority(NotificationCompat.PriorityHigh)
                .SetSmallIcon(Resource.Drawable.notification)
                .SetContentIntent(pendingIntent)
                .SetAutoCancel(true)
                .SetNumber(badge)
                .SetColor(ContextCompat.GetColor(this, Resource.Color.primarycolor))
                .SetChannelId("srcChannelID");

            var notificationManager = (NotificationManager)GetSystemService(NotificationService);

            // Channels exist only from Android 8 (API 26). The channel id matches the one given to
            // the builder, and creating the channel again on later calls does not reset settings
            // the user has changed.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                var channel = new NotificationChannel("srcChannelID", "srcChannelName", NotificationImportance.High);
                channel.EnableLights(true);
                channel.EnableVibration(true);
                channel.SetShowBadge(true);
                channel.LockscreenVisibility = NotificationVisibility.Public;
                notificationManager.CreateNotificationChannel(channel);
            }

            // Posting with an id that is already on screen replaces that notification.
            notificationManager.Notify(notificationID, notificationBuilder.Build());
        }
    }
}
