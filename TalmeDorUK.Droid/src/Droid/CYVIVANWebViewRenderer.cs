/*
 * Shows a PDF kept in the app's external Pictures folder inside an Android WebView, by loading the
 * bundled pdf.js viewer with the file's path. It also passes HTML fullscreen requests on to the
 * Forms element's commands. OnElementChanged and OnElementPropertyChanged both send the element's
 * FileName to GetPDFFile, which uses ResolveInFolder to keep the file inside that folder before
 * loading it. The chrome client raises fullscreen events, and the handlers here turn them into
 * command calls, orientation changes and App flags, using the element that OnElementChanged
 * stored.
 */
using System;
using Android.Content;
using Plugin.CurrentActivity;
using TalmeDor.UK.CustomControls;
using TalmeDor.UK.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using AWebView = Android.Webkit.WebView;

[assembly: ExportRenderer(typeof(CYVIVANWebView), typeof(CYVIVANWebViewRenderer))]
namespace TalmeDor.UK.Droid
{
    /// <summary>
    /// Renders CYVIVANWebView PDFs through the bundled pdf.js viewer and routes HTML fullscreen
    /// (e.g. video) to the element's commands.
    /// </summary>
    public class CYVIVANWebViewRenderer : WebViewRenderer
    {
        /// <summary>
        /// Per instance, so the fullscreen handlers act on the element attached to this renderer.
        /// </summary>
        CYVIVANWebView _xwebView;
        AWebView _androidWebkitWebView;

        public CYVIVANWebViewRenderer(Context context) : base(context)
        {

        }

        /// <summary>
        /// The renderer subscribes to the client's events here. The handlers read _xwebView only
        /// when an event fires, so they act on whichever element is attached at that moment.
        /// </summary>
        protected override FormsWebChromeClient GetFormsWebChromeClient()
        {
            var formsWebChromeClient = new FullScreenEnabledWebChromeClient();
            formsWebChromeClient.EnterFullscreenRequested += OnEnterFullscreenRequested;
            formsWebChromeClient.ExitFullscreenRequested += OnExitFullscreenRequested;
            return formsWebChromeClient;
        }

        void OnExitFullscreenRequested(object sender, EventArgs e)
        {
            // Nothing happens when no element is attached (_xwebView is null) or when the command
            // is missing or refuses to run. The flags and the portrait orientation are applied
            // only after the command has run.
            if (_xwebView?.ExitFullScreenCommand != null && _xwebView.ExitFullScreenCommand.CanExecute(null))
            {
                _xwebView.ExitFullScreenCommand.Execute(null);
                App.IsWorkingOnbackgroundMode = true;
                App.IsBackHandled = false;
                CrossCurrentActivity.Current.Activity.RequestedOrientation = Android.Content.PM.ScreenOrientation.Portrait;
            }
        }

        async void OnEnterFullscreenRequested(object sender, EnterFullScreenRequestedEventArgs e)
        {
            if (_xwebView?.EnterFullScreenCommand != null && _xwebView.EnterFullScreenCommand.CanExecute(null))
            {
                // Landscape is requested before the command runs. The native fullscreen view from
                // the event is wrapped as a Forms view and passed as the command parameter.
                CrossCurrentActivity.Current.Activity.RequestedOrientation = Android.Content.PM.ScreenOrientation.Landscape;
                _xwebView.EnterFullScreenCommand.Execute(e.View.ToView());
                App.IsBackHandled = true;
            }
        }

        protected override void OnElementChanged(ElementChangedEventArgs<WebView> e)
        {
            base.OnElementChanged(e);
            _xwebView = e.NewElement as CYVIVANWebView;
            _androidWebkitWebView = Control;
            // The custom client is set only on the first attachment, when there was no previous
            // element. The settings below are applied again on every element change.
            if (e.OldElement == null)
            {
                _androidWebkitWebView.SetWebViewClient(new CYVIVANWebViewClient(_xwebView));
            }

            if (e.NewElement != null)
            {
                var testView = e.NewElement as CYVIVANWebView;
                GetPDFFile(testView.FileName);                
            }

            var webSettings = _androidWebkitWebView.Settings;
            webSettings.JavaScriptEnabled = true;
            webSettings.PluginsEnabled = true;
            webSettings.DomStorageEnabled = true;
            webSettings.LoadsImagesAutomatically = true;
            webSettings.JavaScriptCanOpenWindowsAutomatically = true;
            _androidWebkitWebView.SetBackgroundColor(Android.Graphics.Color.Transparent);
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            var element = Element as CYVIVANWebView;
            if (Control != null && e.PropertyName == "FileName")
            {
                GetPDFFile(element.FileName);
            }
        }

        private void GetPDFFile(string fileName)
        {
            string path = Android.App.Application.Context.ApplicationContext.GetExternalFilesDir(Android.OS.Environment.DirectoryPictures).Path;
            // Allowing file access from file URLs lets viewer.html, which is itself loaded from a
            // file URL, read the PDF; universal access stays off.
            Control.Settings.AllowFileAccess = true;
            Control.Settings.AllowFileAccessFromFileURLs = true;
            Control.Settings.AllowUniversalAccessFromFileURLs = false;
            if (!string.IsNullOrWhiteSpace(fileName))
            {
                // A name that resolves outside the folder gives null, so nothing is loaded and the
                // current page stays as it is.
                string filePath = ResolveInFolder(path, fileName);
                if (filePath != null)
                {
                    Control.LoadUrl("file:///android_asset/pdfjs/web/viewer.html?file=file://" + filePath);
                }
            }
        }

        private static string ResolveInFolder(string folder, string fileName)
        {
            // Ending baseDir with exactly one separator stops a sibling folder such as
            // .../Pictures2 from passing the prefix test. Example: "a.pdf" gives
            // .../Pictures/a.pdf, which is returned. "../a.pdf" normalises to a path outside
            // .../Pictures/ and gives null. A rooted name such as "/x.pdf" replaces baseDir in
            // Combine and also gives null.
            string baseDir = System.IO.Path.GetFullPath(folder).TrimEnd(System.IO.Path.DirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
            string fullPath = System.IO.Path.GetFullPath(System.IO.Path.Combine(baseDir, fileName));
            return fullPath.StartsWith(baseDir, StringComparison.Ordinal) ? fullPath : null;
        }
    }
}
