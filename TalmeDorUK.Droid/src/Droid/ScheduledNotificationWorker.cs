/*
 * Runs as a WorkManager job that posts a scheduled notification. The job's input data carries a
 * serialized NotificationRequest. When that data is missing or blank the job fails; otherwise a
 * background task deserializes the request and shows it through NotificationServiceImpl.
 */
using System.Threading.Tasks;
using Android.Content;
using AndroidX.Work;
using TalmeDor.UK.BusinessLogic;

namespace TalmeDor.UK.Droid
{
	/// <summary>
	/// Keeps the linker from stripping members, including the constructor WorkManager uses to
	/// create the worker.
	/// </summary>
	[global::Android.Runtime.Preserve(AllMembers = true)]
	class ScheduledNotificationWorker : Worker
	{
		public ScheduledNotificationWorker(Context context, WorkerParameters workerParameters) : base(context, workerParameters)
		{
		}

		public override Result DoWork()
		{
            var serializedNotification = InputData.GetString(NotificationCenter.ExtraReturnNotification);

            if (string.IsNullOrWhiteSpace(serializedNotification))
                return Result.InvokeFailure();

            Task.Run(() =>
            {
                var notificationService = new NotificationServiceImpl();
                var objectSerializer = new ObjectSerializer<NotificationRequest>();
                var notificationRequest = objectSerializer.DeserializeObject(serializedNotification);

                if (notificationRequest.IsSnoozeRequest)
                {
                    // A snooze first removes the notification under the negated id, then shows the
                    // request.
                    notificationService.Cancel(notificationRequest.NotificationId * -1);
                    notificationService.Show(notificationRequest);
                }
                else
                {
                    notificationService.Show(notificationRequest);
                }
            });
            return Result.InvokeSuccess();
        }
	}
}
