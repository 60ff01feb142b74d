/*
 * Web view client that raises the app-wide busy flag when a page starts loading and clears it when
 * the page finishes. For a CYVIVANWebView set to grow with its content, it also sets the view's
 * requested height to the loaded content height.
 */
using Android.Graphics;
using Android.Net;
using Android.Webkit;
using TalmeDor.UK.BusinessLogic;
using TalmeDor.UK.CustomControls;
using TalmeDor.UK.Models;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace TalmeDor.UK.Droid
{
    /// <seealso cref="Android.Webkit.WebViewClient" />
    public class CYVIVANWebViewClient : WebViewClient
    {
        private CYVIVANWebView _xwebView;
        public CYVIVANWebViewClient(CYVIVANWebView xwebView)
        {
            _xwebView = xwebView;
        }

        public override async void OnPageFinished(WebView view, string url)
        {
            try
            {
                if (_xwebView != null && _xwebView.IsAutoIncreaseHeight)
                {
                    // Polls up to 10 times at 100 ms intervals, about one second at most, because
                    // content height can still read 0 right after the page finishes; if it is
                    // still 0, the height request becomes 0.
                    int count = 10;
                    while (view.ContentHeight == 0 && count-- > 0) await Task.Delay(100);
                    _xwebView.HeightRequest = view.ContentHeight;
                }
                App.ShowBusyIndicator = false;
                base.OnPageFinished(view, url);
            }
            catch (Exception ex)
            {

            }
        }

        public override void OnPageStarted(WebView view, string url, Bitmap favicon)
        {
            try
            {
                App.ShowBusyIndicator = true;
                base.OnPageStarted(view, url, favicon);
            }
            catch (Exception ex)
            {

            }
        }

        public override void OnReceivedSslError(WebView view, SslErrorHandler handler, Android.Net.Http.SslError error)
        {
            try
            {
                base.OnReceivedSslError(view, handler, error);
            }
            catch (Exception ex)
            {

            }
        }
}
}
