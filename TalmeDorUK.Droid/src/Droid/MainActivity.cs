/*
 * Hosts the Xamarin.Forms app on Android as its main activity. OnCreate sets up layout resources,
 * font scale, the XLabs container, status bar, plugins and notification channels, then records the
 * launch notification extras and loads App. OnResume and OnPause pair up: they register or
 * unregister the headset broadcast receiver, tell the video renderer the app woke or slept, and
 * flip the static foreground flag. Image picking works through a shared completion source that a
 * caller sets before starting a pick with PickImageId; OnActivityResult then decodes, scales and
 * rotates the image and completes it. Hardware back and volume keys are handled here as well.
 */
using Acr.UserDialogs;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Database;
using Android.Gms.Auth.Api.SignIn;
using Android.Gms.Tasks;
using Android.Graphics;
using Android.Media;
using Android.Media.Audiofx;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Com.Twilio.Video;
using Java.Lang;
using OxyPlot.Xamarin.Forms.Platform.Android;
using Plugin.CurrentActivity;
using Plugin.Fingerprint;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Rg.Plugins.Popup;
using TalmeDor.UK.BusinessLogic;
using TalmeDor.UK.Utilities;
using TalmeDor.UK.Models;
using System.Net.Http;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using XLabs.Ioc;
using XLabs.Platform.Device;
using XLabs.Platform.Services.Media;

