/*
 * Handles taps on notification action buttons. The intent's extra holds a serialized string list
 * for the notification: index 1 is its numeric id and index 4 is a serialized list of action
 * names. The intent's action is compared against the first three names, ignoring case and
 * surrounding whitespace, to choose what to do.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using TalmeDor.UK.BusinessLogic;
using Xamarin.Forms;

namespace TalmeDor.UK.Droid
{
    [BroadcastReceiver]
    public class CustomActionReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            Bundle extras = intent.Extras;
            if (extras != null && !extras.IsEmpty)
            {
                var notificationService = new NotificationServiceImpl();
                var notificationData = new ObjectSerializer<List<string>>();
                var notification = notificationData.DeserializeObject(extras.GetString(NotificationCenter.ExtraReturnDataAndroid, string.Empty));
                var actions = new ObjectSerializer<List<string>>().DeserializeObject(notification[4]);
                if (notification?.Count > 0)
                {
                    if (intent.Action.Trim().ToLower() == actions[0].Trim().ToLower())
                    {
                        // First action: dismiss only this notification.
                        notificationService.Cancel(System.Convert.ToInt32(notification[1]));
                    }
                    else if (intent.Action.Trim().ToLower() == actions[1].Trim().ToLower())
                    {
                        // Second action: dismiss both this notification and the one under the
                        // negated id; for example, id 7 cancels 7 and -7.
                        notificationService.Cancel(System.Convert.ToInt32(notification[1]));
                        notificationService.Cancel(System.Convert.ToInt32(notification[1]) * -1);
                    }
                    else if (intent.Action.Trim().ToLower() == actions[2].Trim().ToLower())
                    {
                        // Third action: open MainActivity with the original payload. NewTask is
                        // needed because the activity is started from a receiver rather than from
                        // an activity.
                        Intent launch = new Intent(context, typeof(MainActivity));
                        launch.SetFlags(ActivityFlags.NewTask);
                        notificationService.Cancel(System.Convert.ToInt32(notification[1]));
                        launch.PutExtra(NotificationCenter.ExtraReturnDataAndroid, extras.GetString(NotificationCenter.ExtraReturnDataAndroid, string.Empty));
                        Android.App.Application.Context.StartActivity(launch);
                    }
                }
            }
        }
    }
}
