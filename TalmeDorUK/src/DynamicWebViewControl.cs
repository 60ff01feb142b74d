/*
 * Renders a web view sized from screen dimensions stored in Preferences; it collects no answer.
 * Content is chosen by priority: the model's URL first, then Values as HTML, then QuestionValue as
 * HTML. When none of these is set, no source is assigned.
 */
using TalmeDor.UK.CustomControls;
using TalmeDor.UK.Models;
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TalmeDor.UK
{
    public class DynamicWebViewControl : IDynamicPageControl
    {
        public KeyValuePair<string, string> GetControlNameAndValue()
        {
            // Returns an empty name and value because the view takes no input.
            return new KeyValuePair<string, string>(string.Empty, string.Empty);
        }

        public KeyValuePair<string, List<string>> GetControlNameAndValues()
        {
            throw new System.NotImplementedException();
        }

        public View RenderControl(ControlModel control)
        {

            // Both sizes default to 0 when the ScreenHeight or ScreenWidth preference has not been
            // stored.
            var webView = new CYVIVANWebView()
            {
                StyleId = control.Name,
                HeightRequest = Preferences.Get("ScreenHeight", 0.0),
                WidthRequest = Preferences.Get("ScreenWidth", 0.0)
            };

            if (!string.IsNullOrWhiteSpace(control.URL))
            {
                webView.Source = new UrlWebViewSource { Url = control.URL };
            }
            else if (!string.IsNullOrWhiteSpace(control.Values))
            {
                webView.Source = new HtmlWebViewSource { Html = control.Values };
            }
            else if (!string.IsNullOrWhiteSpace(control.QuestionValue))
            {
                webView.Source = new HtmlWebViewSource { Html = control.QuestionValue };
            }

            return webView;
        }
    }
}
