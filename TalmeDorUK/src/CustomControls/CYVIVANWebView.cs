using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace TalmeDor.UK.CustomControls
{
    /// <summary>
    /// Web view that can show a PDF file by name, carry HTML content for subclasses to wrap, grow
    /// to its content height, run commands when a video enters or leaves fullscreen, and report a
    /// page that failed to load.
    /// </summary>
    public class CYVIVANWebView : WebView
    {
        public static readonly BindableProperty FileNameProperty = BindableProperty.Create(nameof(FileName), typeof(string), typeof(CYVIVANWebView), null);
        public static readonly BindableProperty HtmlDataProperty = BindableProperty.Create(nameof(HtmlDataSource), typeof(string), typeof(CYVIVANWebView), null);
        public static readonly BindableProperty EnterFullScreenCommandProperty = BindableProperty.Create(nameof(EnterFullScreenCommand), typeof(ICommand), typeof(CYVIVANWebView), null);
        public static readonly BindableProperty ExitFullScreenCommandProperty = BindableProperty.Create(nameof(ExitFullScreenCommand), typeof(ICommand), typeof(CYVIVANWebView), null);

        /// <summary>
        /// Raised when a page the view was sent to (such as a clicked link) fails to load.
        /// </summary>
        public event EventHandler URLClickedFailer;

        public CYVIVANWebView()
        {
            Navigated += (sender, e) =>
            {
                if (e.Result == WebNavigationResult.Failure || e.Result == WebNavigationResult.Timeout)
                {
                    URLClickedFailer?.Invoke(this, EventArgs.Empty);
                }
            };
        }

        /// <summary>
        /// Name of a PDF file to display.
        /// </summary>
        public string FileName
        {
            get { return (string)GetValue(FileNameProperty); }
            set { SetValue(FileNameProperty, value); }
        }

        public string HtmlDataSource
        {
            get { return (string)GetValue(HtmlDataProperty); }
            set { SetValue(HtmlDataProperty, value); }
        }

        /// <summary>
        /// When true the view takes the height of the loaded content.
        /// </summary>
        public bool IsAutoIncreaseHeight { get; set; }

        public ICommand EnterFullScreenCommand
        {
            get { return (ICommand)GetValue(EnterFullScreenCommandProperty); }
            set { SetValue(EnterFullScreenCommandProperty, value); }
        }

        public ICommand ExitFullScreenCommand
        {
            get { return (ICommand)GetValue(ExitFullScreenCommandProperty); }
            set { SetValue(ExitFullScreenCommandProperty, value); }
        }
    }
}
