/*
 * Hosts a ChatListView as the page content. The view is recreated and loaded on every appearance,
 * and the busy indicator stays on while it loads. Layout uses screen dimensions stored in
 * Preferences.
 */
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Essentials;

namespace TalmeDor.UK
{
    public class ChatListPage : BaseContentPage, INotifyPropertyChanged
    {

        public ChatListPage() : base(true)
        {
        }

        protected override async void OnAppearing()
        {
            App.ShowBusyIndicator = true;

            base.OnAppearing();

            ChatListView chatListView = new ChatListView(-1, null);

            // Unlike the care networks page, this sets the view as Content before its data has
            // loaded.
            base.Content = chatListView;

            await chatListView.LoadUIDataAsync(false);

            App.ShowBusyIndicator = false;

        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        /// <summary>
        /// Only the height argument is used, and only on phones, where the top safe-area inset is
        /// subtracted from it. Tablets use the stored screen height instead. Both branches
        /// overwrite the first inset read.
        /// </summary>
        protected override void LayoutChildren(double x, double y, double width, double height)
        {

            //StatusBarHeight
            var titleHeight = Preferences.Get("SafeAreaTopInsetProp", 0.0);

            if(Device.Idiom == TargetIdiom.Tablet)
            {
                titleHeight = 0;
                base.LayoutChildren(
                            Preferences.Get("ScreenAnchorX", 0.0),
                            Preferences.Get("ScreenAnchorY", 0.0),
                            Preferences.Get("ScreenWidth", 0.0),
                            Preferences.Get("ScreenHeight", 0.0));
            }
            else
            {
                titleHeight = Preferences.Get("SafeAreaTopInsetProp", 0.0);
                base.LayoutChildren(
                            Preferences.Get("ScreenAnchorX", 0.0),
                            Preferences.Get("ScreenAnchorY", 0.0),
                            Preferences.Get("ScreenWidth", 0.0),
                            height - titleHeight);
            }




        }




    }
}
