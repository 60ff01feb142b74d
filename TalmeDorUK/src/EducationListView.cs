/*
 * Shows education content either as a compact dashboard block or as a full page with a search bar
 * above a list, depending on whether the record count passed in is above -1. The constructor
 * builds the search bar, frame, no-data label and list once, and shows the bare list until data
 * arrives. LoadUIDataAsync fills the shared _educationData in place, then renders on the main
 * thread, choosing the items, layout and tap and search handlers. Searching filters that same
 * loaded _educationData through FilteredListData. With no category the list is grouped by category
 * title; with a category it is a flat list of that category's items.
 */
using TalmeDor.UK.BusinessLogic;
using TalmeDor.UK.CustomControls;
using TalmeDor.UK.Models;
using TalmeDor.UK.Utilities;
using static TalmeDor.UK.Utilities.Enums;
using System;
using System.Collections.Generic;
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
    public class EducationListView : ContentView
    {
        #region Private members

        /// <summary>
        /// Filled in place by GetEducationsAsync and read by rendering, default assignment and
        /// search, so all of them see the same loaded data for this view's lifetime.
        /// </summary>
        private readonly EducationDTO _educationData = new EducationDTO();
        private readonly EducationService _educationServiceInstance = new EducationService();
        /// <summary>
        /// Values above -1 select the dashboard block (fixed height, no scrolling, no search); -1
        /// or lower selects the full page with the search bar.
        /// </summary>
        private readonly int _noOfRecordsToDesplay;
        private readonly string _settingKey;
        private readonly CYVIVANSearchBar _searchBar;
        private readonly CYVIVANListView _listView;
        private readonly Frame _roundedFrame;
        private readonly CYVIVANLabel _noDataFound;
        /// <summary>
        /// Null or whitespace means all categories, shown grouped; any other value limits the list
        /// to items whose CategoryName matches it.
        /// </summary>
        private string _educationCategory = string.Empty;

        #endregion Private members

        #region Contructor	

        /// <summary>
        /// Only builds controls; nothing is fetched or shown until LoadUIDataAsync is called.
        /// </summary>
        public EducationListView(int noOfRecordsToDesplay, string settingKey = null, string educationCategory = null)
        {
            _noOfRecordsToDesplay = noOfRecordsToDesplay;
            _settingKey = settingKey;
            _educationCategory = educationCategory;
            BindingContext = this;
            // Pressing search runs the same filter as typing, so both paths honour the
            // three-character minimum.
            _searchBar = new CYVIVANSearchBar
            {
                Style = (Style)Application.Current.Resources["searchBarStyle"],
                SearchCommand = new Command(() =>
                {
                    //Calling data render call
                    RefreshEducationListViewData();
                })
            };

            _roundedFrame = new Frame
            {
                Style = (Style)Application.Current.Resources["roundedBorderFrameStyle"],
                Content = _searchBar
            };

            _noDataFound = new CYVIVANLabel
            {
                Style = (Style)Application.Current.Resources["LightBackgroundSecondarySmallLabelStyle"],
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 70
            };

            // Starts with a row height of -1 and a height taken from the stored ScreenHeight
            // preference, defaulting to 0 when that preference is unset.
            _listView = new CYVIVANListView(ListViewCachingStrategy.RecycleElement)
            {
#pragma warning disable RECS0017 // Possible compare of value type with 'null'
                Style = (Style)Application.Current.Resources["ListView1RowStyle"],
#pragma warning restore RECS0017 // Possible compare of value type with 'null'
                HasUnevenRows = true,
                IsGroupingEnabled = string.IsNullOrWhiteSpace(_educationCategory),
                ItemTemplate = new DataTemplate(typeof(EducationViewCell)),
                HeightRequest = Preferences.Get("ScreenHeight", 0.0),
                RowHeight = -1
            };

            _listView.On<iOS>().SetSeparatorStyle(SeparatorStyle.FullWidth);

            // The dashboard block sizes itself from the row height, so it keeps the style's value.
            if (_noOfRecordsToDesplay > -1)
            {
                _listView.ClearValue(ListView.RowHeightProperty);
            }

            // Group headers are only set up in the all-categories mode, where each group binds its
            // Title.
            if (string.IsNullOrWhiteSpace(_educationCategory))
            {
                _listView.GroupDisplayBinding = new Binding("Title");
                _listView.GroupHeaderTemplate = new DataTemplate(typeof(EducationGroupViewCell));
            }

            Content = _listView;
        }

        #endregion Contructor

        #region Internal Methods

        /// <summary>
        /// Fetching the education data and the common resource group run concurrently, and
        /// rendering waits for both. The method can return before rendering finishes, because
        /// BeginInvokeOnMainThread only queues the work.
        /// </summary>
        internal async Task LoadUIDataAsync(bool isRefreshRequest)
        {
            //Await RenderUI (this just runs code on the UI thread) While downloading video
            await Task.WhenAll(
                new EducationService().GetEducationsAsync(_educationData, _noOfRecordsToDesplay, _settingKey, _educationCategory),
                MasterPage.Instance.GetResourceGroupsAsync("CommonGroup"));

            //Render UI after data is got
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                await RenderUIAsync(isRefreshRequest);
            });
        }

        #endregion Internal Methods

        #region Private Methods

        /// <summary>
        /// The page title is set only on the first load and only when a category is set; refreshes
        /// keep the current title.
        /// </summary>
        private async Task RenderUIAsync(bool isRefreshRequest)
        {
            //Set Page Title
            if (isRefreshRequest == false
               && string.IsNullOrWhiteSpace(_educationCategory) == false)
            {
                await MasterPage.Instance.SetPageTitle(_educationData.ListTitle);
            }

            //Bind List View Data
            if (_educationData.ErrorCode == ErrorCodes.NoError
                && _educationData.EducationCategoryGroups?.Count > 0)
            {
                // The no-data text is loaded here so later searches with no matches can show it as
                // the list footer.
                _noDataFound.Text = MasterPage.Instance.GetResourceValueByKey("NoDataFound");

                //Show the Dashboard horizontal menu
                if (_noOfRecordsToDesplay > -1)

                {
                    _listView.ItemsSource = _educationData.EducationCategoryGroups;
                    _listView.IsScrollEnabled = false;
                    // Height counts Educations, not groups: with RowHeight 60, 3 educations and a
                    // ListView1RowHeightStyle of 40 the request is 60*3+40 = 220.
                    _listView.HeightRequest = _listView.RowHeight * _educationData.Educations.Count +
                        Convert.ToInt32(Application.Current.Resources["ListView1RowHeightStyle"]);
                    // An empty footer replaces any no-data label left by an earlier search.
                    _listView.Footer = "";
                    Content = _listView;
                }

                else
                {
                    // The full page starts from the unfiltered list before any search text is
                    // entered.
                    AssignDefaultDataToListView();

                    //Set SearchBar place holder
                    _searchBar.Placeholder = _educationData.SearchText;

                    Content = new StackLayout
                    {
                        Spacing = 0,
                        Children =
                        {
                            new ContentView
                            {
                                Padding=new Thickness(10,15),
                                BackgroundColor = Xamarin.Forms.Color.FromHex(Application.Current.Resources["lightPrimaryBackgroundColor"].ToString()),
                                Content = _roundedFrame
                            },
                            _listView
                        }
                    };
                }

                // These handlers are attached on every render, replacing any earlier ones.
                _searchBar.TextChanged -= OnEducationSearch;
                _listView.ItemTapped -= OnEducationContentClick;
                _searchBar.TextChanged += OnEducationSearch;
                _listView.ItemTapped += OnEducationContentClick;
            }
            else
            {
                // Grouping is turned off because no group data is shown on the error path.
                _listView.IsGroupingEnabled = false;

                //Show the Information message
                StackLayout informationLayout = new StackLayout
                {
                    BackgroundColor = Xamarin.Forms.Color.FromHex(Application.Current.Resources["lightSecondaryBackgroundColor"].ToString())
                };

                if (_noOfRecordsToDesplay > -1)
                {
                    // In the dashboard block the header takes SearchText as its title and the
                    // error description appears beneath it.
                    informationLayout.Children.Add(new DashboardListHeaderView(_educationData.SearchText, _settingKey, false));
                    informationLayout.Children.Add(new CYVIVANLabel
                    {
                        Style = (Style)Application.Current.Resources["noRecordsLabelStyle"],
                        Text = _educationData.ErrorDescription
                    });
                }
                else
                {
                    informationLayout.Children.Add(new NoResultView("Icon_NoEducation.svg", _educationData.ErrorDescription));
                }

                Content = informationLayout;
            }
        }

        private void OnEducationSearch(object sender, TextChangedEventArgs e)
        {
            RefreshEducationListViewData();
        }

        /// <summary>
        /// Clearing SelectedItem removes the row highlight. Only an EducationContentModel with a
        /// non-blank ServerId opens menu key M67, passing ServerId, Name and "false" as parameters;
        /// group rows and items without an id do nothing.
        /// </summary>
        private async void OnEducationContentClick(object sender, ItemTappedEventArgs e)
        {
            //deselect the selected Cell
            ((ListView)sender).SelectedItem = null;

            //Open detail education page by passing education ID
            if (e.Item is EducationContentModel selectedEducation
                && string.IsNullOrWhiteSpace(selectedEducation.ServerId) == false)
            {
                await MasterPage.Instance.PushPageByMenuKeyAsync("M67",
                    await new GenericMethods().GenerateParamAsync(new string[] { selectedEducation.ServerId, selectedEducation.Name, "false" }));
            }
        }

        /// <summary>
        /// Does nothing unless NoOfCategoryItemToDisplay is above 0, in which case the current
        /// ItemsSource stays as it is. With no category it uses FilteredListData with an empty
        /// search string; with a category it takes the first group's items whose CategoryName
        /// matches. The busy indicator only brackets this synchronous work.
        /// </summary>
        private void AssignDefaultDataToListView()
        {
            App.ShowBusyIndicator = true;

            if (_educationData.NoOfCategoryItemToDisplay > 0)
            {
                if (string.IsNullOrWhiteSpace(_educationCategory))
                {
                    _listView.ItemsSource = _educationServiceInstance.FilteredListData(_educationData, true, _educationCategory, string.Empty);
                    _listView.Footer = "";
                }
                else
                {
                    // Only the first group is searched, and the result is a flat list, matching
                    // the non-grouped mode set up in the constructor.
                    _listView.ItemsSource = _educationData.EducationCategoryGroups[0]
                        .Where(x => x.CategoryName == _educationCategory).ToList();

                    _listView.Footer = "";
                }
            }
            App.ShowBusyIndicator = false;
        }

        /// <summary>
        /// Text must be non-blank and longer than two characters to filter: "ab" falls back to the
        /// default list, while "abc" filters on the lower-cased text.
        /// </summary>
        private void RefreshEducationListViewData()
        {
            if (string.IsNullOrWhiteSpace(_searchBar.Text) == false
                && _searchBar.Text.Length > 2)
            {
                // Uneven rows and grouping are switched off while the source is replaced; grouping
                // is set again per mode and uneven rows are restored at the end.
                _listView.HasUnevenRows = false;
                _listView.IsGroupingEnabled = false;

                List<EducationCategoryGroupModel> tempListData = _educationServiceInstance.FilteredListData(_educationData, false, _educationCategory, _searchBar.Text.ToLower());

                if (string.IsNullOrWhiteSpace(_educationCategory))
                {
                    _listView.IsGroupingEnabled = true;
                    if (tempListData?.Count > 0)
                    {
                        _listView.ItemsSource = tempListData;
                        _listView.Footer = "";
                    }
                    else
                    {
                        _listView.ItemsSource = tempListData;
                        // With no matches the empty or null result is still assigned, which clears
                        // the rows, and the no-data label is shown as the footer.
                        _listView.Footer = _noDataFound;
                    }
                }
                else
                {
                    if (tempListData?.Count > 0)
                    {
                        // In category mode only the first matching group's items are shown, as a
                        // flat list.
                        _listView.ItemsSource = tempListData[0];
                        _listView.Footer = "";
                    }
                    else
                    {
                        _listView.ItemsSource = tempListData;
                        _listView.Footer = _noDataFound;
                    }

                    _listView.IsGroupingEnabled = false;
                }
                _listView.HasUnevenRows = true;
            }
            else
            {
                AssignDefaultDataToListView();
            }
        }
        #endregion Private Methods
    }
}
