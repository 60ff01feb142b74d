using System;
using Android.Webkit;
using Xamarin.Forms.Platform.Android;

namespace TalmeDor.UK.Droid
{
    /// <summary>
    /// Chrome client that reports a page's HTML fullscreen requests (a video going fullscreen, for
    /// one) to CYVIVANWebViewRenderer, with the view the page wants shown.
    /// </summary>
    public class FullScreenEnabledWebChromeClient : FormsWebChromeClient
    {
        public event EventHandler<EnterFullScreenRequestedEventArgs> EnterFullscreenRequested;

        public event EventHandler ExitFullscreenRequested;

        public override void OnShowCustomView(Android.Views.View view, WebChromeClient.ICustomViewCallback callback)
        {
            EnterFullscreenRequested?.Invoke(this, new EnterFullScreenRequestedEventArgs(view));
        }

        public override void OnHideCustomView()
        {
            ExitFullscreenRequested?.Invoke(this, EventArgs.Empty);
        }
    }
}
