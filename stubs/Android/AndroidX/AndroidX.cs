// Stand-in of the AndroidX bindings TalmeDorUK.Droid uses: NotificationCompat (builds the Notification the
// manager keeps), ContextCompat, FileProvider (content uris of the app's files), NestedScrollView,
// and WorkManager, which keeps unique one-time work and runs its worker when the delay is over.
using System;
using System.Collections.Generic;
using System.Threading;
using Android.App;
using Android.Content;

namespace AndroidX.Core.App
{
    public static class NotificationCompat
    {
        public const int VisibilityPublic = 1;
        public const int DefaultAll = -1;
        public const int PriorityHigh = 1;

        public class Builder : Java.Lang.Object
        {
            private readonly Notification _notification = new Notification();
            private readonly List<Notification.Action> _actions = new List<Notification.Action>();

            public Builder(Context context, string channelId) { _notification.ChannelId = channelId; }

            public Builder SetContentTitle(string title) { _notification.Extras.PutString(Notification.ExtraTitle, title); return this; }
            public Builder SetContentText(string text) { _notification.Extras.PutString(Notification.ExtraText, text); return this; }
            public Builder SetContentIntent(PendingIntent intent) { _notification.ContentIntent = intent; return this; }
            public Builder SetNumber(int number) { _notification.Number = number; return this; }
            public Builder SetChannelId(string channelId) { _notification.ChannelId = channelId; return this; }
            public Builder AddAction(int icon, string title, PendingIntent intent) { _actions.Add(new Notification.Action(icon, title, intent)); return this; }
            /// <summary>
            /// Each of these setters ignores its argument, unlike AndroidX, which stores the value
            /// on the notification it builds.
            /// </summary>
            public Builder SetVisibility(int visibility) => this;
            public Builder SetDefaults(int defaults) => this;
            public Builder SetStyle(Style style) => this;
            public Builder SetPriority(int priority) => this;
            public Builder SetSmallIcon(int icon) => this;
            public Builder SetAutoCancel(bool autoCancel) => this;
            public Builder SetColor(int argb) => this;

            public Notification Build()
            {
                _notification.Actions = _actions.ToArray();
                return _notification;
            }
        }

        public abstract class Style : Java.Lang.Object { }

        public class BigTextStyle : Style
        {
            /// <summary>
            /// The text is ignored in this stub, unlike AndroidX, which keeps it for the expanded
            /// notification.
            /// </summary>
            public BigTextStyle BigText(string text) => this;
        }
    }
}

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        /// <summary>Colours are drawn only; the stand-in has no colour resources to read.</summary>
        public static int GetColor(Context context, int id) => 0;
    }

    /// <summary>
    /// GetUriForFile makes its path from the file's own path and never checks it. AndroidX maps the
    /// file through the provider's configured paths and throws an IllegalArgumentException for a
    /// file outside them.
    /// </summary>
    public class FileProvider : ContentProvider
    {
        /// <summary>content://authority/&lt;file path&gt;, which opens the same file.</summary>
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file) =>
            new Android.Net.Uri("content://" + authority + "/" + file.Path.TrimStart('/'), file.Path);
    }

    public class ContentProvider : Java.Lang.Object { }
}

namespace AndroidX.Core.Widget
{
    public class NestedScrollView : Android.Widget.FrameLayout
    {
        public NestedScrollView(Context context) : base(context) { }
    }
}

namespace AndroidX.Work
{
    public sealed class Data : Java.Lang.Object
    {
        private readonly Dictionary<string, string> _values;

        private Data(Dictionary<string, string> values) { _values = values; }

        public string GetString(string key) => _values.TryGetValue(key, out var value) ? value : null;

        public sealed class Builder : Java.Lang.Object
        {
            private readonly Dictionary<string, string> _values = new Dictionary<string, string>();

            public Builder PutString(string key, string value) { _values[key] = value; return this; }
            public Data Build() => new Data(new Dictionary<string, string>(_values));
        }
    }

    public sealed class WorkerParameters : Java.Lang.Object
    {
        internal WorkerParameters(Data inputData) { InputData = inputData; }
        internal Data InputData { get; }
    }

    public abstract class ListenableWorker : Java.Lang.Object
    {
        protected ListenableWorker(Context context, WorkerParameters workerParams) { ApplicationContext = context; InputData = workerParams.InputData; }

