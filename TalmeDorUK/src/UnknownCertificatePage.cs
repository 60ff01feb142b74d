/*
 * Shows a page telling the user they lack the credentials to open a page. The constructor builds a
 * centered stack of an image and two labels but leaves the labels empty. OnAppearing later loads
 * the "UnknownCertificateGroup" resources and fills the labels, falling back to fixed English
 * text. Layout is sized from screen values kept in Preferences rather than from the bounds passed
 * in.
 */
using System;
using TalmeDor.UK.BusinessLogic;
using TalmeDor.UK.CustomControls;
using static TalmeDor.UK.Utilities.Enums;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TalmeDor.UK
{
    public class UnknownCertificatePage : BaseContentPage
    {
         private CYVIVANLabel _unauthorizedTitleText;
        private CYVIVANLabel _unauthorizedLabelText;
        /// <summary>
        /// Passing hasNavigation as true keeps a route back home from this page.
        /// </summary>
        public UnknownCertificatePage() : base(hasNavigation:true)
        {
            // Load the app's custom styles only when none are present yet, before any control
            // below is created.
            if (Application.Current.Resources == null || Application.Current.Resources.Count == 0){
                Application.Current.Resources = new AppCustomStyle().LoadCustomStyle();
            }
            
            CYVIVANSvgImageView _backGroundCYVIVANSvgImageView = new CYVIVANSvgImageView(svgPath: "Unauthorised.svg",svgWidth: SVGImageSize.Large,svgHeight: SVGImageSize.Large, svgColor:SvgImageColor.WhiteColor)
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(0,0,0,25)
            };
            
            // This label's text is set in OnAppearing, not here.
            _unauthorizedTitleText = new CYVIVANLabel()
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(CYVIVANLabel))
            };

             _unauthorizedLabelText = new CYVIVANLabel()
            {
                VerticalOptions = LayoutOptions.CenterAndExpand                
            };

            
            var rootLayOut = new StackLayout 
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Children = 
                {
                   _backGroundCYVIVANSvgImageView,
                   _unauthorizedTitleText,
                    _unauthorizedLabelText
                }
            };


            Content = rootLayOut;
        }

          protected override async void OnAppearing(){
            // The busy indicator is switched on before the base call and stays on until both
            // labels have their text.
            App.ShowBusyIndicator = true;         
            base.OnAppearing();
            await GetResourceGroupsAsync(new [] { "UnknownCertificateGroup"});

            // These lookups run only after the resource group has been awaited.
            var unauthorizedTitleText = GetResourceValueByKey("UnauthorizedTitleTextKey");
            var unauthorizedLabelText = GetResourceValueByKey("UnauthorizedMessageKey");
            // A null, empty or whitespace-only resource value falls back to the built-in text.
            this._unauthorizedTitleText.Text =  string.IsNullOrWhiteSpace( unauthorizedTitleText) ? "Unauthorized page":unauthorizedTitleText;
            this._unauthorizedLabelText.Text = string.IsNullOrWhiteSpace(unauthorizedLabelText) ? "You don't have the proper credentials to access the page" : unauthorizedLabelText;
            this.IsVisible = true;
            App.ShowBusyIndicator = false;
          }

          /// <summary>
          /// The x, y and width passed in are ignored in favour of stored Preferences values, each
          /// of which defaults to 0.0 when absent.
          /// </summary>
          protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // We want layout to happen under the transparent StatusBar as well.

            if( Device.Idiom == TargetIdiom.Desktop)
            {
                // On desktop the stored screen height is used as it is.
                base.LayoutChildren(
                    Preferences.Get("ScreenAnchorX", 0.0),
                    Preferences.Get("ScreenAnchorY", 0.0),
                    Preferences.Get("ScreenWidth", 0.0),
                    Preferences.Get("ScreenHeight", 0.0)
                );
            }
            else{
                // Off desktop, the height passed in is reduced by the stored top safe-area inset;
                // for example, 800 - 44 gives 756.
                base.LayoutChildren(
                    Preferences.Get("ScreenAnchorX", 0.0),
                    Preferences.Get("ScreenAnchorY", 0.0),
                    Preferences.Get("ScreenWidth", 0.0),
                    height - Preferences.Get("SafeAreaTopInsetProp", 0.0)
                );
            }
            
        }
    }
}
