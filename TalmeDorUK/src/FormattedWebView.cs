/*
 * Wraps the HTML in HtmlDataSource in a template read from the TextBodyKey setting and shows it as
 * the page source. The template is kept in a static field shared by every instance and is fetched
 * the first time non-empty HTML arrives.
 */
using TalmeDor.UK.BusinessLogic;
using TalmeDor.UK.CustomControls;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TalmeDor.UK
{
    public class FormattedWebView : CYVIVANWebView
    {
        /// <summary>
        /// Shared across instances; once it holds a non-empty template, it is never fetched again.
        /// </summary>
        private static string _htmlFormat;

        public FormattedWebView()
        {
            HorizontalOptions = LayoutOptions.FillAndExpand;
            VerticalOptions = LayoutOptions.FillAndExpand;
        }

        protected async override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == HtmlDataProperty.PropertyName)
            {
                // If no template is available the raw HTML is used; otherwise each "{0}" is
                // replaced, so "<body>{0}</body>" with "<p>Hi</p>" gives "<body><p>Hi</p></body>".
                if (string.IsNullOrEmpty(_htmlFormat) && !string.IsNullOrEmpty(HtmlDataSource))
                {
                    _htmlFormat = await new SettingsService().GetSettingsValueByKeyAsync("TextBodyKey");
                }

                //Set the formatted html source
                Source = new HtmlWebViewSource()
                {
                    Html = string.IsNullOrEmpty(_htmlFormat) ? HtmlDataSource : _htmlFormat.Replace("{0}", HtmlDataSource)
                };
            }
        }
    }


}
