/*
 * Shows a list of tasks in one of two modes: a fixed-length dashboard card when the record count
 * is above -1, or a full list with optional tabs when it is -1. LoadUIDataAsync has the
 * TasksService fill the shared _tasksPageData object, then RenderUIAsync rebuilds the layout from
 * it on the main thread. Pull-to-refresh and tab taps both reload through LoadUIDataAsync(true),
 * and _selectedTabIndex carries the chosen tab into each fetch. Tapping a task opens a page chosen
 * by task type. The view stays hidden until the caller runs LoadUIDataAsync and the first render
 * finishes.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TalmeDor.UK.BusinessLogic;
using TalmeDor.UK.CustomControls;
using TalmeDor.UK.Models;
using TalmeDor.UK.Utilities;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Application = Xamarin.Forms.Application;
using ListView = Xamarin.Forms.ListView;

namespace TalmeDor.UK
{
    /// <summary>
    /// Class for rendering the Dashboard Task list view
    /// </summary>
    public class TasksListView : ContentView
    {
        /// <summary>
        /// Class properties
        /// </summary>
        private TasksListUIDTO _tasksPageData = new TasksListUIDTO();
        /// <summary>
        /// Hidden at construction and made visible at the end of every render.
        /// </summary>
        private StackLayout _mainLayout;
        private CYVIVANListView _taskListView;
        private BaseContentPage _baseContent = new BaseContentPage();
        private string _settingKey;
        /// <summary>
        /// -1 selects the full-list mode; any value above -1 selects the dashboard card mode.
        /// </summary>
        private int _recordCount;
        private TasksService _serviceInstance = new TasksService();
        private Grid _tabGrid;
        /// <summary>
        /// Starts at 0, the first tab; ContentItemTappedAsync changes it, and every fetch passes it
        /// to the service.
        /// </summary>
        private int _selectedTabIndex;

        /// <summary>
        /// Presentation Layer View representing the Tasks list
        /// </summary>
        /// <param name="recordCount">To define the list length</param>
        /// <param name="settingKey">Device setting key to indentify the settings applicable for dashboard</param>
        public TasksListView(int recordCount, string settingKey = null)
        {
            _settingKey = settingKey;
            _recordCount = recordCount;
            _taskListView = new CYVIVANListView(ListViewCachingStrategy.RecycleElement)
            {
                Style = (Style)Application.Current.Resources["ListView2RowStyle"],
                IsPullToRefreshEnabled = true,
                ItemTemplate = new DataTemplate(typeof(TaskViewCell)),
                RefreshCommand = new Command(async () =>
                {
                    // The tap handler is detached before reloading; RenderUIAsync attaches it
                    // again, once, whenever tasks exist.
                    _taskListView.IsRefreshing = true;
                    await _baseContent.SyncDataAsync(Enums.Pages.TasksListView, false, Enums.ServiceSyncGroups.Todo);
                    // RenderUIAsync attaches the handler again only when tasks exist, so after an
                    // empty result no tap handler is attached.
                    _taskListView.ItemTapped -= TaskListviewItemTappedAsync;
                    await LoadUIDataAsync(true);
                    _taskListView.IsRefreshing = false;
                })
            };
            // Only affects iOS, where separators then span the full row width.
            _taskListView.On<Xamarin.Forms.PlatformConfiguration.iOS>().SetSeparatorStyle(SeparatorStyle.FullWidth);
            _mainLayout = new StackLayout()
            {
                Style = (Style)Application.Current.Resources["defaultEndToEndLayoutStyle"],
                IsVisible = false
            };
            Content = _mainLayout;
        }

        /// <summary>
        /// Method to load the Tasks list UI
        /// </summary>
        public async Task LoadUIDataAsync(bool isRefreshRequest)
        {
            // A pending notification target forces a sync first; it is then cleared, so later
            // loads skip this sync.
            if(!string.IsNullOrEmpty(App.NotificationTarget))
            {
                await _baseContent.SyncDataAsync(Enums.Pages.TasksListView, false, Enums.ServiceSyncGroups.Todo);
                App.NotificationTarget = string.Empty;
            }
            // The service writes its results into _tasksPageData in place rather than returning
            // them.
            await _serviceInstance.GetTasksListDataAsync(isRefreshRequest, _recordCount, _selectedTabIndex, _tasksPageData);
            // BeginInvokeOnMainThread does not wait, so this method can return before the render
            // has run.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                RenderUIAsync(isRefreshRequest);
            });
        }

        /// <summary>
        /// Method to render the UI assets of Tasks list view with pulled data
        /// </summary>
        private void RenderUIAsync(bool isRefreshRequest)
        {
            // Tabs are built only on a first, non-refresh load of the full list, and only with
            // more than one resource key; refreshes and tab switches keep the existing header.
            if (!isRefreshRequest && _recordCount == -1)
            {
                if (_tasksPageData?.TaskResourceKeys?.Count > 1)
                {
                    CreatePageTabAsync();
                }
            }
            if (_recordCount > -1)
            {
                // Card mode clears the layout and puts its header first on every render; full-list
                // mode does not clear it.
                _mainLayout.Children.Clear();
                _mainLayout.Children.Add(new DashboardListHeaderView(_tasksPageData.ListTitle, _settingKey, false));
                // The card sits inside a larger page, so its list neither scrolls nor refreshes on
                // its own.
                _taskListView.IsPullToRefreshEnabled = _taskListView.IsScrollEnabled = false;
            }
            if (_tasksPageData.ErrorCode == Enums.ErrorCodes.NoError && _tasksPageData.Tasks?.Count > 0)
            {
                _taskListView.Footer = GenericMethods.GetPlatformSpecificValue<string>(string.Empty);
                _mainLayout.Children.Add(_taskListView);
                _taskListView.ItemsSource = _tasksPageData.Tasks;
                // Sizes the list to fit every row, e.g. 4 tasks with a RowHeight of 80 request
                // 320.
                _taskListView.HeightRequest = _tasksPageData.Tasks.Count * _taskListView.RowHeight;
                // Removing before adding leaves exactly one subscription, however many times this
                // runs.
                _taskListView.ItemTapped -= TaskListviewItemTappedAsync;
                _taskListView.ItemTapped += TaskListviewItemTappedAsync;
            }
            else
            {
                // On an error or an empty list, card mode shows the error text as a label, while
                // full-list mode clears the items and shows a NoResultView footer.
                if (_recordCount > -1)
                    _mainLayout.Children.Add(new CYVIVANLabel { Style = (Style)Application.Current.Resources["noRecordsLabelStyle"], Text = _tasksPageData.ErrorDescription });
                else
                {
                    _mainLayout.Children.Add(_taskListView);
                    _taskListView.ItemsSource = null;
                    _taskListView.Footer = new NoResultView("No_Todos_Icon.svg", _tasksPageData.ErrorDescription);
                }
            }
            // Updates the badge for menu key "M2" with the record count the service reported.
            MasterPage.Instance.UpdateBatchCount("M2", (int)_tasksPageData.RecordCount);
            _mainLayout.IsVisible = true;
        }

        /// <summary>
        /// Method to create task page tab grid
        /// </summary>
        private void CreatePageTabAsync()
        {
            // Row 0 holds the tab labels and row 1 holds the underline bars beneath them.
            _tabGrid = new Grid()
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
                BackgroundColor = Color.FromHex(Application.Current.Resources["lightPrimaryBackgroundColor"].ToString())
            };
            _tabGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            _tabGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            for (int index = 0; index < _tasksPageData.TaskResourceKeys.Count; index++)
            {
                // Splits the screen width evenly, e.g. 360 across 3 tabs gives 120 each; a missing
                // "ScreenWidth" preference reads as 0 and gives zero-width columns.
                _tabGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(Preferences.Get("ScreenWidth", 0.0) / _tasksPageData.TaskResourceKeys.Count) });
                _tabGrid.Children.Add(GenerateTabsContent(_tasksPageData.TaskResourceKeys[index], index), index, 0);
                // Only the first tab gets a 3-high bar in the enabled color, which matches the
                // selected style that GenerateTabsContent gives index 0.
                _tabGrid.Children.Add(new BoxView()
                {
                    HeightRequest = index == 0 ? 3 : 0,
                    VerticalOptions = LayoutOptions.End,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Color = index == 0 ? Color.FromHex(Application.Current.Resources["TabEnabledColor"].ToString()) : Color.FromHex(Application.Current.Resources["TabDisabledColor"].ToString())
                }, index, 1);
            }
            // Placed as the list header, so the tabs scroll with the list.
            _taskListView.Header = _tabGrid;
        }

        /// <summary>
        /// Handler to navigate to Patient Messages page
        /// </summary>
        private async void TaskListviewItemTappedAsync(object sender, ItemTappedEventArgs e)
        {
            // Detaching blocks further taps while this one is handled; both the closed-task return
            // and the end of the method attach the handler again.
            _taskListView.ItemTapped -= TaskListviewItemTappedAsync;
            var todoItem = e.Item as TasksListUIModel;
            // Tapping a closed task does nothing.
            if (todoItem.TaskStatus == Enums.TaskStatus.Closed)
            {
                _taskListView.ItemTapped += TaskListviewItemTappedAsync;
                return;
            }
            else if (!todoItem.SupportMobile)
            {
                // Tasks flagged as not supported on mobile show a message instead of opening a
                // page.
                await MasterPage.Instance.DisplayMessageAsync("NoMobileSupportTextKey", false, false);
            }
            else
            {
                string param;
                // Open-text-box and questionnaire activities go to "M65", communications go to
                // "M67", and explanation activities go to "M95"; any other type opens nothing.
                if (todoItem.TaskType == Enums.TaskTypes.WFIActivity && (todoItem.WFActivityType == Enums.WorkFlowActivityType.RespondToOpenTextBox || todoItem.WFActivityType == Enums.WorkFlowActivityType.Questionnaire))
                {
                    param = await new GenericMethods().GenerateParamAsync(new string[] { todoItem.WFInstActIdentifier, todoItem.TaskServerId, todoItem.Description, todoItem.WFActivityType.ToString() });
                    await MasterPage.Instance.PushPageByMenuKeyAsync("M65", param, false);
                }
                else if (todoItem.TaskType == Enums.TaskTypes.Communication)
                {
                    param = await new GenericMethods().GenerateParamAsync(new string[] { todoItem.TaskServerId, todoItem.Description, "true" });
                    await MasterPage.Instance.PushPageByMenuKeyAsync("M67", param, false);
                }
                else if (todoItem.TaskType == Enums.TaskTypes.WFIActivity && todoItem.WFActivityType == Enums.WorkFlowActivityType.ShowExplanation)
                {
                    param = await new GenericMethods().GenerateParamAsync(new string[] { todoItem.TaskServerId, todoItem.Description, todoItem.WFActivityType.ToString() });
                    await MasterPage.Instance.PushPageByMenuKeyAsync("M95", param, false);
                }
            }
            _taskListView.ItemTapped += TaskListviewItemTappedAsync;
        }

        /// <summary>
        /// Handler to capture page tab click event
        /// </summary>
        private async void ContentItemTappedAsync(object sender, EventArgs e)
        {
            CYVIVANLabel clickedContentView = sender as CYVIVANLabel;
            App.ShowBusyIndicator = true;
            _baseContent.ResetListTab(clickedContentView, _tabGrid);
            // Takes the first TabSettings entry that starts with the tapped label's key; when none
            // matches, FindIndex yields -1.
            _selectedTabIndex = _tasksPageData.TabSettings.FindIndex(x => x.StartsWith(clickedContentView.StyleId));
            // Reloads as a refresh, so the tab header is kept rather than built again.
            await LoadUIDataAsync(true);
            App.ShowBusyIndicator = false;
        }

        /// <summary>
        /// Method to generate list tab objects based on tabsettings
        /// </summary>
        /// <param name="resourceData">keypaur data</param>
        /// <param name="index">index of the data</param>
        /// <returns>Object of Contentview type</returns>
        private CYVIVANLabel GenerateTabsContent(KeyValuePair<string, string> resourceData, int index)
        {
            // StyleId carries the resource key that ContentItemTappedAsync looks up in
            // TabSettings.
            CYVIVANLabel tabLabel = new CYVIVANLabel
            {
                Style = index == 0 ? (Style)Application.Current.Resources["selectedTabStyle"] : (Style)Application.Current.Resources["TabSmallLabelStyle"],
                StyleId = resourceData.Key,
                Text = resourceData.Value,
                HeightRequest = 55
            };
            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += ContentItemTappedAsync;
            tabLabel.GestureRecognizers.Add(tapGestureRecognizer);
            return tabLabel;
        }
    }
}
