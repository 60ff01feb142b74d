// Stand-in of Xamarin.Forms.Platform.Android.FormsAppCompatActivity: the activity that hosts a
// Xamarin.Forms Application. It keeps the App that LoadApplication hands over (the host's screen
// shows its pages) and turns the activity lifecycle into the App's Start, Sleep and Resume, and,
// as AppCompat does by default, into Disappearing and Appearing of the pages on screen.
using AppCompat = Xamarin.Forms.PlatformConfiguration.AndroidSpecific.AppCompat.Application;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : AndroidX.AppCompat.App.AppCompatActivity
    {
        private enum LifecycleState { None, OnCreate, OnStart, OnResume, OnPause, OnStop, OnRestart }

        private int _statusBarHeight = -1;
        private LifecycleState _previousState;
        private LifecycleState _currentState;

        public static int TabLayoutResource { get; set; }
        public static int ToolbarResource { get; set; }

        /// <summary>Host hook (not in Xamarin.Forms): the screen sends its pages Appearing (true) or Disappearing (false).</summary>
        public static event System.Action<bool> PagesShown;

        /// <summary>The Application given to LoadApplication.</summary>
        public Application LoadedApplication { get; private set; }

        protected void LoadApplication(Application application)
        {
            LoadedApplication = application ?? throw new System.ArgumentNullException(nameof(application));
            Application.SetCurrentApplication(application);
        }

        protected override void OnCreate(global::Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetState(LifecycleState.OnCreate);
        }

        protected override void OnStart()
        {
            base.OnStart();
            SetState(LifecycleState.OnStart);
        }

        protected override void OnRestart()
        {
            base.OnRestart();
            SetState(LifecycleState.OnRestart);
        }

        protected override void OnResume()
        {
            base.OnResume();
            SetState(LifecycleState.OnResume);
            if (LoadedApplication != null && AppCompat.GetSendAppearingEventOnResume(LoadedApplication)) PagesShown?.Invoke(true);
        }

        protected override void OnPause()
        {
            base.OnPause();
            if (LoadedApplication != null && AppCompat.GetSendDisappearingEventOnPause(LoadedApplication)) PagesShown?.Invoke(false);
            SetState(LifecycleState.OnPause);
        }

        protected override void OnStop()
        {
            base.OnStop();
            SetState(LifecycleState.OnStop);
        }

        /// <summary>Back goes to the top modal page or the main page; when none handles it the activity finishes.</summary>
        public override void OnBackPressed()
        {
            var modalStack = LoadedApplication?.MainPage?.Navigation.ModalStack;
            var page = modalStack != null && modalStack.Count > 0 ? modalStack[modalStack.Count - 1] : LoadedApplication?.MainPage;
            if (page != null && page.SendBackButtonPressed()) return;
            base.OnBackPressed();
        }

        /// <summary>First start after create: SendStart; stop after pause: SendSleep; restart after stop: SendResume.</summary>
        private void SetState(LifecycleState state)
        {
            _previousState = _currentState;
            _currentState = state;
            if (LoadedApplication == null) return;
            if (_previousState == LifecycleState.OnCreate && _currentState == LifecycleState.OnStart) LoadedApplication.SendStart();
            else if (_previousState == LifecycleState.OnStop && _currentState == LifecycleState.OnRestart) LoadedApplication.SendResume();
            else if (_previousState == LifecycleState.OnPause && _currentState == LifecycleState.OnStop) LoadedApplication.SendSleep();
        }
    }
}
