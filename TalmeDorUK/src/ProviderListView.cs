/*
 * Shows a searchable list of chat providers and opens the chat page for the one picked. The
 * constructor only builds the search bar, the list and the no-data label; LoadUIData then fetches
 * resources and providers together and fills _mainStack. One provider skips the list and opens
 * that chat at once, none or an error shows a NoResultView, and more show the search frame and the
 * list. SearchBarTextChanged filters the loaded items by name, and focusing the search bar hides
 * MasterPage's footer.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TalmeDor.UK.BusinessLogic;
using TalmeDor.UK.CustomControls;
using TalmeDor.UK.Models;
using TalmeDor.UK.Utilities;
using static TalmeDor.UK.Utilities.Enums;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;

namespace TalmeDor.UK
{
    public class ProviderListView : ContentView
    {
        readonly CYVIVANSearchBar         _searchBar;
        readonly CYVIVANLabel             _noDataLabel;
        readonly CYVIVANListView          _providerListview;
        /// <summary>
        /// Used only to load and look up resource strings.
        /// </summary>
        readonly BaseContentPage      _baseContentPage = new BaseContentPage(true);
        /// <summary>
        /// Replaced on each LoadUIData call; search filtering reads its ProviderItems, so filtering
        /// depends on a prior load.
        /// </summary>
        ChatListUIDTO                 _providerList; 
        readonly StackLayout          _mainStack;
        readonly Frame                _borderSearch;

        public ProviderListView()
        {
            _searchBar  = new CYVIVANSearchBar
                          {
                              Style = (Style)Application.Current.Resources["searchBarStyle"],
                          };
  
            _searchBar.TextChanged   +=  SearchBarTextChanged;
            _searchBar.Focused       +=  _searchBar_Focused;
            _searchBar.Unfocused     +=  _searchBar_Unfocused;

            _borderSearch            = new Frame
                                       {
                                           Style = (Style)Application.Current.Resources["roundedBorderFrameStyle"],
                                           Content = _searchBar
                                       };
  
            _providerListview         = new CYVIVANListView(ListViewCachingStrategy.RecycleElement)
                                        {
                                            Style = (Style)Application.Current.Resources["ListView2RowStyle"],
                                            ItemTemplate = new DataTemplate(typeof(ChatListViewCell))
                                        };

            Xamarin.Forms.PlatformConfiguration.iOSSpecific.ListView.SetSeparatorStyle(_providerListview.On<iOS>(), Xamarin.Forms.PlatformConfiguration.iOSSpecific.SeparatorStyle.FullWidth);
            _providerListview.ItemTapped    += _providerList_ItemTapped;

            _noDataLabel                      = new CYVIVANLabel
            {
                                                Style =   (Style)Application.Current.Resources["noRecordsLabelStyle"],
                                                IsVisible = false,
                                                HeightRequest = 70
            };

            _mainStack                        = new StackLayout
                                                {
                                                    Style = (Style)Application.Current.Resources["defaultEndToEndLayoutStyle"],
                                                    Spacing = 0,
                                                };

            // _mainStack is empty here; LoadUIData adds the children without clearing it first.
            Content                           = _mainStack;
        }

        void _searchBar_Unfocused(object sender, FocusEventArgs e)
        {
            MasterPage.Instance.ShowFooter = true;
        }

        /// <summary>
        /// The footer is hidden while the search bar has focus and restored on unfocus.
        /// </summary>
        void _searchBar_Focused(object sender, FocusEventArgs e)
        {
            MasterPage.Instance.ShowFooter = false;
        }

        /// <summary>
        /// Clearing SelectedItem lets the same row be tapped again. This list page is popped from
        /// NavigationStack before the chat for the row's ProviderChatID is pushed under menu key
        /// "M51", so going back skips this list.
        /// </summary>
        async void _providerList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            ((CYVIVANListView)sender).SelectedItem = null;

            MasterPage.Instance.NavigationStack.Pop();

            await MasterPage.Instance.PushPageByMenuKeyAsync("M51", await new GenericMethods().GenerateParamAsync(new[]
                                                                                               {
                                                                                                   ((ChatListUIModel)e.Item).ProviderChatID
                                                                                               }));
        }


        public async Task LoadUIData()
        {
            // A fresh DTO with an empty list is passed to GetProviderListAsync, and its ErrorCode
            // and ProviderItems are read afterwards, so results come back through this object
            // rather than through a return value.
            _providerList        = new ChatListUIDTO
                                   {
                                       ProviderItems = new List<ChatListUIModel>()
                                   };

            // Resource groups and providers load concurrently; both must finish before the
            // placeholder and title text are read.
            await Task.WhenAll(_baseContentPage.GetResourceGroupsAsync("ProviderListPageGroup", "AddMedicationGroup"),
                               new ChatService().GetProviderListAsync(_providerList));

            _searchBar.Placeholder = _baseContentPage.GetResourceValueByKey("SearchbarPlaceholderTextKey");

            await MasterPage.Instance.SetPageTitle(_baseContentPage.GetResourceValueByKey("ProviderListPageTitleTextKey"));

            if (_providerList.ErrorCode == ErrorCodes.NoError)
            {
                // With exactly one provider the list is skipped: this page is popped and that
                // provider's chat is opened directly.
                if (_providerList.ProviderItems.Count == 1)
                {
                    MasterPage.Instance.NavigationStack.Pop();

                    await MasterPage.Instance.PushPageByMenuKeyAsync("M51", await new GenericMethods().GenerateParamAsync(new[]
                                                                                                       {
                                                                                                           _providerList.ProviderItems[0].ProviderChatID
                                                                                                       }));
                 
                    return;
                }

                // Zero providers and a failed load both show the same NoResultView message.
                if (_providerList.ProviderItems.Count < 1)
                {
                    _mainStack.Children.Add(new NoResultView("no-provider-icon.svg", _baseContentPage.GetResourceValueByKey("NoProvidersFoundKey")));
                }
                else
                { 
                // The stack order is the search frame, then the hidden no-data label, then the
                // list.
                _mainStack.Children.Add(new ContentView{
                                                        Padding         = new Thickness(10,15,10,15),
                                                        BackgroundColor = Color.FromHex(Application.Current.Resources["lightPrimaryBackgroundColor"].ToString()),
                                                        Content   = _borderSearch
                                                       }
                                       );
                _mainStack.Children.Add(_noDataLabel);
                _mainStack.Children.Add(_providerListview);

                _providerListview.ItemsSource = _providerList.ProviderItems;
                _providerListview.Footer         = "";
                }
            }
            else
            {
                _mainStack.Children.Add(new NoResultView("no-provider-icon.svg", _baseContentPage.GetResourceValueByKey("NoProvidersFoundKey")));
            }
        } 
        
        /// <summary>
        /// Blank text restores the full list; setting ItemsSource to null first makes the list
        /// rebind even though the same list object is set again.
        /// </summary>
        void SearchBarTextChanged(object sender, TextChangedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(e.NewTextValue))
            {
                _providerListview.ItemsSource = null;
                _providerListview.ItemsSource = _providerList.ProviderItems;

                _providerListview.IsVisible   = true;
                _noDataLabel.IsVisible           = false;
            }
            else
            {
                // Case-insensitive substring match on ProviderName using the bar's trimmed text,
                // e.g. "  ann " matches "Joanne"; providers with blank names never match.
                var result = _providerList.ProviderItems.FindAll(y => !string.IsNullOrWhiteSpace(y.ProviderName) && y.ProviderName.ToLower().Contains(_searchBar.Text.Trim().ToLower()));
                
                if (result.Count > 0)
                {
                    _providerListview.ItemsSource = result;
                    _providerListview.IsVisible   = true;
                    _noDataLabel.IsVisible           = false;
                }
                else
                {
                    _providerListview.IsVisible   = false;
                    _noDataLabel.IsVisible           = true;
                    // Only the part of the resource text before the first '|' is shown here.
                    _noDataLabel.Text             = _baseContentPage.GetResourceValueByKey("NoProvidersFoundKey").Split('|')[0];
                }
            }
        }

        
    }
}
