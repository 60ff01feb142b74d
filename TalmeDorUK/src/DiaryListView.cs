/*
 * Loads diary data into a DiaryDTO through DiaryService and shows it in one grouped list, with a
 * tab strip as the list header. LoadUIDataAsync fills _diaryData and attaches the tap and arrow
 * handlers, or sets a NoResultView footer when there is nothing to show. It then calls
 * RenderUIAsync with the first resource key. RenderUIAsync shows either a single day group with
 * previous/next arrows or the whole grouped timeline. Tapping a tab re-renders using that tab's
 * StyleId as the key, and tapping an entry pushes a page for its EntryID. _selectedGroupIndex is
 * shared state: the arrow handlers move it and DisplayValues reads it.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TalmeDor.UK.BusinessLogic;
using TalmeDor.UK.CustomControls;
using TalmeDor.UK.Models;
using TalmeDor.UK.Utilities;
using static TalmeDor.UK.Utilities.Enums;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using static Xamarin.Forms.PlatformConfiguration.iOSSpecific.ListView;

namespace TalmeDor.UK
{
    public class DiaryListView : ContentView
    {
        private Grid _mainLayout;
        private CYVIVANListView _diaryListView;
        private Grid _tabGrid;
        /// <summary>
        /// Replaced on every load; all handlers read the most recent instance.
        /// </summary>
        private DiaryDTO _diaryData;
        /// <summary>
        /// Index into DiaryGroups for the day view; DisplayValues ignores any value outside
        /// 0..Count-1.
        /// </summary>
        private int _selectedGroupIndex;
        private CYVIVANLabel _dateTitle;
        private SvgImageButtonView _previousDate, _nextDate;
        private Grid _dateGrid;
        /// <summary>
        /// Group header template for the timeline tab.
        /// </summary>
        private DataTemplate _timeLine = new DataTemplate(typeof(DiaryGroupViewCell));
        /// <summary>
        /// Group header for the day view: an empty grid 0.1 high, so the header takes almost no
        /// space and the date appears in _dateGrid instead.
        /// </summary>
        private DataTemplate _dayView = new DataTemplate(() =>
        {
            var cell = new ViewCell();
            cell.Height = 0.1;
            cell.View = new Grid();
            return cell;
        });
        public DiaryListView()
        {
            // RecycleElement reuses cells when scrolling, so DiaryViewCell content is driven by
            // its binding context.
            _diaryListView = new CYVIVANListView(ListViewCachingStrategy.RecycleElement);
            _diaryListView.Style = (Style)Application.Current.Resources["ListView2RowStyle"];
            _diaryListView.ItemTemplate = new DataTemplate(typeof(DiaryViewCell));
            _diaryListView.GroupHeaderTemplate = new DataTemplate(typeof(DiaryGroupViewCell));
            _diaryListView.GroupDisplayBinding = new Binding("Title");
            _diaryListView.IsGroupingEnabled = true;
            _diaryListView.HasUnevenRows = true;

            _diaryListView.On<iOS>().SetSeparatorStyle(Xamarin.Forms.PlatformConfiguration.iOSSpecific.SeparatorStyle.FullWidth);
            _dateTitle = new CYVIVANLabel
            {
                Style = (Style)Application.Current.Resources["listViewHeaderLabelStyle"],
                HorizontalOptions = LayoutOptions.Center
            };
            _previousDate = CreateNavigationButtons("PreviousArrow.svg");
            _nextDate = CreateNavigationButtons("NextArrow.svg");
            // Columns are star/auto/star, which keeps the date title centred between the two
            // arrows; the row height comes from the title's HeightRequest.
            _dateGrid = new Grid
            {
                Style = (Style)Application.Current.Resources["listViewHeaderGridStyle"],
                VerticalOptions = LayoutOptions.CenterAndExpand,
                RowDefinitions =
                {
                new RowDefinition { Height=new GridLength(_dateTitle.HeightRequest, GridUnitType.Absolute) },
                },
                ColumnDefinitions =
                {
                new ColumnDefinition { Width=new GridLength(1, GridUnitType.Star) },
                new ColumnDefinition { Width=new GridLength(1, GridUnitType.Auto) },
                new ColumnDefinition { Width=new GridLength(1, GridUnitType.Star) },
                },

            };
            _dateGrid.Children.Add(_previousDate, 0, 0);
            _dateGrid.Children.Add(_dateTitle, 1, 0);
            _dateGrid.Children.Add(_nextDate, 2, 0);

            // Stays hidden until RenderUIAsync has filled the list.
            _mainLayout = new Grid
            {
                IsVisible = false
            };
            Content = _mainLayout;
        }
        /// <summary>
        /// Loads the data of UI asynchronous.
        /// </summary>
        /// <param name="isRefreshRequest">If set to <c>true</c> is refresh request.</param>
        internal async Task LoadUIDataAsync(bool isRefreshRequest)
        {
            // A fresh DTO is created on each load and filled in place by the service.
            _diaryData = new DiaryDTO();
            await new DiaryService().GetDiaryListPageDataAsync(_diaryData);
            if (_diaryData.ErrorCode == ErrorCodes.NoError)
            {
                if (_diaryData?.Diaries.Count > 0)
                {
                    // Starts on the last group; for example, 4 groups gives index 3.
                    _selectedGroupIndex = _diaryData.DiaryGroups.Count - 1;
                    // Removing the handlers before adding them means repeated loads leave exactly
                    // one subscription, so a single tap does not push a page twice.
                    _diaryListView.ItemTapped -= _diaryListView_ItemTapped;
                    _previousDate.Clicked -= OnPreviousTapAsync;
                    _nextDate.Clicked -= OnNextTapAsync;
                    _diaryListView.ItemTapped += _diaryListView_ItemTapped;
                    _previousDate.Clicked += OnPreviousTapAsync;
                    _nextDate.Clicked += OnNextTapAsync;
                    // Clears any NoResultView footer left by an earlier empty or failed load.
                    _diaryListView.Footer = "";
                }
                else
                {
                    // With no entries, rows collapse to height 0 and the footer shows the error
                    // description.
                    _diaryListView.RowHeight = 0;
                    _diaryListView.Footer = new NoResultView("NoDiary_Inactive.svg", _diaryData.ErrorDescription);
                }
            }
            else
            {
                _diaryListView.RowHeight = 0;
                _diaryListView.Footer = new NoResultView("NoDiary_Inactive.svg", _diaryData.ErrorDescription);
            }
            // The key of the first resource entry decides the initial tab; RenderUIAsync is
            // synchronous despite its name.
            RenderUIAsync(isRefreshRequest, _diaryData.DiaryResourceKeys[0].Key);
        }
        /// <summary>
        /// Handles the ItemTapped event of the diary list view.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="ItemTappedEventArgs"/> instance containing the event data.</param>
        private async void _diaryListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            (sender as ListView).SelectedItem = null;
            // Clearing the selection lets the same row be tapped again.
            var masterPage = MasterPage.Instance;
            // The EntryID is turned into a string parameter and pushed under menu key "M106"; a
            // null item gives a null EntryID string.
            var addedPageId = await new GenericMethods().GenerateParamAsync(Convert.ToString((e.Item as DiaryModel)?.EntryID));
            await masterPage.PushPageByMenuKeyAsync("M106", addedPageId);
            masterPage = null;
        }
        /// <summary>
        /// Called when [next tap asynchronous].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnNextTapAsync(object sender, EventArgs e)
        {
            // DisplayValues enables this button only when a later group exists, and it ignores an
            // index outside DiaryGroups.
            if (_diaryData.DiaryGroups.Count > _selectedGroupIndex)
            {
                _selectedGroupIndex++;
                DisplayValues();
            }
        }
        /// <summary>
        /// Called when [previous tap asynchronous].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnPreviousTapAsync(object sender, EventArgs e)
        {
            // DisplayValues enables this button only when _selectedGroupIndex > 0.
            if (_diaryData.DiaryGroups.Count > _selectedGroupIndex)
            {
                _selectedGroupIndex--;
                DisplayValues();
            }
        }
        /// <summary>
        /// Renders the UI asynchronous.
        /// </summary>
        /// <param name="isRefreshRequest">If set to <c>true</c> is refresh request.</param>
        /// <param name="selectedTabIndex">Index of the selected tab.</param>
        private void RenderUIAsync(bool isRefreshRequest, string selectedTabIndex)
        {
            // Only a non-refresh call builds the tab header and adds the list to the layout;
            // refreshes reuse both.
            if (!isRefreshRequest)
            {
                CreatePageTabAsync();
                _mainLayout.Children.Add(_diaryListView, 0, 0);
            }
            // The key is compared with the name of DiaryTab.DayView.
            if (selectedTabIndex == DiaryTab.DayView.ToString())
            {
                if (_diaryData.DiaryGroups?.Count > 0)
                {
                    // The date bar goes in row 2 of the tab grid, under the labels in row 0 and
                    // the indicator bars in row 1, and spans two columns.
                    _tabGrid.Children.Add(_dateGrid, 0, 2);
                    Grid.SetColumnSpan(_dateGrid, 2);
                    _diaryListView.GroupHeaderTemplate = _dayView;
                }
                // Grouping and uneven rows are switched off while DisplayValues sets ItemsSource,
                // then switched back on.
                _diaryListView.HasUnevenRows = false;
                _diaryListView.IsGroupingEnabled = false;
                DisplayValues();
                _diaryListView.HasUnevenRows = true;
                _diaryListView.IsGroupingEnabled = true;
            }
            else
            {
                if (_diaryData.DiaryGroupList?.Count > 0)
                {
                    // When leaving the day view, the date bar is removed and the index resets to
                    // the last group, so the next day view starts there.
                    if (_tabGrid.Children.Contains(_dateGrid))
                    {
                        _selectedGroupIndex = _diaryData.DiaryGroups.Count - 1;
                        _tabGrid.Children.Remove(_dateGrid);
                    }
                    _diaryListView.IsGroupingEnabled = true;
                    _diaryListView.GroupHeaderTemplate = _timeLine;
                    _diaryListView.ItemsSource = _diaryData.DiaryGroupList;
                }
            }
            // Shown after either branch, even when no data was bound.
            _mainLayout.IsVisible = true;
        }

        /// <summary>
        /// Creates the page tab asynchronous.
        /// </summary>
        private void CreatePageTabAsync()
        {
            _tabGrid = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
                BackgroundColor = Color.FromHex(Application.Current.Resources["lightPrimaryBackgroundColor"].ToString())
            };
            for (int i = 0; i < _diaryData.DiaryResourceKeys.Count; i++)
            {
                _tabGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                // Each column is the stored ScreenWidth divided by the tab count, for example 360
                // / 3 = 120. If no width is stored, the default 0 gives zero-width columns.
                _tabGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(Preferences.Get("ScreenWidth", 0.0) / _diaryData.DiaryResourceKeys.Count) });
                _tabGrid.Children.Add(GenerateTabsContent(_diaryData.DiaryResourceKeys[i], i), i, 0);
                // Row 1 holds an indicator bar under each tab; only the first tab starts with the
                // enabled colour and a height of 3.
                _tabGrid.Children.Add(new BoxView
                {
                    Color = (i == 0) ? Color.FromHex(Application.Current.Resources["TabEnabledColor"].ToString()) : Color.FromHex(Application.Current.Resources["TabDisabledColor"].ToString()),
                    HeightRequest = (i == 0) ? 3 : 0,
                    VerticalOptions = LayoutOptions.End,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                }, i, 1);
            }
            // Used as the list header, so the tabs scroll with the list.
            _diaryListView.Header = _tabGrid;
        }

        /// <summary>
        /// Generates the tabs content.
        /// </summary>
        /// <returns>The tabs content.</returns>
        /// <param name="resourceData">Resource data.</param>
        /// <param name="index">Index.</param>
        private CYVIVANLabel GenerateTabsContent(KeyValuePair<string, string> resourceData, int index)
        {
            // StyleId carries the resource key, which ContentItemTappedAsync later passes to
            // RenderUIAsync. Index 0 starts with the selected style.
            var tabLabel = new CYVIVANLabel
            {
                Style = index == 0 ? (Style)Application.Current.Resources["selectedTabStyle"] : (Style)Application.Current.Resources["TabSmallLabelStyle"],
                StyleId = resourceData.Key,
                Text = resourceData.Value,
                HeightRequest = 55
            };

            // Each label gets its own recognizer, all routed to ContentItemTappedAsync.
            var tabTap = new TapGestureRecognizer();
            tabTap.Tapped += ContentItemTappedAsync;
            tabLabel.GestureRecognizers.Add(tabTap);
            return tabLabel;
        }


        /// <summary>
        /// Displays the values.
        /// </summary>
        private void DisplayValues()
        {
            if (_selectedGroupIndex >= 0)
            {
                // Requires the index to be in range and the group to be non-empty; otherwise the
                // title, list and buttons are left unchanged.
                if (_diaryData.DiaryGroups?.Count > _selectedGroupIndex && _diaryData.DiaryGroups[_selectedGroupIndex].Count > 0)
                {
                    // The header date of the group's first entry is the title, falling back to
                    // CreatedBy when that date is null.
                    _dateTitle.Text = _diaryData.DiaryGroups[_selectedGroupIndex][0].DiaryDayHeaderDate == null ? _diaryData.CreatedBy : _diaryData.DiaryGroups[_selectedGroupIndex][0].DiaryDayHeaderDate;
                    // Wrapping the single group in an outer list lets the grouped list show just
                    // that day.
                    _diaryListView.ItemsSource = new List<List<DiaryModel>>() { _diaryData.DiaryGroups[_selectedGroupIndex] };
                    // For example, with 3 groups: index 2 enables previous and disables next, and
                    // index 0 does the reverse.
                    _previousDate.IsEnabled = ((_selectedGroupIndex > 0) && (_diaryData.DiaryGroups.Count > 0)) ? true : false;
                    _nextDate.IsEnabled = _diaryData.DiaryGroups.Count - 1 > _selectedGroupIndex ? true : false;
                }
            }
        }

        /// <summary>
        /// Creates the navigation buttons.
        /// </summary>
        /// <returns>The navigation buttons.</returns>
        /// <param name="svgPath">Source path.</param>
        private SvgImageButtonView CreateNavigationButtons(string svgPath)
        {
            // Both arrows start disabled until DisplayValues sets them for the current group.
            return new SvgImageButtonView(svgPath, SVGImageSize.Small, SVGImageSize.Medium)
            {
                DisabledTextColor = Color.FromHex(Application.Current.Resources["LightBackgroundSecondaryTextColor"].ToString()),
                IsEnabled = false
            };
        }

        #region TABS
        /// <summary>
        /// Handles the Tapped event of the ContentItem control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void ContentItemTappedAsync(object sender, EventArgs e)
        {
            // The busy indicator covers the synchronous tab reset and re-render.
            App.ShowBusyIndicator = true;
            var selectedTab = sender as CYVIVANLabel;
            // ResetListTab is given the tapped label and the tab grid.
            var basepage = new BaseContentPage(true);
            basepage.ResetListTab(selectedTab, _tabGrid);
            // Passing true skips rebuilding the tabs and re-adding the list, and the label's
            // StyleId picks the view.
            RenderUIAsync(true, selectedTab.StyleId);
            App.ShowBusyIndicator = false;
        }
        #endregion
    }
}
