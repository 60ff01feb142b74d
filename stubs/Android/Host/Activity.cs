// Stand-in of Mono.Android's Android.App.Activity: the screen the app runs in, with the lifecycle
// methods Android calls (the host calls them through the Perform* methods, as Android's
// ActivityThread does), the window, inflater and orientation the app uses.
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;

namespace Android.App
{
    public class Activity : ContextWrapper
    {
        public Intent Intent { get; set; } = new Intent();
        public Window Window { get; } = new Window();
        public IWindowManager WindowManager { get; } = new WindowManagerImpl();
        public LayoutInflater LayoutInflater => new LayoutInflater(this);
        public ScreenOrientation RequestedOrientation { get; set; } = ScreenOrientation.Unspecified;

        /// <summary>True once the activity was finished (Back with nothing left to go back to).</summary>
        public bool IsFinishing { get; private set; }

        public void AddContentView(View view, ViewGroup.LayoutParams @params)
        {
            view.LayoutParameters = @params;
            Window.DecorView.AddView(view);
        }

        public void Finish() => IsFinishing = true;

        #region Lifecycle (the base methods tell the application's lifecycle callbacks, as on Android)

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
            foreach (var callback in Application.LifecycleCallbacks) callback.OnActivityCreated(this, savedInstanceState);
        }

        protected virtual void OnStart()
        {
            foreach (var callback in Application.LifecycleCallbacks) callback.OnActivityStarted(this);
        }

        protected virtual void OnRestart() { }

        protected virtual void OnResume()
        {
            foreach (var callback in Application.LifecycleCallbacks) callback.OnActivityResumed(this);
        }

        protected virtual void OnPause()
        {
            foreach (var callback in Application.LifecycleCallbacks) callback.OnActivityPaused(this);
        }

        protected virtual void OnStop()
        {
            foreach (var callback in Application.LifecycleCallbacks) callback.OnActivityStopped(this);
        }

        protected virtual void OnNewIntent(Intent intent) { }
        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }
        public virtual bool OnKeyDown(Keycode keyCode, KeyEvent e) => false;

        /// <summary>Back that no one consumed finishes the activity.</summary>
        public virtual void OnBackPressed() => Finish();

        #endregion

        #region What the host calls (Android's ActivityThread and input dispatch)

        public void PerformCreate(Bundle savedInstanceState) => OnCreate(savedInstanceState);
        public void PerformStart() => OnStart();
        public void PerformRestart() => OnRestart();
        public void PerformResume() => OnResume();
        public void PerformPause() => OnPause();
        public void PerformStop() => OnStop();

        /// <summary>A key press: OnKeyDown first; a Back it does not consume goes to OnBackPressed.</summary>
        public void PerformKeyDown(Keycode keyCode)
        {
            if (!OnKeyDown(keyCode, new KeyEvent()) && keyCode == Keycode.Back) OnBackPressed();
        }

        #endregion
    }
}