namespace TalmeDor.UK.Droid
{
    /// <summary>
    /// ConfigChanges lists orientation and screen size, so Android hands rotation to this activity
    /// instead of recreating it. MainLauncher is false, so the app's start activity is a different
    /// one.
    /// </summary>
    [Activity(Label = "Zentevik sleep support service", Icon = "@drawable/ic_launcher", MainLauncher = false, ScreenOrientation = ScreenOrientation.Portrait, Theme = "@style/MyTheme", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class MainActivity : FormsAppCompatActivity, IActionBar, IOrientation
    {
        /// <summary>
        /// Id of the channel that CreateNotificationChannel registers on API 26 and later.
        /// </summary>
        internal static readonly string CHANNEL_ID = "src_notification_channel";
        /// <summary>
        /// Set true at the end of OnCreate and OnResume and false in OnPause. It is static, so
        /// other code can read it without an activity instance.
        /// </summary>
        public static bool _isAppForeground;
        /// <summary>
        /// Request code that OnActivityResult matches to finish PickImageTaskCompletionSource.
        /// </summary>
        public static readonly int PickImageId = 1000;

        /// <summary>
        /// Fetched once in OnCreate and used by OnKeyDown to change the music stream volume.
        /// </summary>
        private AudioManager _audioManager;
        /// <summary>
        /// Created once in OnCreate. OnResume registers it and OnPause unregisters it.
        /// </summary>
        private CallIntentReceiver receiver;

        protected override void OnCreate(Bundle bundle)
        {
            // FormsAppCompatActivity reads these layout ids inside base.OnCreate, so they must be
            // set before that call.
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;

            TabLayoutResource = Resource.Layout.Tabbar;
            base.OnCreate(bundle);

            // Pins FontScale to 1 before anything is inflated, so text size ignores the user's
            // system font setting.
            AdjustFont();

            _audioManager = (AudioManager)Android.App.Application.Context.ApplicationContext.GetSystemService(AudioService);

            // The resolver is global, so a recreated activity skips registering the container a
            // second time.
            if (!Resolver.IsSet)
            {
                SetIoc();
            }

            receiver = new CallIntentReceiver();

            // SetStatusBarColor exists from API 21. Reflection zeroes the private status bar
            // height of FormsAppCompatActivity; if that field is not found, the null-conditional
            // call does nothing. The colour is RGB 13, 39, 75.
            if ((int)Android.OS.Build.VERSION.SdkInt >= 21)
            {
                var statusBarField = typeof(FormsAppCompatActivity).GetField("_statusBarHeight", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                statusBarField?.SetValue(this, 0);
                Window.SetStatusBarColor(new Android.Graphics.Color(13, 39, 75));
            }

            // DismissKeyboard, SetPortrait, SetSensor and image decoding all read this. The
            // fingerprint plugin gets a lambda, so it resolves whatever activity is current at the
            // moment it is called.
            CrossCurrentActivity.Current.Activity = this;
            CrossFingerprint.SetCurrentActivityResolver(() => CrossCurrentActivity.Current.Activity);

            // Xamarin.Forms flags must be set before Forms.Init, which comes two lines below.
            global::Xamarin.Forms.Forms.SetFlags(new string[] { "CarouselView_Experimental" });
            Popup.Init(this, bundle);
            global::Xamarin.Forms.Forms.Init(this, bundle);
            UserDialogs.Init(this);
            CreateNotificationChannel();
            PlotViewRenderer.Init();

            // The tap target comes from the launch intent's "category" extra and the item it names
            // from its "notificationIdentifier" extra. When an extra is absent an empty string is
            // stored, so neither is ever null.
            App.NotificationTarget = this.Intent.GetStringExtra("category") ?? string.Empty;
            App.NotificationIdentifier = this.Intent.GetStringExtra("notificationIdentifier") ?? string.Empty;
            NotificationCenter.CreateNotificationChannel(new NotificationChannelRequest { });

            // Adds an empty FrameLayout that fills the screen as an extra content view on top of
            // the Forms content.
            var root = new FrameLayout.LayoutParams(FrameLayout.LayoutParams.MatchParent, FrameLayout.LayoutParams.MatchParent);
            var layout = new FrameLayout(this) { LayoutParameters = root };
            AddContentView(layout, root);

            LoadApplication(new App());
            // Runs after LoadApplication so the App exists when a tap that launched the app is
            // handled. Taps that arrive while the activity is already running go through
            // OnNewIntent.
            NotificationCenter.NotifyNotificationTapped(Intent);
            GetSdkVersion();

            _isAppForeground = true;
        }

        /// <summary>
        /// Hands the results to Plugin.Permissions so its pending permission requests can finish,
        /// and then to the base class.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        /// <summary>
        /// A caller sets this before launching a picker with PickImageId. OnActivityResult
        /// completes it with null on Canceled, or with a PNG stream on Ok when data is present.
        /// </summary>
        public System.Threading.Tasks.TaskCompletionSource<System.IO.Stream> PickImageTaskCompletionSource { set; get; }

        private void GetSdkVersion()
        {
            // Stores the device's Android API level (for example 29) under the "AppVersion"
            // preference key.
            Preferences.Set("AppVersion", (int)Android.OS.Build.VERSION.SdkInt);
        }

        protected override void OnNewIntent(Intent intent)
        {
            NotificationCenter.NotifyNotificationTapped(intent);

            base.OnNewIntent(intent);
        }

        private void AdjustFont()
        {
            var configuration = this.Resources.Configuration;

            configuration.FontScale = 1;
            this.Resources.UpdateConfiguration(configuration, this.Resources.DisplayMetrics);
        }

        private void SetIoc()
        {
            var container = new SimpleContainer();
            // The IDisplay registration resolves IDevice, so both come from
            // AndroidDevice.CurrentDevice.
            container.Register<IDevice>(t => AndroidDevice.CurrentDevice).Register<IDisplay>(t => t.Resolve<IDevice>().Display);
            Resolver.SetResolver(container.GetResolver());
        }

        /// <summary>
        /// Request code 1903 reads the signed-in account from the result intent, PickImageId
        /// finishes image picking, and any other code is ignored.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            switch (requestCode)
            {
                case 1903:
                    var task = GoogleSignIn.GetSignedInAccountFromIntent(data);
                    break;

                // PickImageId is static readonly rather than const, so it cannot be a constant
                // case label; a when guard is used instead.
                case var value when value == PickImageId:
                    if (resultCode == Result.Canceled)
                    {
                        PickImageTaskCompletionSource.SetResult(null);
                        break;
                    }

                    if (resultCode == Result.Ok && data != null)
                    {
                        var stream = GetCorrectlyOrientedImage((Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity).ApplicationContext, data.Data);
                        PickImageTaskCompletionSource.SetResult(stream);
                    }

                    break;
            }
        }

        /// <summary>
        /// Reads the "orientation" column for the URI. If the cursor is null or has anything other
        /// than exactly one row, it returns 90; otherwise it returns the stored value in degrees.
        /// </summary>
        public int GetOrientation(Context context, Android.Net.Uri photoUri)
        {
            // For some reason we could only get image orientation by querying the media store.
            // (for others we used https://stackoverflow.com/a/31715869.
            ICursor cursor = context.ContentResolver.Query(photoUri, new[] { "orientation" }, null, null, null);
            if (cursor == null || cursor.Count != 1)
            {
                return 90; // Assume vertical
            }

            cursor.MoveToFirst();
            return cursor.GetInt(0);
        }

        private System.IO.Stream GetCorrectlyOrientedImage(Context context, Android.Net.Uri photoUri)
        {
            // The screen width saved under "ScreenWidth" is the size bound for decoding; it
            // defaults to 0 when unset.
            double maxDimension = Preferences.Get("ScreenWidth", 0d);
            var stream = context.ContentResolver.OpenInputStream(photoUri);
            var options = new BitmapFactory.Options();
            // This first pass reads only OutWidth and OutHeight without allocating pixels. It
            // consumes the stream, which is why the URI is opened again before the real decode.
            options.InJustDecodeBounds = true;
            BitmapFactory.DecodeStream(stream, null, options);

            int height, width;
            var orientation = GetOrientation(context, photoUri);
            // For 90 or 270 the raw dimensions are kept; for any other value they are swapped. For
            // example, orientation 0 with OutWidth 4000 and OutHeight 3000 gives height 4000 and
            // width 3000.
            if (orientation == 90 || orientation == 270)
            {
                height = options.OutHeight;
                width = options.OutWidth;
            }
            else
            {
                height = options.OutWidth;
                width = options.OutHeight;
            }

            stream = context.ContentResolver.OpenInputStream(photoUri);
            Bitmap imageBitmap;
            if (height > maxDimension || width > maxDimension)
            {
                // Example: maxDimension 1080, height 4000, width 3000 gives ratios 3.70 and 2.78.
                // The larger is 3.70, which the int cast truncates to InSampleSize 3, so the
                // result can still exceed maxDimension.
                float heightRatio = height / (float)maxDimension;
                float widthRatio = width / (float)maxDimension;
                float inSampleSize = System.Math.Max(heightRatio, widthRatio);

                var sampleOptions = new BitmapFactory.Options();
                sampleOptions.InSampleSize = (int)inSampleSize;
                imageBitmap = BitmapFactory.DecodeStream(stream, null, sampleOptions);
            }
            else
            {
                imageBitmap = BitmapFactory.DecodeStream(stream);
            }

            // Rotate image with appropriate orientation
            if (orientation > 0)
            {
                var matrix = new Matrix();
                matrix.PostRotate(orientation);
                imageBitmap = Bitmap.CreateBitmap(imageBitmap, 0, 0, imageBitmap.Width, imageBitmap.Height, matrix, true);
            }

            using (var memoryStream = new System.IO.MemoryStream())
            {
                // PNG is lossless, so Android ignores the quality value 75. The bytes are copied
                // into a new stream positioned at 0, which stays usable after the using block
                // disposes the first stream.
                imageBitmap.Compress(Bitmap.CompressFormat.Png, 75, memoryStream);
                return new System.IO.MemoryStream(memoryStream.ToArray());
            }
        }

        protected override void OnResume()
        {
            var intentFilter = new IntentFilter("android.intent.action.HEADSET_PLUG");
            // The receiver is registered on every resume and unregistered on every pause.
            this.RegisterReceiver(receiver, intentFilter);

            // The video renderer is notified only once App.MasterPageInstance exists. OnPause
            // applies the same check.
            if (App.MasterPageInstance != null)
            {
                CyvivanVideoViewRenderer.Instance.OnAppResume();
            }

            base.OnResume();

            _isAppForeground = true;
        }

        protected override void OnPause()
        {
            base.OnPause();

            this.UnregisterReceiver(receiver);

            if (App.MasterPageInstance != null)
            {
                CyvivanVideoViewRenderer.Instance.OnAppSleep();
            }

            _isAppForeground = false;
        }

        /// <summary>
        /// Back pops a page through MasterPage.Instance only when App.IsBackHandled is false and
        /// the main page is a MasterPage. It shows the busy indicator first. The method returns
        /// true for every key, so base.OnKeyDown never runs and default key handling, including
        /// back closing the activity, does not happen.
        /// </summary>
        public override bool OnKeyDown(Keycode keyCode, KeyEvent e)
        {
            if (keyCode == Keycode.Back && !App.IsBackHandled && Xamarin.Forms.Application.Current.MainPage is MasterPage)
            {
                App.ShowBusyIndicator = true;
                (MasterPage.Instance as BaseContentPage).PopPageAsync();
            }

            if (keyCode == Keycode.VolumeDown) // volume down key pressed
            {
                // Adjusts the music stream one step and shows the system volume UI.
                _audioManager.AdjustStreamVolume(Stream.Music, Adjust.Lower, VolumeNotificationFlags.ShowUi);
            }

            if (keyCode == Keycode.VolumeUp) // volume up key pressed
            {
                _audioManager.AdjustStreamVolume(Stream.Music, Adjust.Raise, VolumeNotificationFlags.ShowUi);
            }

            return true;
        }

        public void DismissKeyboard()
        {
            InputMethodManager inputManager = InputMethodManager.FromContext(Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity.ApplicationContext);
            // NotAlways hides the keyboard only if the user did not open it explicitly.
            inputManager.HideSoftInputFromWindow(Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity.Window.DecorView.WindowToken, HideSoftInputFlags.NotAlways);
        }

        /// <summary>
        /// Channels exist from API 26, so earlier versions return at once. Any exception is written
        /// to debug output and swallowed, so startup continues.
        /// </summary>
        private void CreateNotificationChannel()
        {
            try
            {
                if (((int)Android.OS.Build.VERSION.SdkInt) < 26)
                {
                    return;
                }

                var channel = new NotificationChannel(CHANNEL_ID, "FCM Notifications", NotificationImportance.Default)
                {

                    Description = "Push Notification Messages will appear in this channel"
                };
                var notificationManager = (NotificationManager)GetSystemService(NotificationService);
                notificationManager.CreateNotificationChannel(channel);
            }
            catch (System.Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(ex.Message);
            }
        }

        #region IOrientation implementation

        public void SetPortrait()
        {
            CrossCurrentActivity.Current.Activity.RequestedOrientation = ScreenOrientation.Portrait;
        }

        /// <summary>
        /// Sensor lets the device's physical rotation choose the orientation again after
        /// SetPortrait.
        /// </summary>
        public void SetSensor()
        {
            CrossCurrentActivity.Current.Activity.RequestedOrientation = ScreenOrientation.Sensor;
        }

        #endregion IOrientation implementation

        /// <summary>
        /// Returns true when the audio manager reports a wired headset or Bluetooth A2DP as on.
        /// There is no await, so the returned task is already complete.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> IsHeadphoneConnected()
        {
            AudioManager audioManager = (AudioManager)Android.App.Application.Context.GetSystemService(Context.AudioService);

            if (audioManager.WiredHeadsetOn || audioManager.BluetoothA2dpOn)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

    }
}
