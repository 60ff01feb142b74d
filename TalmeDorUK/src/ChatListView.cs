/*
 * Shows the user's chat conversations as a list inside a stack layout. The constructor only builds
 * an empty list control and one ChatMessageListUIDTO, which every later load reuses, so
 * LoadUIDataAsync must be called to fill the view. Loading may sync first, then fetches chats and
 * has RenderUIAsync rebuild the children on the main thread as a header with rows, a no-result
 * footer, a plain label, or an error redirect. Tapping a row opens that provider chat.
 */
using System;
using System.Threading.Tasks;
using TalmeDor.UK.BusinessLogic;
using TalmeDor.UK.CustomControls;
using TalmeDor.UK.Models;
using TalmeDor.UK.Utilities;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using static Xamarin.Forms.PlatformConfiguration.iOSSpecific.ListView;
using SeparatorStyle = Xamarin.Forms.PlatformConfiguration.iOSSpecific.SeparatorStyle;
using Enums = TalmeDor.UK.Utilities.Enums;

namespace TalmeDor.UK
{
    public class ChatListView : StackLayout
    {
        CYVIVANListView _chatListView;

        ChatMessageListUIDTO _listData;

        string _settingKey;
        /// <summary>
        /// recordCount is kept in the DTO and later picks the layout: -1 gives the no-result footer
        /// and no header, while any other value adds the header. A settingKey makes that header
        /// tappable.
        /// </summary>
        public ChatListView(int recordCount, string settingKey = null)
        {
            this._settingKey = settingKey;
            _listData = new ChatMessageListUIDTO
            {
                MessageListDetails = new System.Collections.Generic.List<ChatListUIModel>(),
                RecordCount = recordCount
            };
            _chatListView = new CYVIVANListView(ListViewCachingStrategy.RecycleElement)
            {
                Style = (Style)Application.Current.Resources["ListView2RowStyle"],
                IsPullToRefreshEnabled = true
            };

            // Pull-to-refresh forces a full sync and reloads only when the sync reports no error
            // and at least one record; the spinner is stopped afterwards either way unless a call
            // throws.
            _chatListView.RefreshCommand = new Command(async () =>
            {
                _chatListView.IsRefreshing = true;
                BaseDTO syncDataResponse = await ((BaseContentPage)MasterPage.Instance).SyncDataAsync(Enums.DataSyncFor.NAS, Enums.Pages.ChatListView, Enums.ServiceSyncGroups.ALL_DATA, true);
                if (syncDataResponse.ErrorCode == Enums.ErrorCodes.NoError && syncDataResponse.RecordCount > 0)
                {
                    await LoadUIDataAsync(true);
                }
                _chatListView.IsRefreshing = false;
            });
            _chatListView.ItemTapped += OnProvideMessageClick;
            _chatListView.On<iOS>().SetSeparatorStyle(SeparatorStyle.FullWidth);
            Style = (Style)Application.Current.Resources["defaultEndToEndLayoutStyle"];
        }

        public async Task LoadUIDataAsync(bool isRefreshRequest)
        {
            // A non-blank notification target triggers one full sync before loading, and clearing
            // it keeps later loads from syncing again.
            if (!String.IsNullOrWhiteSpace(App.NotificationTarget))
            {
                await ((BaseContentPage)MasterPage.Instance).SyncDataAsync(Enums.DataSyncFor.NAS, Enums.Pages.ChatListView, Enums.ServiceSyncGroups.ALL_DATA, true);
                App.NotificationTarget = String.Empty;
            }
            await new ChatService().GetChatListAsync(_listData);
            // The same _listData object passed to the chat service is the one rendered, and
            // rendering is posted to the main thread because it changes the view's children and
            // list properties.
            MainThread.BeginInvokeOnMainThread(async () => await RenderUIAsync(isRefreshRequest, _listData));
        }

        private async Task RenderUIAsync(bool isRefreshRequest, ChatMessageListUIDTO listData)
        {
            if (isRefreshRequest)
                this.Children.Clear();
            if (listData.ErrorCode == Enums.ErrorCodes.NoError)
            {
                this.Children.Clear();
                // Any record count other than -1 adds the header and turns off the list's own
                // refresh and scrolling, because the list is then sized to fit every row.
                if (_listData.RecordCount > -1)
                {
                    this.Children.Add(new DashboardListHeaderView(listData.ListTitle, _settingKey));
                    _chatListView.IsPullToRefreshEnabled = _chatListView.IsScrollEnabled = false;
                }
                if (listData.MessageListDetails.Count > 0)
                {
                    _chatListView.Footer = GenericMethods.GetPlatformSpecificValue<string>(string.Empty);
                    _chatListView.ItemTemplate = new DataTemplate(typeof(ChatListViewCell));
                    // The height is exactly rows times row height, so 5 chats with a RowHeight of
                    // 60 request 300.
                    _chatListView.HeightRequest = listData.MessageListDetails.Count * _chatListView.RowHeight;
                    _chatListView.ItemsSource = listData.MessageListDetails;
                    _chatListView.IsRefreshing = false;
                    this.Children.Add(_chatListView);
                }
                else if (_listData.RecordCount == -1)
                {
                    // With no rows, the list sizes itself and shows only the footer.
                    _chatListView.HeightRequest = -1;
                    _chatListView.ItemsSource = null;
                    _chatListView.Footer = new NoResultView("no-chat-icon.svg", listData.ErrorDescription);
                    this.Children.Add(_chatListView);
                }
                else
                {
                    this.Children.Add(new CYVIVANLabel()
                    {
                        Style = (Style)Application.Current.Resources["noRecordsLabelStyle"],
                        Text = listData.ErrorDescription
                    });
                }
                // The count shown for menu key M42 is updated on every successful render,
                // including empty ones.
                MasterPage.Instance.UpdateBatchCount("M42", listData.BatchCount);
            }
            else
            {
                // On a service error the view is emptied, a message is shown and the user is sent
                // to menu key M1.
                this.Children.Clear();
                await MasterPage.Instance.DisplayMessageAsync("ErrorWhileRetrvingRecordsKey");
                await MasterPage.Instance.PushPageByMenuKeyAsync("M1");
            }
        }

        private async void OnProvideMessageClick(object sender, ItemTappedEventArgs e)
        {
            // Clearing the selection stops the tapped row from staying highlighted.
            App.ShowBusyIndicator = true;
            ((CYVIVANListView)sender).SelectedItem = null;
            MasterPage masterPage = MasterPage.Instance;
            // The tapped row's ProviderChatID becomes the navigation parameter for the M45 page.
            string param = await new GenericMethods().GenerateParamAsync((e.Item as ChatListUIModel).ProviderChatID);
            await masterPage.PushPageByMenuKeyAsync("M45", param);
        }
    }
}
