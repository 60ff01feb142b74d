/*
 * Shows grouped level-2 menu entries for the content area inside a stack layout that stays hidden
 * until the first load renders. LoadUIDataAsync fetches groups into _menuPageData through
 * MenuService, hands that service's page resources to the parent page, and then rebuilds the
 * layout on the main thread. A record count above -1 gives a fixed-height block without scrolling.
 * Tapping an entry pushes the page for its setting key; key M41 first goes through a confirmation,
 * a data sync and the clearing of old user data.
 */
using TalmeDor.UK.BusinessLogic;
using TalmeDor.UK.CustomControls;
using TalmeDor.UK.Models;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Application = Xamarin.Forms.Application;
using ListView = Xamarin.Forms.ListView;

namespace TalmeDor.UK
{
    public class MenuListView : ContentView
    {
        #region Private Members		

        private readonly MenuDTO _menuPageData = new MenuDTO();
        private readonly CYVIVANListView _listView;
        private readonly StackLayout _mainLayout;
        private readonly int _recordCount;
        private readonly string _settingKey;
        /// <summary>
        /// Supplies resource text, alert dialogs and data sync for the tap handler, and receives
        /// the page resources after each load.
        /// </summary>
        private BaseContentPage _parentPage;

        #endregion Private Members

        #region CONSTRUCTOR

        public MenuListView(int recordCount, string settingKey, BaseContentPage parentPage)
        {
            _recordCount = recordCount;
            _settingKey = settingKey;
            _parentPage = parentPage;

            // Create Menu listview
            _listView = new CYVIVANListView(ListViewCachingStrategy.RecycleElement)
            {
                Style = (Style)Application.Current.Resources["ListView1RowStyle"],
                IsGroupingEnabled = true,
                ItemTemplate = new DataTemplate(typeof(MenuViewCell))
            };

            _listView.On<iOS>().SetSeparatorStyle(SeparatorStyle.FullWidth);

            // Creating mainlayout
            _mainLayout = new StackLayout
            {
                Style = (Style)Application.Current.Resources["defaultEndToEndLayoutStyle"],
                IsVisible = false,
                HeightRequest = _listView.HeightRequest
            };

            // The layout starts hidden, so nothing appears until the render queued by
            // LoadUIDataAsync has added content.
            Content = _mainLayout;
        }

        #endregion CONSTRUCTOR

        #region Internal Methods

        public async Task LoadUIDataAsync()
        {
            MenuService menuService = new MenuService();
            // Get all questions from cache of from page method
            await menuService.GetMenuGroupsAsync(_recordCount, _settingKey, Utilities.Enums.HierarchyLevel.Level2, Utilities.Enums.MenuActionLocation.Content, _menuPageData);
            // Assigned after the fetch returns, so the parent page holds the resources loaded by
            // this call.
            _parentPage._resourceData = menuService._pageResources;
            // render UI
            MainThread.BeginInvokeOnMainThread(() =>
            {
                // Clearing first keeps repeated loads from stacking a second list or message.
                _mainLayout.Children?.Clear();
                /*Validate the information that retrive from the cache or
                   *backend service call it self */
                if (_menuPageData.ErrorCode == Utilities.Enums.ErrorCodes.NoError
                    && _menuPageData.MenuGroups?.Count > 0)
                {
                    //There is no list header in app , so need to set  size des needed
                    _listView.HeightRequest = _menuPageData.MenuGroups.Count
                        * _listView.RowHeight;

                    // The height set above is groups times row height: 3 groups with RowHeight 50
                    // give 150.
                    _listView.ItemsSource = _menuPageData.MenuGroups.ToArray();
                    _listView.GroupDisplayBinding = new Binding("Title");
                    _listView.IsGroupingEnabled = true;
                    _listView.Footer = "";
                    _listView.GroupHeaderTemplate = new DataTemplate(typeof(GroupViewCell));

                    if (_recordCount > -1)
                    {
                        _mainLayout.HeightRequest = _menuPageData.MenuGroups.Capacity * _listView.RowHeight;
                        // The dashboard block neither scrolls nor pulls to refresh.
                        _listView.IsPullToRefreshEnabled = _listView.IsScrollEnabled = false;
                    }

                    _mainLayout.Children.Add(_listView);
                    // Removing before adding keeps one subscription across reloads, so a tap does
                    // not navigate twice.
                    _listView.ItemTapped -= OnListItemClick;
                    _listView.ItemTapped += OnListItemClick;
                }
                else
                {
                    if (_recordCount > -1)
                    {
                        // The dashboard block shows a header with the list title and the error
                        // text below it; the full view uses NoResultView instead.
                        _mainLayout.Children.Add(new DashboardListHeaderView(_menuPageData.ListTitle, null, false));

                        //Show the Information message
                        _mainLayout.Children.Add(new CYVIVANLabel
                        {
                            Style = (Style)Application.Current.Resources["LightBackgroundSecondarySmallLabelStyle"],
                            Text = _menuPageData.ErrorDescription
                        });
                    }
                    else
                    {
                        _mainLayout.Children.Add(new NoResultView("Icon_More.svg", _menuPageData.ErrorDescription));
                    }
                }

                // Shown on both the success path and the error path, once content is in place.
                _mainLayout.IsVisible = true;
            });
        }