        public Context ApplicationContext { get; }
        public Data InputData { get; }

        public class Result : Java.Lang.Object
        {
            private Result(bool success) { IsSuccess = success; }
            internal bool IsSuccess { get; }

            public static Result InvokeSuccess() => new Result(true);
            public static Result InvokeFailure() => new Result(false);
        }
    }

    public abstract class Worker : ListenableWorker
    {
        protected Worker(Context context, WorkerParameters workerParams) : base(context, workerParams) { }

        public abstract Result DoWork();
    }

    public class OneTimeWorkRequest : Java.Lang.Object
    {
        private OneTimeWorkRequest(Type workerType, TimeSpan delay, Data input) { WorkerType = workerType; Delay = delay; InputData = input; }

        internal Type WorkerType { get; }
        internal TimeSpan Delay { get; }
        internal Data InputData { get; }

        public sealed class Builder : Java.Lang.Object
        {
            private readonly Type _workerType;
            private TimeSpan _delay;
            private Data _input = new Data.Builder().Build();

            private Builder(Type workerType) { _workerType = workerType; }

            public static Builder From<TWorker>() where TWorker : ListenableWorker => new Builder(typeof(TWorker));

            public Builder SetInitialDelay(TimeSpan delay) { _delay = delay; return this; }
            public Builder SetInputData(Data inputData) { _input = inputData; return this; }
            public OneTimeWorkRequest Build() => new OneTimeWorkRequest(_workerType, _delay, _input);
        }
    }

    public enum ExistingWorkPolicy { Replace = 0, Keep = 1 }

    /// <summary>Unique one-time work by name: each runs its worker once its delay is over, unless cancelled first.</summary>
    public class WorkManager : Java.Lang.Object
    {
        private static readonly WorkManager Instance = new WorkManager();
        /// <summary>
        /// Pending work lives only in memory here, so it is lost when the process ends. WorkManager
        /// persists its work across restarts.
        /// </summary>
        private readonly Dictionary<string, Timer> _pending = new Dictionary<string, Timer>();

        public static WorkManager GetInstance(Context context) => Instance;

        /// <summary>The names of the work waiting to run.</summary>
        public IList<string> PendingWork { get { lock (_pending) return new List<string>(_pending.Keys); } }

        public void EnqueueUniqueWork(string uniqueWorkName, ExistingWorkPolicy policy, OneTimeWorkRequest work)
        {
            lock (_pending)
            {
                if (_pending.TryGetValue(uniqueWorkName, out var existing))
                {
                    if (policy == ExistingWorkPolicy.Keep) return;
                    existing.Dispose();
                }
                var due = DateTime.UtcNow + work.Delay;
                Timer timer = null;
                timer = new Timer(_ => Run(uniqueWorkName, timer, work, due));
                _pending[uniqueWorkName] = timer;
                Arm(timer, due);
            }
        }

        public void CancelUniqueWork(string uniqueWorkName)
        {
            lock (_pending)
            {
                if (_pending.TryGetValue(uniqueWorkName, out var timer)) timer.Dispose();
                _pending.Remove(uniqueWorkName);
            }
        }

        public void CancelAllWork()
        {
            lock (_pending)
            {
                foreach (var timer in _pending.Values) timer.Dispose();
                _pending.Clear();
            }
        }

        // A timer waits at most about 49 days; longer delays are waited for in steps.
        private static void Arm(Timer timer, DateTime due) =>
            timer.Change((long)Math.Min(Math.Max((due - DateTime.UtcNow).TotalMilliseconds, 0), uint.MaxValue - 1d), Timeout.Infinite);

        private void Run(string name, Timer timer, OneTimeWorkRequest work, DateTime due)
        {
            lock (_pending)
            {
                if (!_pending.TryGetValue(name, out var current) || current != timer) return;
                if (DateTime.UtcNow < due) { Arm(timer, due); return; }
                _pending.Remove(name);
                timer.Dispose();
            }
            // DoWork is called only on Worker subclasses, and its Result is dropped. WorkManager
            // records success or failure.
            var worker = (ListenableWorker)Activator.CreateInstance(work.WorkerType, Android.App.Application.Context, new WorkerParameters(work.InputData));
            (worker as Worker)?.DoWork();
        }
    }
}
