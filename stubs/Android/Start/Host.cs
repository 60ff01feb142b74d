// Part of the start program (stubs/Android/Start), no Android type: does what Android does for the
// app. It makes the main thread, creates the app's Application class and the activity, runs its
// lifecycle (create, start, resume; pause and stop on "sleep"; restart, start, resume on "resume"),
// runs the main-thread queue, and between the app's work shows the screen and takes one typed
// command at a time, which it carries out through the controls themselves.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.App;
using Android.Content;
using Keycode = Android.Views.Keycode;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Stubs.Android.Start
{
    public sealed class Host
    {
        public const string Help = "commands: tap N | type N text | pick N index | toggle N | date N yyyy-mm-dd | time N hh:mm | back | answer ok/cancel/<button or text> | sleep | resume | push key=value ... | notification N | token [value] | network none/wifi/cellular | wait seconds | show | quit";

        /// <summary>How long the main thread must be idle before the screen is shown.</summary>
        private static readonly TimeSpan Quiet = TimeSpan.FromMilliseconds(300);

        /// <summary>How long to wait at most for the app's started work (async event handlers) to end before taking the next command.</summary>
        private static readonly TimeSpan MaxWait = TimeSpan.FromSeconds(30);

        private readonly TextWriter _output;
        private readonly BlockingCollection<string> _commands = new BlockingCollection<string>();
        private MainLooper _looper;
        private Activity _activity;
        private Screen _screen;
        private int _crashesShown;
        private int _urisShown;
        private int _activitiesShown;
        private readonly System.Collections.Generic.HashSet<Notification> _notificationsShown = new System.Collections.Generic.HashSet<Notification>();
        private DateTime _waitUntil;
        private bool _background;

        /// <summary>HTTP requests in flight on any thread (a background sync too): the app has not settled while one runs.</summary>
        private static int _httpRequests;

        private Host(TextWriter output) { _output = output; }

        /// <summary>Starts the app with its activity TActivity, and runs it until "quit", the end of input or the app closing.</summary>
        public static void Run<TActivity>(TextReader input, TextWriter output) where TActivity : Activity, new()
        {
            new Host(output).Loop(typeof(TActivity), input);
        }

        private void Loop(Type activityType, TextReader input)
        {
            var previousContext = SynchronizationContext.Current;
            _looper = MainLooper.Prepare();
            System.Diagnostics.ActivitySource.AddActivityListener(new System.Diagnostics.ActivityListener
            {
                ShouldListenTo = source => source.Name == "System.Net.Http",
                Sample = (ref System.Diagnostics.ActivityCreationOptions<System.Diagnostics.ActivityContext> options) => System.Diagnostics.ActivitySamplingResult.PropagationData,
                ActivityStarted = activity => Interlocked.Increment(ref _httpRequests),
                ActivityStopped = activity => Interlocked.Decrement(ref _httpRequests),
            });
            _screen = new Screen(new Dialogs());
            var reader = new Thread(() =>
            {
                string line;
                while ((line = input.ReadLine()) != null) _commands.Add(line);
                _commands.CompleteAdding();
            }) { IsBackground = true, Name = "input" };
            reader.Start();

            _looper.Post(() =>
            {
                CreateApplication(activityType.Assembly);
                _activity = (Activity)Activator.CreateInstance(activityType);
                _activity.Intent = new Intent("android.intent.action.MAIN");
                _activity.PerformCreate(null);
                _activity.PerformStart();
                _activity.PerformResume();
            });

            var lastWork = DateTime.UtcNow;
            var waitingSince = DateTime.UtcNow;
            var lastRender = DateTime.MinValue;
            string shown = null;
            int lastingOperations = 0;
            bool mustShow = false, pagesChanged = true, redraw = true;
            try
            {
                while (true)
                {
                    if (_looper.RunPending() > 0)
                    {
                        lastWork = DateTime.UtcNow;
                        pagesChanged = redraw = true;
                        continue;
                    }
                    if (_activity == null)
                    {
                        _output.Write(Notes() + "(the app did not start)\n");
                        return;
                    }
                    if (pagesChanged)
                    {
                        pagesChanged = false;
                        if (_screen.Update())
                        {
                            lastWork = DateTime.UtcNow;
                            pagesChanged = true;
                            continue;
                        }
                    }
                    var now = DateTime.UtcNow;
                    bool idle = now - lastWork >= Quiet;
                    // Work the app keeps running past MaxWait (a polling loop, say) no longer holds commands back.
                    int operations = _looper.PendingOperations + Volatile.Read(ref _httpRequests);
                    if (operations < lastingOperations || (idle && now - waitingSince >= MaxWait)) lastingOperations = operations;
                    bool settled = idle && now >= _waitUntil && (operations <= lastingOperations || _screen.Dialogs.IsOpen || PopupNavigation.PopupStack.Count > 0);
                    if (idle && (redraw || mustShow || now - lastRender >= TimeSpan.FromSeconds(1)))
                    {
                        var text = Notes() + (_background ? "(the app is in the background; resume brings it back)\n" : _screen.Render());
                        lastRender = now;
                        redraw = false;
                        if (text != shown || (mustShow && settled))
                        {
                            _output.Write(text);
                            _output.Flush();
                            shown = text;
                            mustShow = false;
                        }
                    }
                    if (_activity.IsFinishing || PlatformServices.QuitRequested)
                    {
                        _output.WriteLine("(the app closed)");
                        return;
                    }
                    if (settled && !mustShow && _commands.TryTake(out var command))
                    {
                        _output.WriteLine("> " + command);
                        if (!Execute(command.Trim())) return;
                        lastWork = waitingSince = DateTime.UtcNow;
                        mustShow = pagesChanged = redraw = true;
                        continue;
                    }
                    if (settled && !mustShow && _commands.IsCompleted) return;
                    _looper.WaitForWork(TimeSpan.FromMilliseconds(50));
                }
            }
            finally
            {
                _output.Flush();
                SynchronizationContext.SetSynchronizationContext(previousContext);
            }
        }

        /// <summary>Android creates the app's [Application] class before the activity and calls its OnCreate.</summary>
        private static void CreateApplication(Assembly assembly)
        {
            var type = assembly.GetTypes().FirstOrDefault(t => typeof(global::Android.App.Application).IsAssignableFrom(t) && t.GetCustomAttribute<ApplicationAttribute>() != null);
            if (type == null) return;
            var application = (global::Android.App.Application)Activator.CreateInstance(type, IntPtr.Zero, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
            application.OnCreate();
        }

        /// <summary>What happened outside the page since the last screen: crashes, and uris and activities the app opened.</summary>
        private string Notes()
        {
            var notes = new System.Text.StringBuilder();
            lock (_looper.Crashes)
            {
                foreach (var crash in _looper.Crashes.Skip(_crashesShown)) notes.Append($"!!! the app threw {crash.GetType().Name}: {crash.Message}\n{string.Join("\n", (crash.StackTrace ?? string.Empty).Split('\n').Take(4).Select(l => "    " + l.Trim()))}\n");
                _crashesShown = _looper.Crashes.Count;
            }
            lock (PlatformServices.OpenedUris)
            {
                foreach (var uri in PlatformServices.OpenedUris.Skip(_urisShown)) notes.Append($"(the app opened {uri})\n");
                _urisShown = PlatformServices.OpenedUris.Count;
            }
            lock (Context.StartedActivities)
            {
                foreach (var intent in Context.StartedActivities.Skip(_activitiesShown)) notes.Append($"(the app started {intent.ComponentType?.Name ?? intent.Action} {intent.Data})\n");
                _activitiesShown = Context.StartedActivities.Count;
            }
            foreach (var posted in _activity == null ? new global::Android.Service.Notification.StatusBarNotification[0] : Notifications.GetActiveNotifications().Where(n => _notificationsShown.Add(n.Notification)).ToArray())
            {
                notes.Append($"(notification {posted.Id}: {posted.Notification.Extras.GetString(Notification.ExtraTitle)} - {posted.Notification.Extras.GetString(Notification.ExtraText)})\n");
            }
            return notes.ToString();
        }

        #region Commands

        /// <summary>Carries out one command; false to end.</summary>
        private bool Execute(string command)
        {
            var parts = command.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return true;
            var verb = parts[0].ToLowerInvariant();
            try
            {
                switch (verb)
                {
                    case "quit":
                    case "exit":
                        return false;
                    case "show":
                        return true;
                    case "wait":
                        // Lets the app's timers run for that many seconds before the next command.
                        _waitUntil = DateTime.UtcNow.AddSeconds(parts.Length > 1 && int.TryParse(parts[1], out var seconds) ? seconds : 1);
                        return true;
                    case "help":
                        _output.WriteLine(Help);
                        return true;
                    case "network":
                        // The phone's network going down or coming back (read by the connectivity stand-in).
                        Environment.SetEnvironmentVariable(Plugin.Connectivity.CrossConnectivity.StateVariable, parts.Length > 1 ? parts[1] : "wifi");
                        return true;
                    case "push":
                        Push(command.Substring(parts[0].Length));
                        return true;
                    case "token":
                        MessagingService().OnNewToken(parts.Length > 1 ? parts[1] : Guid.NewGuid().ToString("N"));
                        return true;
                    case "notification":
                        OpenNotification(parts.Length > 1 && int.TryParse(parts[1], out var id) ? id : -1);
                        return true;
                    case "resume":
                        if (!_background) { Say("the app is in the foreground"); return true; }
                        _background = false;
                        _activity.PerformRestart();
                        _activity.PerformStart();
                        _activity.PerformResume();
                        return true;
                }
                if (_background)
                {
                    Say("the app is in the background: resume");
                    return true;
                }
                switch (verb)
                {
                    case "back":
                        // Back cancels an open dialog; otherwise the activity gets the key.
                        if (!_screen.Dialogs.Cancel()) _activity.PerformKeyDown(Keycode.Back);
                        return true;
                    case "sleep":
                        _background = true;
                        _activity.PerformPause();
                        _activity.PerformStop();
                        return true;
                    case "answer":
                        if (!_screen.Dialogs.Answer(command.Substring(parts[0].Length).Trim())) Say("no dialog takes that answer");
                        return true;
                }
                if (_screen.Dialogs.IsOpen)
                {
                    Say("a dialog is open: answer it (or back)");
                    return true;
                }
                if (parts.Length < 2 || !int.TryParse(parts[1], out var number) || _screen.TargetOf(number) == null)
                {
                    Say(parts.Length < 2 ? Help : $"no control [{(parts.Length > 1 ? parts[1] : string.Empty)}] on the screen");
                    return true;
                }
                var target = _screen.TargetOf(number);
                var argument = parts.Length > 2 ? parts[2] : string.Empty;
                if (target is Element element && Screen.Disabled(element)) { Say($"[{number}] is disabled"); return true; }
                switch (verb)
                {
                    case "tap": Tap(target); break;
                    case "type": Type(target, argument); break;
                    case "pick": Pick(target, argument); break;
                    case "toggle": Toggle(target); break;
                    case "date": SetDate(target, argument); break;
                    case "time": SetTime(target, argument); break;
                    default: Say(Help); break;
                }
            }
            catch (CommandException ex)
            {
                Say(ex.Message);
            }
            catch (Exception ex)
            {
                lock (_looper.Crashes) _looper.Crashes.Add(ex);
            }
            return true;
        }

        private void Say(string text) => _output.WriteLine("(" + text + ")");

        private NotificationManager Notifications => (NotificationManager)_activity.GetSystemService(Context.NotificationService);

        /// <summary>"push key=value ...": FCM hands the data message to the app's messaging service (values run to the next key=).</summary>
        private void Push(string pairs)
        {
            var data = new JavaMap();
            foreach (System.Text.RegularExpressions.Match pair in System.Text.RegularExpressions.Regex.Matches(pairs, @"(\w+)=(.*?)(?=\s+\w+=|\s*$)")) data[pair.Groups[1].Value] = pair.Groups[2].Value;
            MessagingService().OnMessageReceived(new Firebase.Messaging.RemoteMessage(data));
        }

        /// <summary>The app's FCM service, as FCM starts it to hand over a message or a new token ("token [value]").</summary>
        private Firebase.Messaging.FirebaseMessagingService MessagingService()
        {
            var type = _activity.GetType().Assembly.GetTypes().FirstOrDefault(t => typeof(Firebase.Messaging.FirebaseMessagingService).IsAssignableFrom(t))
                ?? throw new CommandException("the app has no messaging service");
            return (Firebase.Messaging.FirebaseMessagingService)Activator.CreateInstance(type);
        }

        /// <summary>
        /// "notification N": a tap on a posted notification sends its content intent. An intent for the running
        /// activity (standard launch mode, ClearTop) finishes it and creates it anew with that intent, as Android does.
        /// </summary>
        private void OpenNotification(int id)
        {
            var posted = Notifications.GetActiveNotifications().FirstOrDefault(n => n.Id == id) ?? throw new CommandException($"no notification {id}");
            int started = Context.StartedActivities.Count;
            posted.Notification.ContentIntent?.Send();
            var intent = Context.StartedActivities.Skip(started).LastOrDefault(i => i.ComponentType == _activity.GetType());
            if (intent == null) return;
            // The old activity gets only pause and stop here, with no destroy call, while Android
            // destroys an activity it finishes.
            if (!_background)
            {
                _activity.PerformPause();
                _activity.PerformStop();
            }
            _background = false;
            _activity = (Activity)Activator.CreateInstance(intent.ComponentType);
            _activity.Intent = intent;
            _activity.PerformCreate(null);
            _activity.PerformStart();
            _activity.PerformResume();
        }

        /// <summary>A Java map as the bindings give it: a missing key reads as null.</summary>
        private sealed class JavaMap : System.Collections.Generic.Dictionary<string, string>, System.Collections.Generic.IDictionary<string, string>
        {
            string System.Collections.Generic.IDictionary<string, string>.this[string key]
            {
                get => TryGetValue(key, out var value) ? value : null;
                set => this[key] = value;
            }
        }

        private void Tap(object target)
        {
            switch (target)
            {
                case Button button:
                    button.SendPressed();
                    button.SendReleased();
                    button.SendClicked();
                    return;
                case ImageButton imageButton:
                    imageButton.SendPressed();
                    imageButton.SendReleased();
                    imageButton.SendClicked();
                    return;
                case Screen.RowTarget row:
                    if (row.Group >= 0) row.List.NotifyRowTapped(row.Group, row.Index, row.Cell);
                    else row.List.NotifyRowTapped(row.Index, row.Cell);
                    return;
                case Screen.SpanTarget span:
                    foreach (var tap in span.Span.GestureRecognizers.OfType<TapGestureRecognizer>().ToList()) tap.SendTapped(span.Label);
                    return;
                case Screen.TabTarget tab:
                    tab.Tabbed.CurrentPage = tab.Page;
                    return;
                case ToolbarItem item:
                    ((IMenuItemController)item).Activate();
                    return;
                case View view when view.GestureRecognizers.OfType<TapGestureRecognizer>().Any():
                    foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList()) tap.SendTapped(view);
                    return;
                case InputView input:
                    input.SetValue(VisualElement.IsFocusedPropertyKey, true);
                    return;
                case SwitchCell _:
                case Switch _:
                case CheckBox _:
                case RadioButton _:
                    Toggle(target);
                    return;
                case View view when Screen.Property(view, "Checked")?.PropertyType == typeof(bool):
                    Toggle(target);
                    return;
            }
            throw new CommandException("that control is not tapped; see help");
        }

        /// <summary>Typing as the keyboard does: focus, the text, Done (Completed), focus leaves.</summary>
        private static void Type(object target, string text)
        {
            switch (target)
            {
                case Entry entry:
                    entry.SetValue(VisualElement.IsFocusedPropertyKey, true);
                    entry.Text = text;
                    entry.SendCompleted();
                    entry.SetValue(VisualElement.IsFocusedPropertyKey, false);
                    return;
                case SearchBar search:
                    search.SetValue(VisualElement.IsFocusedPropertyKey, true);
                    search.Text = text;
                    search.OnSearchButtonPressed();
                    search.SetValue(VisualElement.IsFocusedPropertyKey, false);
                    return;
                case Editor editor:
                    editor.SetValue(VisualElement.IsFocusedPropertyKey, true);
                    editor.Text = text;
                    editor.SetValue(VisualElement.IsFocusedPropertyKey, false);
                    editor.SendCompleted();
                    return;
                case EntryCell cell:
                    cell.Text = text;
                    cell.SendCompleted();
                    return;
            }
            throw new CommandException("that control takes no typing");
        }

        private static void Pick(object target, string argument)
        {
            if (!int.TryParse(argument, out var index)) throw new CommandException("pick N index: the index is a number");
            switch (target)
            {
                case Picker picker:
                    if (index < -1 || index >= picker.Items.Count) throw new CommandException($"the picker has {picker.Items.Count} items (0-{picker.Items.Count - 1})");
                    picker.SetValue(VisualElement.IsFocusedPropertyKey, true);
                    picker.SelectedIndex = index;
                    picker.SetValue(VisualElement.IsFocusedPropertyKey, false);
                    return;
                case View view when Screen.Property(view, "ItemsSource")?.GetValue(view) is System.Collections.IList items:
                    if (index < 0 || index >= items.Count) throw new CommandException($"the wheel has {items.Count} items (0-{items.Count - 1})");
                    Screen.Property(view, "SelectedItem").SetValue(view, items[index]);
                    return;
            }
            throw new CommandException("that control is not a picker");
        }

        private static void Toggle(object target)
        {
            switch (target)
            {
                case Switch toggle: toggle.IsToggled = !toggle.IsToggled; return;
                case SwitchCell cell: cell.On = !cell.On; return;
                case CheckBox check: check.IsChecked = !check.IsChecked; return;
                case RadioButton radio: radio.IsChecked = true; return;
                case View view when Screen.Property(view, "Checked") is PropertyInfo check && check.PropertyType == typeof(bool):
                    // A radio button is checked by a tap; a check box flips.
                    check.SetValue(view, view.GetType().Name.Contains("Radio") || !(bool)check.GetValue(view));
                    return;
            }
            throw new CommandException("that control is not a switch or check box");
        }

        private static void SetDate(object target, string argument)
        {
            if (!(target is DatePicker picker)) throw new CommandException("that control is not a date picker");
            if (!DateTime.TryParseExact(argument, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date)) throw new CommandException("date N yyyy-mm-dd");
            if (date < picker.MinimumDate || date > picker.MaximumDate) throw new CommandException($"the date must be from {picker.MinimumDate:yyyy-MM-dd} to {picker.MaximumDate:yyyy-MM-dd}");
            picker.SetValue(VisualElement.IsFocusedPropertyKey, true);
            picker.Date = date;
            picker.SetValue(VisualElement.IsFocusedPropertyKey, false);
        }

        private static void SetTime(object target, string argument)
        {
            if (!(target is TimePicker picker)) throw new CommandException("that control is not a time picker");
            if (!TimeSpan.TryParseExact(argument, "h\\:mm", CultureInfo.InvariantCulture, out var time)) throw new CommandException("time N hh:mm");
            picker.SetValue(VisualElement.IsFocusedPropertyKey, true);
            picker.Time = time;
            picker.SetValue(VisualElement.IsFocusedPropertyKey, false);
        }

        private sealed class CommandException : Exception
        {
            public CommandException(string message) : base(message) { }
        }

        #endregion
    }
}