        #endregion Internal Methods

        #region Private Methods

        /// <summary>
        /// OnLists the item click.
        /// </summary>
        /// <returns>The item click.</returns>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        private async void OnListItemClick(object sender, ItemTappedEventArgs e)
        {
            //deselect the selected Cell
            ((ListView)sender).SelectedItem = null;
            // Only a MenuModel with a non-blank Target continues, although navigation itself uses
            // SettingKey.
            if (e.Item is MenuModel currentMenu
                && string.IsNullOrWhiteSpace(currentMenu.Target) == false)
            {
                bool shouldNavigate = true;
                // For key M41 the user confirms first, then data is synced before old user data is
                // cleared.
                if (currentMenu.SettingKey == "M41")
                {
                    bool result = await _parentPage.DisplayAlert(_parentPage.GetResourceValueByKey("LogOutTitlePageKey"),
                        _parentPage.GetResourceValueByKey("LogOutPopUpDescriptionKey"), _parentPage.GetResourceValueByKey("LogOutKey"), _parentPage.GetResourceValueByKey("LogOutCancelKey"));


                    // Cancelling the first dialog stops the navigation.
                    shouldNavigate = result;

                    if (shouldNavigate)
                    {

                        App.ShowBusyIndicator = true;
                        // Syncs the LogoutMenuGroup page with TodayAll while the busy indicator is
                        // shown.
                        var response = await _parentPage.SyncDataAsync(Utilities.Enums.Pages.LogoutMenuGroup, false, Utilities.Enums.ServiceSyncGroups.TodayAll);
                        App.ShowBusyIndicator = false;

                        result = (response.ErrorCode == Utilities.Enums.ErrorCodes.NoError);

                        if (!result)
                        {
                            // After a failed sync, error codes 910, 911 and 912 stop the flow with
                            // no further prompt; any other error asks the user to confirm again.
                            result = ((int)response.ErrorCode != 912 && (int)response.ErrorCode != 911 && (int)response.ErrorCode != 910);

                            if (result)
                            {
                                result = await _parentPage.DisplayAlert(_parentPage.GetResourceValueByKey("AlertTitleKey"), _parentPage.GetResourceValueByKey("UnsafeLogoutConfirmationKey"),
                                 _parentPage.GetResourceValueByKey("LogOutKey"), _parentPage.GetResourceValueByKey("LogOutCancelKey"));
                            }
                        }

                        if (result)
                        {
                            //Logout//delete data
                            App.ShowBusyIndicator = true;
                            // Runs with the sync response before navigating; the busy indicator is
                            // left on.
                            await new AuthService().ClearOldUserDataAsync(response);
                        }
                        else
                        {
                            shouldNavigate = false;
                        }

                    }
                }

                // Ordinary entries always get here; M41 gets here only after both confirmations
                // pass and the user data has been cleared.
                if (shouldNavigate)
                {
                    //Redirect to page on the corresponding tap
                    await MasterPage.Instance.PushPageByMenuKeyAsync(currentMenu.SettingKey);
                }
            }
        }

        #endregion Private Methods
    }
}
