/*
 * Shows one chat conversation, with the other user's chat ID given to the constructor. The
 * constructor builds the message list, the reply bar and the instruction label. OnAppearing loads
 * resources, settings and the first batch of messages once, then starts a timer that keeps pulling
 * new messages. Text and attachments both go through SaveMessageAndAddToDisplayList, which saves
 * through ChatService, appends the result and then syncs. Timer refreshes and "load more" both go
 * through the shared _syncTaskCompletion gate, so they run one after another.
 * App.IsWorkingOnbackgroundMode lets the media pickers leave the app and come back without
 * OnDisappearing tearing the page down or OnAppearing loading it again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using Plugin.FilePicker;
using Plugin.FilePicker.Abstractions;
using Plugin.Media;
using Plugin.Media.Abstractions;
using TalmeDor.UK.BusinessLogic;
using TalmeDor.UK.CustomControls;
using TalmeDor.UK.Models;
using TalmeDor.UK.Utilities;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using static TalmeDor.UK.Utilities.Enums;
using Application = Xamarin.Forms.Application;
using DataTemplate = Xamarin.Forms.DataTemplate;
using Device = Xamarin.Forms.Device;
using Grid = Xamarin.Forms.Grid;
using Timer = System.Timers.Timer;

namespace TalmeDor.UK
{
    public class ChatPage : BaseContentPage
    {
        private readonly ChatService _chatService;

        /// <summary>
        /// A System.Timers.Timer raises Elapsed on a thread-pool thread. For that reason
        /// RefreshData reads and changes the message collection only through main-thread
        /// invocations. Its interval is set in OnAppearing from a setting.
        /// </summary>
        private readonly Timer _autoRefreshTimer;

        private readonly CYVIVANChatListView _conversationListView;

        private readonly Grid _replyGrid;

        private readonly CYVIVANButton _sendChatButton;

        private readonly CYVIVANButton _attachmentButton;

        private readonly CYVIVANButton _loadMoreButton;

        private readonly CYVIVANAdvanceEditor _replyEditor;

        private readonly CYVIVANLabel _chatInstructionLabel;

        /// <summary>
        /// Stays null until the first successful load. LoadUIDataAsync checks for null to decide
        /// whether to fetch from the service, so a page that appears again keeps its list instead
        /// of reloading it. Sending, refresh and load-more all add to this same collection, which
        /// is also the list's ItemsSource.
        /// </summary>
        private RangeEnabledObservableCollection<ChatModel> _messagesToBeDisplayed;

        private readonly Grid _loadMoreGrid;

        private readonly ActivityIndicator _loadMoreActivity;

        /// <summary>
        /// Localized captions for the attachment action sheet. They come from the conversation
        /// details. InitializeMediaCapture compares the chosen caption with _selectPhoto and
        /// _uploadDocument to pick its branch, and any other caption falls through to the camera.
        /// </summary>
        private string _takePhoto;

        private string _selectPhoto;

        private string _uploadDocument;

        private string _mediaAttachmentCancelText;

        /// <summary>
        /// Passed to the refresh sync and cancelled in OnDisappearing. A cancelled source cannot be
        /// reset, so OnAppearing replaces it with a new one.
        /// </summary>
        private CancellationTokenSource _serviceCallCancellationToken = new CancellationTokenSource();

        private readonly string _userChatID;

        /// <summary>
        /// Zero means no conversation is known yet. It is filled from the first loaded message,
        /// from the first refreshed message, or from the service after the first sent message
        /// syncs. Each new outgoing ChatModel is stamped with it.
        /// </summary>
        private long _conversationID = 0;

        /// <summary>
        /// Gate shared by the timer refresh and load-more. Each waits for the current task to
        /// finish, then puts in a new source and completes it with its own result. The next caller
        /// therefore waits until that work has finished.
        /// </summary>
        internal TaskCompletionSource<bool> _syncTaskCompletion;

        public ChatPage(string userChatID) : base(true)
        {
            _chatService = new ChatService();

            _autoRefreshTimer = new Timer();

            // Subscribed here and again in OnAppearing. The -= before that += keeps the handler
            // attached only once.
            _autoRefreshTimer.Elapsed += RefreshListAsync;

            _userChatID = userChatID;

            _conversationListView = new CYVIVANChatListView(ListViewCachingStrategy.RetainElement)
            {
                Style = (Style)Application.Current.Resources["ListView2RowStyle"],
                BackgroundColor = Color.FromHex(Application.Current.Resources["lightSecondaryBackgroundColor"].ToString()),
                HasUnevenRows = true,
                IsPullToRefreshEnabled = false,
                SeparatorVisibility = SeparatorVisibility.None,
                RowHeight = -1,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            // Each row is a ChatViewCell that gets a reference to this page. RetainElement keeps
            // one cell per item.
            _conversationListView.ItemTemplate = new DataTemplate(() =>
            {
                return new ChatViewCell(this);
            });

            _chatInstructionLabel = new CYVIVANLabel()
            {
                Style = (Style)Application.Current.Resources["LightBackgroundPrimaryMediumLabelStyle"],
                VerticalOptions = LayoutOptions.EndAndExpand
            };

            _replyEditor = new CYVIVANAdvanceEditor()
            {
                HasBorder = true,
                EditorHeight = 47,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(0, 10, 0, 0),
                Padding = new Thickness(0)
            };
            // Gives the inner editor the same 47 height as EditorHeight, so the reply bar starts
            // one line tall and lines up with the 47-wide attachment button.
            _replyEditor._editor.MinimumHeightRequest = _replyEditor._editor.HeightRequest = 47;
            _replyEditor._editor.Margin = new Thickness(0);

            _attachmentButton = new CYVIVANButton()
            {
                SvgAssembly = typeof(App).GetTypeInfo().Assembly,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                BackgroundColor = Color.Transparent,
                WidthRequest = 47,
                HeightRequest = 47,
                SvgPath = "TalmeDor.UK.Images.Attachment-Add.svg",
                Margin = new Thickness(0),
                Padding = new Thickness(0),
            };

            _sendChatButton = new CYVIVANButton()
            {
                SvgAssembly = typeof(App).GetTypeInfo().Assembly,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                BackgroundColor = Color.Transparent,
                WidthRequest = 50,
                HeightRequest = 50,
                SvgPath = "TalmeDor.UK.Images.Send-Icon-47x47.svg",
                Margin = new Thickness(0),
                Padding = new Thickness(0),
            };

            // Three columns: the attachment button (auto width), the editor (takes the rest) and
            // the send button (auto width).
            _replyGrid = new Grid()
            {
                Style = (Style)Application.Current.Resources["ListItemGridStyle"],
                VerticalOptions = LayoutOptions.EndAndExpand,
                BackgroundColor = Color.FromHex(Application.Current.Resources["lightPrimaryBackgroundColor"].ToString()),
                Margin = new Thickness(0),
                Padding = new Thickness(10, 0),
                ColumnSpacing = 5,
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = GridLength.Auto },
                },
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition { Height = GridLength.Auto }
                }
            };

            _replyGrid.Children.Add(_attachmentButton, 0, 0);
            _replyGrid.Children.Add(_replyEditor, 1, 0);
            _replyGrid.Children.Add(_sendChatButton, 2, 0);
            _replyEditor._editor.ParentContainerView = _replyGrid;

            _loadMoreButton = new CYVIVANButton()
            {
                Style = (Style)Application.Current.Resources["tertiaryBlueButtonStyle"],
                Margin = new Thickness(12, 0)
            };

            _loadMoreActivity = new ActivityIndicator()
            {
                HorizontalOptions = LayoutOptions.Center
            };

            _loadMoreGrid = new Grid()
            {
                Padding = new Thickness(0, 5),
                ColumnDefinitions = new ColumnDefinitionCollection { new ColumnDefinition { Width = GridLength.Star } },
                RowDefinitions = new RowDefinitionCollection { new RowDefinition { Height = GridLength.Auto } }
            };
            // The button and the activity indicator share the same cell and sit on top of each
            // other. The indicator runs while older messages are being fetched.
            _loadMoreGrid.Children.Add(_loadMoreButton, 0, 0);
            _loadMoreGrid.Children.Add(_loadMoreActivity, 0, 0);

            // The list fills the star row. Under it are the reply bar and the instruction label,
            // and after a load only one of these two is visible.
            var mainGrid = new Grid()
            {
                Style = (Style)Application.Current.Resources["ListItemGridStyle"],
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.FromHex(Application.Current.Resources["lightPrimaryBackgroundColor"].ToString()),
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                ColumnSpacing = 0,
                RowSpacing = 0,
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = GridLength.Star },
                },
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };

            mainGrid.Children.Add(_conversationListView, 0, 0);
            mainGrid.Children.Add(_replyGrid, 0, 1);
            mainGrid.Children.Add(_chatInstructionLabel, 0, 2);

            Content = mainGrid;
        }

        protected override async void OnAppearing()
        {
            // The media pickers set this flag before leaving the app. When the page comes back,
            // clearing the flag and returning skips the reload and the timer restart.
            // OnDisappearing returned early under the same flag, so the handlers and the timer
            // were never removed.
            if (App.IsWorkingOnbackgroundMode)
            {
                App.IsWorkingOnbackgroundMode = false;
                return;
            }

            // When the page was opened from a notification, clear its target so the pages shown
            // after it (the dashboard on Back) load as usual.
            App.NotificationTarget = string.Empty;

            // The source is cancelled on each OnDisappearing, so it needs a new one before
            // refreshes can run again.
            if (_serviceCallCancellationToken.IsCancellationRequested)
            {
                _serviceCallCancellationToken = new CancellationTokenSource();
            }

            // Attached before the load, so a load that fails and pops the page (OnDisappearing
            // detaches it again) leaves no live handler behind.
            _autoRefreshTimer.Elapsed -= RefreshListAsync;

            _autoRefreshTimer.Elapsed += RefreshListAsync;

            // A new gate is created before the load. The timer starts only after the load, so its
            // first tick waits on this gate.
            _syncTaskCompletion = new TaskCompletionSource<bool>();

            // The gate completes only once LoadUIDataAsync returns. Until then, refresh and
            // load-more wait on it.
            _syncTaskCompletion.SetResult(await LoadUIDataAsync());

            var intervalSetting = GetSettingsValueByKey("AutoRefreshChatsTimeInterval");

            // The setting is in seconds. For example, "15" gives 15000 ms, and a blank setting
            // falls back to 10 s.
            _autoRefreshTimer.Interval = Convert.ToDouble(string.IsNullOrWhiteSpace(intervalSetting) ? "10" : intervalSetting) * 1000;

            if (CheckInternetConnection())
            {
                _autoRefreshTimer.Start();
            }
        }

        private async Task<bool> LoadUIDataAsync()
        {
            App.ShowBusyIndicator = true;

            // Resize makes the page shrink when the keyboard opens, so the reply bar stays
            // visible. OnDisappearing switches back to Pan.
            Application.Current.On<Android>().UseWindowSoftInputModeAdjust(WindowSoftInputModeAdjust.Resize);

            base.OnAppearing();

            MasterPage.Instance.ShowFooter = false;

            // The common resources and the message settings are fetched in parallel with the
            // conversation. The settings are read below, for example AllowSendingAttachments.
            var tasks = new List<Task>
            {
                GetResourceGroupsAsync("CommonGroup"),
                GetSettingGroupsAsync("MessagesGroup","CommonGroup")
            };

            Task<ChatDetailsUIDTO> conversationDetailTask = null;

            // The service is called only while no list exists yet. When the page returns, only the
            // handlers and the ItemsSource are set up again.
            if (_messagesToBeDisplayed == null)
            {
                conversationDetailTask = _chatService.GetConversationMessagesAsync(_userChatID);

                tasks.Add(conversationDetailTask);

                await Task.WhenAll(tasks);

                // Reading Result does not block here, because Task.WhenAll has already finished.
                var messageDetailsData = conversationDetailTask.Result;

                if (messageDetailsData.ErrorCode == ErrorCodes.NoError)
                {
                    _loadMoreButton.Text = messageDetailsData.LoadMoreText;

                    _takePhoto = messageDetailsData.TakePhotoResource;

                    _selectPhoto = messageDetailsData.SelectPhotoResource;

                    _uploadDocument = messageDetailsData.UploadDocumentResource;

                    _mediaAttachmentCancelText = messageDetailsData.MediaAttachmentCancelText;

                    // Convert.ToBoolean reads "True" or "False" in any letter case and returns
                    // false for null. The same value sets both enabled and visible.
                    _attachmentButton.IsEnabled = _attachmentButton.IsVisible = Convert.ToBoolean(GetSettingsValueByKey("AllowSendingAttachments"));

                    // The reply bar and the instruction label are mutually exclusive. When replies
                    // are not allowed, the label shows the instruction text instead.
                    _chatInstructionLabel.IsVisible = !messageDetailsData.ShouldDisplayReplyEditor;

                    _replyGrid.IsVisible = messageDetailsData.ShouldDisplayReplyEditor;

                    if (_chatInstructionLabel.IsVisible)
                    {
                        _chatInstructionLabel.Text = messageDetailsData.ChatInstructionText;
                    }

                    // The title uses the provider's name. The avatar stream is built only when the
                    // photo bytes are non-empty. Otherwise null is passed along with the
                    // placeholder SVG and the name initials.
                    await MasterPage.Instance.SetPageTitle(messageDetailsData.ProviderDetails.UserFullName,"TalmeDor.UK.Images.Avatar-empty.svg",messageDetailsData.ProviderDetails.UserPhoto != null && messageDetailsData.ProviderDetails.UserPhoto.Length > 0 ? ImageSource.FromStream(() => new System.IO.MemoryStream(messageDetailsData.ProviderDetails.UserPhoto)) : null, messageDetailsData.ProviderDetails.UserNameInitials);

                    if (_messagesToBeDisplayed == null)
                    {
                        // If the messages part failed or is missing, an empty collection is still
                        // created, so the page opens with no messages instead of failing.
                        if(messageDetailsData.Messages != null && messageDetailsData.Messages.ErrorCode == Enums.ErrorCodes.NoError)
                        {
                            _messagesToBeDisplayed = new RangeEnabledObservableCollection<ChatModel>();

                            _messagesToBeDisplayed.InsertRange(messageDetailsData.Messages.Chats);

                            if(_messagesToBeDisplayed.Count > 0)
                            {
                                // The conversation ID is taken from the first loaded message.
                                _conversationID = _messagesToBeDisplayed[0].ConversationId;
                            }
                        }
                        else if (_messagesToBeDisplayed == null)
                        {
                            _messagesToBeDisplayed = new RangeEnabledObservableCollection<ChatModel>();
                        }
                    }
                }
                else
                {
                    // If loading the conversation details fails, the user is told and the page is
                    // popped. The method still returns true, so the gate set in OnAppearing
                    // completes.
                    await DisplayMessageAsync("ErrorWhileRetrvingRecordsKey");

                    await MasterPage.Instance.PopPageAsync();

                    App.ShowBusyIndicator = false;

                    return true;
                }
            }

            // The "load more" header is shown only when the first batch is at least the configured
            // batch size.
            SetLoadMoreButtonVisibility(_messagesToBeDisplayed.Count);

            // These four handlers are attached on each load and removed in OnDisappearing, so they
            // must stay paired.
            _attachmentButton.Clicked += OnAttachmentClicked;

            _sendChatButton.Clicked += SendTextMessage;

            _conversationListView.ItemTapped += ConversationListViewItemTapped;

            _loadMoreButton.Clicked += LoadMoreButtonClicked;

            _conversationListView.ItemsSource = _messagesToBeDisplayed;

            ScrollToEnd();

            // The result is not awaited: the marking of messages as viewed and the clearing of
            // this page's notifications go on while the busy indicator is cleared.
            SyncDataAsync(DataSyncFor.SetUserMessageAsViewed, Pages.ChatDetailPage, ServiceSyncGroups.ClearNotificationForPage, false).ConfigureAwait(true);

            MasterPage.Instance.ShowFooter = false;

            App.ShowBusyIndicator = false;

            return true;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // While a media picker has the app in the background, this return keeps the handlers,
            // the timer and the cancellation source as they are.
            if (App.IsWorkingOnbackgroundMode)
            {
                return;
            }

            MasterPage.Instance.ShowFooter = true;

            if (!_attachmentButton.IsEnabled)
            {
                _conversationListView.ItemsSource = null;
            }

            _sendChatButton.Clicked -= SendTextMessage;

            _attachmentButton.Clicked -= OnAttachmentClicked;

            _conversationListView.ItemTapped -= ConversationListViewItemTapped;

            _loadMoreButton.Clicked -= LoadMoreButtonClicked;

            // Asks the global IDataViewer instance to delete its files from storage each time the
            // page is really left.
            Xamarin.Forms.DependencyService.Get<IDataViewer>(DependencyFetchTarget.GlobalInstance).DeleteFilesFromStorage();

            Application.Current.On<Android>().UseWindowSoftInputModeAdjust(WindowSoftInputModeAdjust.Pan);

            // Cancels any refresh sync still in flight. OnAppearing creates a new source.
            _serviceCallCancellationToken.Cancel();

            _autoRefreshTimer.Elapsed -= RefreshListAsync;

            _autoRefreshTimer.Stop();
        }

        private async void InitializeMediaCapture(string captureMethod)
        {
            App.IsWorkingOnbackgroundMode = true;

            // The branch is chosen by matching the selected action-sheet caption. Anything other
            // than the photo or document caption goes to the camera branch.
            if (captureMethod == _selectPhoto)
            {
                if (await CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Photos))
                {
                    try
                    {
                        App.IsMediaOn = true;

                        // Samsung devices get PhotoSize.Large and all other devices get Full.
                        var mediaFileToSend = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions
                        {
                            SaveMetaData = false,
                            PhotoSize = DeviceInfo.Manufacturer.ToLower().Contains("samsung") ? PhotoSize.Large : PhotoSize.Full
                        });

                        if (mediaFileToSend == null)
                        {
                            App.IsWorkingOnbackgroundMode = false;

                            return;
                        }

                        App.IsWorkingOnbackgroundMode = false;

                        // The extension is the text after the last dot of the last path segment.
                        // It must equal one of the pipe-separated setting entries. For example,
                        // ".../IMG_1.jpeg" gives "jpeg", which matches "jpg|jpeg|png". The
                        // comparison is case-sensitive, so "JPEG" would not match "jpeg".
                        if (GetSettingsValueByKey("AllowedImageTypeGroup").Split('|').Contains(mediaFileToSend.Path.Split('/').Last().Split('.').Last()))
                        {
                            await SaveMessageAndAddToDisplayList(mediaFile: mediaFileToSend);
                        }
                        else
                        {
                            await DisplayMessageAsync("MessageImageErrorKey", false, false);
                        }
                    }
                    catch
                    {
                        // Any exception while picking or saving shows the storage-permission text.
                        await DisplayAlertMessageAsync(GetResourceValueByKey("StoragePermissionTextKey"), true);
                    }
                }
            }

            else if (captureMethod == _uploadDocument)
            {
                if (await CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Storage))
                {
                    try
                    {
                        App.IsMediaOn = true;

                        var allowedFileTypes = GetSettingsValueByKey("AllowedFileTypesGroup").Split('|');

                        var fileToUpload = await CrossFilePicker.Current.PickFile();

                        if (fileToUpload == null)
                        {
                            App.IsWorkingOnbackgroundMode = false;

                            return;
                        }
                        
                        // The extension check works the same way on FileName. A name with no dot
                        // is compared as a whole.
                        if (allowedFileTypes.Contains(fileToUpload.FileName.Split('.').Last()))
                        {
                            App.IsWorkingOnbackgroundMode = false;

                            await SaveMessageAndAddToDisplayList(fileData: fileToUpload);
                        }
                        else
                        {
                            App.IsWorkingOnbackgroundMode = false;

                            await DisplayMessageAsync("MessageAttachementErrorKey", false, false);
                        }
                    }
                    catch
                    {
                        await DisplayAlertMessageAsync(GetResourceValueByKey("MessageAttachementErrorKey"), true);
                    }
                }
            }
            else
            {
                // On Android the busy indicator shows before the permission check. On iOS it is
                // shown only after the camera returns.
                if (Device.RuntimePlatform == Device.Android)
                {
                    App.ShowBusyIndicator = true;
                }

                if (await CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Camera))
                {
                    try
                    {
                        App.IsMediaOn = true;

                        var photo = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                        {
                            RotateImage = GenericMethods.GetPlatformSpecificValue(false, true, false),
                            SaveMetaData = GenericMethods.GetPlatformSpecificValue(false, true, false),
                            PhotoSize = DeviceInfo.Manufacturer.ToLower().Contains("samsung") ? PhotoSize.Large : PhotoSize.Full
                        });

                        if (Device.RuntimePlatform == Device.iOS)
                        {
                            App.ShowBusyIndicator = true;
                        }


                        // A cancelled capture returns null. The indicator and the background flag
                        // are cleared before the early return.
                        if (photo == null)
                        {
                            App.ShowBusyIndicator = false;

                            App.IsWorkingOnbackgroundMode = false;

                            return;
                        }

                        App.IsWorkingOnbackgroundMode = false;

                        await SaveMessageAndAddToDisplayList(mediaFile: photo);
                    }
                    catch
                    {
                        await DisplayAlertMessageAsync(GetResourceValueByKey("CameraStoragePermissionTextKey"), true);
                    }
                }

                // Clears the busy indicator for the camera branch, whether the capture succeeded,
                // was denied or failed.
                App.ShowBusyIndicator = false;
            }

            // The early returns above skip these lines. They clear IsWorkingOnbackgroundMode
            // themselves before returning.
            App.IsMediaOn = false;

            App.IsWorkingOnbackgroundMode = false;

            ScrollToEnd();
        }

        /// <summary>
        /// With an empty messageBody, the message is saved as File, and the attachment comes from
        /// mediaFile or fileData.
        /// </summary>
        private async Task SaveMessageAndAddToDisplayList(string messageBody = "", MediaFile mediaFile = null, FileData fileData = null)
        {
            // Builds the outgoing message as Sent, read and not yet synced, with UTC timestamps.
            // The sender ID comes from the user's stored profile. An empty or whitespace-only body
            // makes it a File message.
            var cahtModelToSave = new ChatModel
            {
                MessageStatus = ChatStatus.Sent,
                IsRead = true,
                MessageDateTime = GenericMethods.GetUTCDateTime(),
                CreatedOn = GenericMethods.GetUTCDateTime(),
                LastModifiedOn = GenericMethods.GetUTCDateTime(),
                RecieverId = _userChatID,
                SenderId = (await new UserService().GetUserProfileAsync()).UserChatID,
                ConversationId = _conversationID,
                MessageBody = messageBody,
                MessageType = string.IsNullOrWhiteSpace(messageBody) ? ChatType.File : ChatType.Messages,
                IsSynced = false
            };

            App.ShowBusyIndicator = true;

            // The MaxImageSizeKey setting is parsed as a double and passed to the service along
            // with the media or file data.
            var operationResult = await _chatService.SaveChatOrAttachment(cahtModelToSave, mediaFile, Convert.ToDouble(GetSettingsValueByKey("MaxImageSizeKey")), fileData);

            App.ShowBusyIndicator = false;

            // The saved model returned by the service is the one added to the list. The add runs
            // on the main thread because the collection is bound to the list view.
            if (operationResult.ErrorCode == ErrorCodes.NoError)
            {
                if (MainThread.IsMainThread)
                {
                    UpdateMessage(operationResult);
                }
                else
                {
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        UpdateMessage(operationResult);
                    });
                }

                // After a successful save, new chat messages are synced. If no conversation ID was
                // known yet, it is then fetched from the service, but only when online and the
                // sync reported no error.
                var result = await SyncDataAsync(Pages.ChatDetailPage, false, ServiceSyncGroups.NewChatMessages);

                if (CheckInternetConnection() && result.ErrorCode == ErrorCodes.NoError && _conversationID == 0)
                {
                    _conversationID = await _chatService.GeConversationIdAsync(_userChatID);
                }
            }
            else
            {
                await DisplayAlertMessageAsync(operationResult.ErrorDescription, true);
            }
        }

        private void UpdateMessage(ChatModel operationResult)
        {
            // The editor is cleared for attachments as well as for text messages.
            _messagesToBeDisplayed.Add(operationResult);

            _replyEditor.Text = string.Empty;

            ScrollToEnd();
        }

        private async void RefreshListAsync(object sender, ElapsedEventArgs e)
        {
            // Each timer tick waits for whatever holds the gate, which can be the first load,
            // load-more or an earlier refresh. A tick then runs only if that work finished with
            // true.
            if (await _syncTaskCompletion.Task)
            {
                _syncTaskCompletion = new TaskCompletionSource<bool>();

                _syncTaskCompletion.SetResult(await RefreshData());
            }
        }

        private async Task<bool> RefreshData()
        {
            // The sync and fetch run off the UI thread. The collection and ItemsSource are read
            // and changed on the main thread.
            await Task.Run(async () =>
            {
                var serviceResult = await SyncDataAsync(DataSyncFor.RefreshData, Pages.ChatDetailPage, ServiceSyncGroups.None, true, _serviceCallCancellationToken);

                if (serviceResult.ErrorCode == ErrorCodes.NoError)
                {
                    // The highest MessageID in the list, or 0 for an empty list, is passed to
                    // GetChatsAsync, which fills newMessages. For example, IDs 40, 41 and 45 give
                    // 45. The value is read on the main thread because the collection is bound to
                    // the UI.
                    var lastMessageID = await Device.InvokeOnMainThreadAsync(() => _messagesToBeDisplayed.Count > 0 ? _messagesToBeDisplayed.Max(x => x.MessageID) : 0);

                    var newMessages = new ChatDTO();

                    await _chatService.GetChatsAsync(_userChatID, newMessages, lastMessageID);

                    if (newMessages.ErrorCode == ErrorCodes.NoError && newMessages.Chats.Count > 0)
                    {
                        // A page that started with no messages takes the conversation ID from the
                        // first refreshed message.
                        if (_conversationID == 0)
                        {
                            _conversationID = newMessages.Chats[0].ConversationId;
                        }

                        await Device.InvokeOnMainThreadAsync(() =>
                        {
                            foreach (var singleMessage in newMessages.Chats)
                            {
                                _messagesToBeDisplayed.Add(singleMessage);
                            }

                            // ItemsSource is assigned again inside the same main-thread call that
                            // adds the messages.
                            _conversationListView.ItemsSource = _messagesToBeDisplayed;
                        });

                        // The read status is updated for the fetched batch after it is shown.
                        await _chatService.UpdateReadStatusAsync(_userChatID, newMessages);

                        ScrollToEnd();
                    }
                }
            });

            // Always returns true, so the gate opens again even when the sync failed.
            return true;
        }

        private async void OnAttachmentClicked(object sender, EventArgs e)
        {
            var supportedAttachments = GetSettingsValueByKey("AttachmentSupportedType");

            var actionSheetOption = new List<string>();

            // These are substring checks on the raw setting. Any value containing "Image" offers
            // both photo options, and any value containing "Document" offers upload.
            if (supportedAttachments.Contains(Enums.SupportedAttachmentType.Image.ToString()))
            {
                actionSheetOption.Add(_takePhoto);
                actionSheetOption.Add(_selectPhoto);
            }

            if (supportedAttachments.Contains(Enums.SupportedAttachmentType.Document.ToString()))
            {
                actionSheetOption.Add(_uploadDocument);
            }

            // Cancel and dismissing both do nothing. Dismissing returns null, and Cancel is
            // matched case-insensitively against its caption.
            var actionSelected = await DisplayActionSheet(null, _mediaAttachmentCancelText, null, actionSheetOption.ToArray());

            if (actionSelected != null && actionSelected.ToLower() != _mediaAttachmentCancelText.ToLower()) InitializeMediaCapture(actionSelected);

        }

        private async void LoadMoreButtonClicked(object sender, EventArgs e)
        {
            // The handler is detached while loading, so repeated taps do not queue more loads. It
            // is attached again once the gate work finishes.
            _loadMoreButton.Clicked -= LoadMoreButtonClicked;

            if (await _syncTaskCompletion.Task)
            {
                _syncTaskCompletion = new TaskCompletionSource<bool>();

                _syncTaskCompletion.SetResult(await LoadMoreData());
            }

            _loadMoreButton.Clicked += LoadMoreButtonClicked;
        }

        private async Task<bool> LoadMoreData()
        {
            _loadMoreActivity.IsRunning = true;

            if (_messagesToBeDisplayed.Count > 0)
            {
                // The lowest MessageID, for example 120 when the list holds 120 to 139, is passed
                // to GetChatsAsync with false. The result fills syncData.
                var oldestMessageId = _messagesToBeDisplayed.Min(x => x.MessageID);

                var syncData = new ChatDTO();

                App.ShowBusyIndicator = true;

                await _chatService.GetChatsAsync(_userChatID, syncData, oldestMessageId, false);

                App.ShowBusyIndicator = false;

                if (syncData.Chats?.Count > 0)
                {
                    foreach (var singleMessage in syncData.Chats)
                    {
                        // Each message is inserted at index 0, so the last one in the batch ends
                        // up at the very top.
                        _messagesToBeDisplayed.Insert(0, singleMessage);
                    }
                }

                _loadMoreActivity.IsRunning = false;

                // The header uses the size of this batch. For example, with a batch size of 20 and
                // 7 messages returned, the header is removed because there are no more to load.
                SetLoadMoreButtonVisibility(syncData.Chats.Count);
            }

            // Jumps to the first item without animation, which shows the top of the list where the
            // older messages were inserted.
            _conversationListView.ScrollTo(_messagesToBeDisplayed.First(), ScrollToPosition.Start, false);

            return true;
        }

        private void SetLoadMoreButtonVisibility(int records)
        {
            var maxMessageToBeDisplayed = GetSettingsValueByKey("MaxNoOfMessageToDisplayKey");

            // The batch size comes from MaxNoOfMessageToDisplayKey, or 20 when that setting is
            // blank. A count equal to or above it shows the header. For example, a setting of "25"
            // with 25 records shows it.
            var maxInChatNotificationRecords = string.IsNullOrWhiteSpace(maxMessageToBeDisplayed) ? 20 : Convert.ToInt32(maxMessageToBeDisplayed);

            if (records < maxInChatNotificationRecords)
            {
                _conversationListView.Header = null;
            }
            else
            {
                _conversationListView.Header = _loadMoreGrid;
            }
        }

        private void ConversationListViewItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item != null)
            {
                // Clears the selection after a tap so the row does not stay highlighted.
                if (((CYVIVANChatListView)sender)?.SelectedItem != null)
                {
                    ((CYVIVANChatListView)sender).SelectedItem = null;
                }
            }
        }

        private async void SendTextMessage(object sender, EventArgs e)
        {
            // Whitespace-only text is ignored, and other text is trimmed before saving, so it is
            // saved as a Messages item.
            if (!string.IsNullOrWhiteSpace(_replyEditor.Text))
            {
                await SaveMessageAndAddToDisplayList(messageBody: _replyEditor.Text.Trim());
            }
        }

        private void ScrollToEnd()
        {
            // The null-conditional check covers calls made before the list exists. The scroll is
            // posted to the main thread because refreshes call this from a timer thread.
            if (_messagesToBeDisplayed?.Count > 0)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    _conversationListView.ScrollTo(_messagesToBeDisplayed.Last(), ScrollToPosition.End, true);
                });
            }
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // x, y and width from the caller are replaced by stored preferences, which default to
            // 0. Tablets also take the stored height, while phones use the given height minus the
            // stored SafeAreaTopInsetProp inset.
            if (Device.Idiom == TargetIdiom.Tablet)
                base.LayoutChildren(Preferences.Get("ScreenAnchorX", 0.0), Preferences.Get("ScreenAnchorY", 0.0), Preferences.Get("ScreenWidth", 0.0), Preferences.Get("ScreenHeight", 0.0));
            else
                base.LayoutChildren(Preferences.Get("ScreenAnchorX", 0.0), Preferences.Get("ScreenAnchorY", 0.0), Preferences.Get("ScreenWidth", 0.0), height - Preferences.Get("SafeAreaTopInsetProp", 0.0));
        }
    }
}
